// Stands in for UnityEngine.Collider2D: keeps its settings, collides with nothing.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
	}
}
