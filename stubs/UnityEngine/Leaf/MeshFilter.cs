// Stands in for UnityEngine.MeshFilter.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
	}
}
