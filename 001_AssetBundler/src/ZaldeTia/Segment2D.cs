/*
 * Finite segment from Start to End, built from an angle and length or from two endpoints, with a
 * nearest-point lookup clamped to both ends.
 */
using UnityEngine;

namespace ZaldeTia
{
	public struct Segment2D : LineBase<Vector2>
	{
		private Vector2 origin;
		private float angle;
		private float length;
		public Segment2D(Vector2 origin, float angle, float length) : this() {
			this.origin = origin;
			this.angle = angle;
			this.length = length;
			this.Direction = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
			// End is Start plus length along the unit direction of the angle.
			this.End = this.Start + length * this.Direction;
		}
		
		public Segment2D(Vector2 start, Vector2 end) : this() {
			Vector2 toEnd = end - start;
			this.origin = start;
			// Angle is in signed radians here, as in the angle constructor.
			this.angle = (toEnd.magnitude < Geometry.epsilon) ? 0 : Mathf.Atan2(toEnd.y, toEnd.x);
			this.length = toEnd.magnitude;
			// Direction is normalized here, so GetNearestPoint projects onto it directly.
			this.Direction = toEnd.normalized;
			this.End = end;
		}
		
		public Vector2 Origin { get { return origin; } }
		public float Angle { get { return angle; } }
		public float Length { get { return length; } }
		public Vector2 Direction { get; private set; }
		public Vector2 Start { get { return Origin; } }
		public Vector2 End { get; private set; }
		
		public Vector2 GetNearestPoint(Vector2 point) {
			// A segment shorter than 0.001 collapses to its origin.
			if (this.Length < Geometry.epsilon) {
				return this.Origin;
			}
			if (Vector2.Dot(point - this.Start, this.Direction) <= 0) {
				return this.Start;
			}
			// With start (0,0) and end (4,0), point (6,1) returns (4,0), and point (2,3) projects
			// to (2,0).
			if (Vector2.Dot(point - this.End, -this.Direction) <= 0) {
				return this.End;
			}
			Vector2 toPointVec = point - this.Origin;
			float projectionLength = Vector2.Dot(toPointVec, this.Direction);
			return this.Origin + projectionLength * this.Direction;
		}
	}
}
