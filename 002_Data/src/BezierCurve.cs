using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A smooth curve through its points, local to this transform: one cubic Bezier segment between
/// each two neighbouring points, with handles taken from the points around them (Catmull-Rom).
/// GetPointAt walks it by arc length, so 0.5 is half way along; length is the arc length.
/// </summary>
public class BezierCurve : MonoBehaviour
{
	/// <summary>
	/// Samples per segment for measuring arc length.
	/// </summary>
	const int resolution = 30;

	public Vector3[] points = new Vector3[0];

	private List<Vector3> samples;
	private List<float> distances;

	public float length
	{
		get
		{
			Measure();
			return distances[distances.Count - 1];
		}
	}

	/// <summary>
	/// The point at t (0 to 1, clamped) of the way along the curve.
	/// </summary>
	public Vector3 GetPointAt(float t)
	{
		Measure();
		if (samples.Count == 1)
		{
			return samples[0];
		}

		float target = Mathf.Clamp01(t) * distances[distances.Count - 1];
		for (int i = 1; i < distances.Count; i++)
		{
			if (distances[i] >= target)
			{
				float span = distances[i] - distances[i - 1];
				float rate = span > 0f ? (target - distances[i - 1]) / span : 0f;
				return Vector3.Lerp(samples[i - 1], samples[i], rate);
			}
		}
		return samples[samples.Count - 1];
	}

	/// <summary>
	/// Samples the curve again whenever it is read, as the points may have moved.
	/// </summary>
	void Measure()
	{
		samples = new List<Vector3>();
		distances = new List<float>();

		if (points.Length == 0)
		{
			samples.Add(Vector3.zero);
			distances.Add(0f);
			return;
		}

		samples.Add(points[0]);
		distances.Add(0f);
		for (int i = 0; i + 1 < points.Length; i++)
		{
			Vector3 p0 = points[i];
			Vector3 p3 = points[i + 1];
			Vector3 p1 = p0 + (p3 - points[Mathf.Max(i - 1, 0)]) / 6f;
			Vector3 p2 = p3 - (points[Mathf.Min(i + 2, points.Length - 1)] - p0) / 6f;
			for (int s = 1; s <= resolution; s++)
			{
				Vector3 point = Cubic(p0, p1, p2, p3, (float)s / resolution);
				distances.Add(distances[distances.Count - 1] + Vector3.Distance(samples[samples.Count - 1], point));
				samples.Add(point);
			}
		}
	}

	static Vector3 Cubic(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		float u = 1f - t;
		return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
	}
}
