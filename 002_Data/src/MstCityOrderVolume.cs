/// <summary>
/// Size of a city's order sheet in the master data.
/// </summary>
public enum MstCityOrderVolume
{
	Small,
	Medium,
	Large,
}
