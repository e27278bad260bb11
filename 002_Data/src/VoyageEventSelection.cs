/// <summary>
/// The choice taken at a voyage event, sent to the server as its number.
/// </summary>
public enum VoyageEventSelection
{
	Positive,
	Negative,
}
