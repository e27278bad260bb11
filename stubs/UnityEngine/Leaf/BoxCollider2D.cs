// Stands in for UnityEngine.BoxCollider2D: keeps its box.
namespace UnityEngine
{
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		internal override Rect LocalShape { get { return new Rect(-size * 0.5f, size); } }
	}
}
