// Stands in for UnityEngine.Collider: keeps its shape and settings, collides with nothing.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		// The shape's local box: none here; shapes override it.
		internal virtual Bounds LocalShape { get { return new Bounds(Vector3.zero, Vector3.zero); } }

		// The world box around the shape's eight corners.
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalShape;
				Vector3 lo = local.min, hi = local.max;
				var b = new Bounds(transform.TransformPoint(lo), Vector3.zero);
				for (var corner = 1; corner < 8; corner++)
					b.Encapsulate(transform.TransformPoint(new Vector3((corner & 1) != 0 ? hi.x : lo.x, (corner & 2) != 0 ? hi.y : lo.y, (corner & 4) != 0 ? hi.z : lo.z)));
				return b;
			}
		}
	}
}
