/// <summary>
/// Phase of a finger held still on one spot (FingerConcentrationDetector).
/// </summary>
public enum FingerConcentrationPhase
{
	None,
	Started,
	Updated,
	Ended,
}
