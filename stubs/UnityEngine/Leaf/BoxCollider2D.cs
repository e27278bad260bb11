// Stands in for UnityEngine.BoxCollider2D: keeps its box.
namespace UnityEngine
{
	public class BoxCollider2D : Collider2D
	{
	}
}
