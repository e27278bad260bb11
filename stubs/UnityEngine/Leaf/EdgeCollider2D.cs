// Stands in for UnityEngine.EdgeCollider2D: a 2D collider made of line segments.
namespace UnityEngine
{
	public class EdgeCollider2D : Collider2D
	{
	}
}
