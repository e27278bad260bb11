// Stands in for FingerGestures' DistanceUnit and its conversions.
using UnityEngine;

public enum DistanceUnit
{
	Pixels,
	Inches,
	Centimeters,
}

public static class FingerGesturesExtensions
{
	// The stand-in's screen reports no density; FingerGestures assumes this one then.
	const float DefaultScreenDpi = 160f;

	public static float Convert(this float distance, DistanceUnit fromUnit, DistanceUnit toUnit)
	{
		return distance / PerInch(fromUnit) * PerInch(toUnit);
	}

	public static float Centimeters(this float pixelDistance)
	{
		return pixelDistance.Convert(DistanceUnit.Pixels, DistanceUnit.Centimeters);
	}

	static float PerInch(DistanceUnit unit)
	{
		switch (unit)
		{
			case DistanceUnit.Inches:
				return 1f;
			case DistanceUnit.Centimeters:
				return 2.54f;
			default:
				return DefaultScreenDpi;
		}
	}
}
