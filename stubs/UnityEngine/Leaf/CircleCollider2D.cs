// Stands in for UnityEngine.CircleCollider2D: keeps its circle.
namespace UnityEngine
{
	public class CircleCollider2D : Collider2D
	{
	}
}
