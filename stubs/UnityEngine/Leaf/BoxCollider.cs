// Stands in for UnityEngine.BoxCollider: keeps its box.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds LocalShape { get { return new Bounds(center, size); } }
	}
}
