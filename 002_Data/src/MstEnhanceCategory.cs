/// <summary>
/// Enhance category of a city or an enhance product in the master data; None (0) means the city
/// enhances nothing.
/// </summary>
public enum MstEnhanceCategory
{
	None,
	Event,
}
