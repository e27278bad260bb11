// Stands in for UnityEngine.Collider2D: keeps its shape and settings, collides with nothing.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }

		// The shape's local box, before the offset.
		internal virtual Rect LocalShape { get { return new Rect(0f, 0f, 0f, 0f); } }

		// The world box around the shape.
		public Bounds bounds
		{
			get
			{
				Rect r = LocalShape;
				Vector2 lo = r.min + offset, hi = r.max + offset;
				var b = new Bounds(transform.TransformPoint(lo), Vector3.zero);
				b.Encapsulate(transform.TransformPoint(new Vector3(hi.x, lo.y)));
				b.Encapsulate(transform.TransformPoint(new Vector3(lo.x, hi.y)));
				b.Encapsulate(transform.TransformPoint(hi));
				return b;
			}
		}
	}
}
