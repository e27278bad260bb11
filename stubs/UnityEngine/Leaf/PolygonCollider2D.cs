// Stands in for UnityEngine.PolygonCollider2D: keeps its points.
namespace UnityEngine
{
	public class PolygonCollider2D : Collider2D
	{
		Vector2[] m_Points = new Vector2[0];

		// The first path; copies in and out.
		public Vector2[] points
		{
			get { return (Vector2[])m_Points.Clone(); }
			set { m_Points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		/// <summary>
		/// A plain number here; in Unity setting it adds or drops paths.
		/// </summary>
		public int pathCount { get; set; } = 1;

		internal override Rect LocalShape
		{
			get
			{
				if (m_Points.Length == 0) return base.LocalShape;
				Vector2 lo = m_Points[0], hi = m_Points[0];
				foreach (var p in m_Points) {
					lo = new Vector2(Mathf.Min(lo.x, p.x), Mathf.Min(lo.y, p.y));
					hi = new Vector2(Mathf.Max(hi.x, p.x), Mathf.Max(hi.y, p.y));
				}
				return new Rect(lo, hi - lo);
			}
		}
	}
}
