// Stands in for UnityEngine.PolygonCollider2D: keeps its points.
namespace UnityEngine
{
	public class PolygonCollider2D : Collider2D
	{
	}
}
