// Stands in for UnityEngine.Renderer: keeps its settings, draws nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
	}
}
