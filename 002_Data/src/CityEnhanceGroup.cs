/// <summary>
/// How a city enhances products; the name also builds its localization key.
/// </summary>
public enum CityEnhanceGroup
{
	None,
	Normal,
	Unique,
	Pill,
	Awabi,
	Okinawa,
	Process = Normal,
	Advance = Unique,
}
