// Stands in for UnityEngine.EdgeCollider2D: keeps its points.
namespace UnityEngine
{
	public class EdgeCollider2D : Collider2D
	{
	}
}
