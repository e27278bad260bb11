using UnityEngine;

/// <summary>
/// Event of a finger held still on one spot (FingerConcentrationDetector): its phase and how long it
/// has been held.
/// </summary>
public class FingerConcentrationEvent : FingerEvent
{
	public FingerConcentrationPhase Phase { get; set; }

	/// <summary>
	/// Time.time when the finger came to rest.
	/// </summary>
	public float StartTime { get; set; }

	public float ElapsedTime
	{
		get { return Time.time - StartTime; }
	}
}
