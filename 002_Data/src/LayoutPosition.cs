/*
 * Position of a placed facility for JSON: Newtonsoft attributes map the ids, the u and v cells and
 * the direction to the short keys fId, mstId, u, v and d.
 */
using Newtonsoft.Json;

/// <summary>
/// stock と layouts の情報を統合して使うための構造体
/// </summary>
[JsonObject("position")]
public struct LayoutPosition
{
	[JsonProperty("fId")]
	public int facilityId;
	[JsonProperty("mstId")]
	public int mstFacilityId;
	[JsonProperty("u")]
	public int u;
	[JsonProperty("v")]
	public int v;
	[JsonProperty("d")]
	public FacilityModel.Direction direction;
}
