// Stands in for UnityEngine.MeshRenderer: keeps its materials, draws nothing.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
