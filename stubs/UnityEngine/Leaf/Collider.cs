// Stands in for UnityEngine.Collider: keeps its settings, collides with nothing.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}
}
