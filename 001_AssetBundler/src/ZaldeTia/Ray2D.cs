/*
 * Half-line from Origin along Direction, with a nearest-point lookup clamped at the origin.
 */
using UnityEngine;

namespace ZaldeTia
{
	public struct Ray2D : LineBase<Vector2>
	{
		private Vector2 origin;
		private float angle;
		public Ray2D(Vector2 origin, float angle) : this() {
			this.origin = origin;
			this.angle = angle;
			this.Direction = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
		}
		
		public Ray2D(Vector2 origin, Vector2 direction) : this() {
			this.origin = origin;
			// A direction shorter than 0.001 gets angle 0; Direction keeps the given vector as
			// passed.
			this.angle = (direction.magnitude < Geometry.epsilon) ? 0 : Mathf.Atan2(direction.y, direction.x);
			this.Direction = direction;
		}
		
		public Vector2 Origin { get { return origin; } }
		public float Angle { get { return angle; } }
		public Vector2 Direction { get; private set; }
		
		public Vector2 GetNearestPoint(Vector2 point) {
			// Points behind or level with the origin map to Origin: origin (0,0), direction (1,0)
			// and point (-2,3) give (0,0).
			if (Vector2.Dot(point - this.Origin, this.Direction) <= 0) {
				return this.Origin;
			}
			Vector2 toPointVec = point - this.Origin;
			// The direction constructor does not normalize, so Direction is normalized here.
			Vector2 unitDirection = this.Direction.normalized;
			float projectionLength = Vector2.Dot(toPointVec, unitDirection);
			return this.Origin + projectionLength * unitDirection;
		}
	}
}
