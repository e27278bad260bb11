/*
 * Stored facility entry, written to JSON under the short keys fId and mstId.
 */
using Newtonsoft.Json;

/// <summary>
/// ストックされている施設の情報を扱う構造体
/// </summary>
[JsonObject("stock")]
public struct LayoutStock
{
	[JsonProperty("fId")]
	public int facilityId;
	[JsonProperty("mstId")]
	public int mstFacilityId;
}
