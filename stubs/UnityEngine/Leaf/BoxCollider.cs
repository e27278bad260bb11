// Stands in for UnityEngine.BoxCollider: keeps its box.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
	}
}
