// Stands in for UnityEngine.CircleCollider2D: keeps its circle.
namespace UnityEngine
{
	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;

		internal override Rect LocalShape { get { return new Rect(-radius, -radius, radius * 2f, radius * 2f); } }
	}
}
