using UnityEngine;

namespace ZaldeTia
{
	/// <summary>
	/// An infinite line through Origin. Angle is in signed radians from either constructor.
	/// </summary>
	public struct Line2D : LineBase<Vector2>
	{
		private Vector2 origin;
		private float angle;
		public Line2D(Vector2 origin, float angle) : this() {
			this.origin = origin;
			this.angle = angle;
			this.Direction = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
		}
		
		public Line2D(Vector2 origin, Vector2 direction) : this() {
			this.origin = origin;
			this.angle = (direction.magnitude < Geometry.epsilon) ? 0 : Mathf.Atan2(direction.y, direction.x);
			// Direction is kept unnormalized; GetNearestPoint normalizes it before projecting.
			this.Direction = direction;
		}
		
		public Vector2 Origin { get { return origin; } }
		public float Angle { get { return angle; } }
		public Vector2 Direction { get; private set; }
		
		public Vector2 GetNearestPoint(Vector2 point) {
			Vector2 toPointVec = point - this.Origin;
			// Signed distance along the line; it may be negative, since the line extends both
			// ways.
			Vector2 unitDirection = this.Direction.normalized;
			float projectionLength = Vector2.Dot(toPointVec, unitDirection);
			return this.Origin + projectionLength * unitDirection;
		}
	}
}
