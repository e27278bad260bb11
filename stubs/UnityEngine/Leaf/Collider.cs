// Stands in for UnityEngine.Collider: keeps its settings, collides with nothing.
namespace UnityEngine
{
	public class Collider : Component
	{
	}
}
