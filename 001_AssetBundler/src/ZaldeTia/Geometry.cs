/*
 * Shared 0.001 tolerance, and a nearest-point helper that defers to the line's own
 * GetNearestPoint.
 */
using UnityEngine;

namespace ZaldeTia {
	public class Geometry {
		public const float epsilon = 0.001f;
		public static Vector2 GetNearestPoint(LineBase<Vector2> line, Vector2 point) {
			return line.GetNearestPoint(point);
		}
	}
}
