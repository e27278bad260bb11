/// <summary>
/// Plain value pair of latitude and longitude stored as floats.
/// </summary>
public struct GeoLocation{
	public float latitude;//緯度
	public float longitude;//経度
	
	public GeoLocation(float latitude, float longitude) {
		this.latitude = latitude;
		this.longitude = longitude;
	}
}
