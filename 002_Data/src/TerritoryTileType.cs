public enum TerritoryTileType
{
	/// <summary>
	/// Explicit values keep stored tile codes stable.
	/// </summary>
	INVALID = 0, //モデルがないとき用
	PLAIN	= 1, // 平地
	RIVER	= 2, // 川
	ROAD	= 3, // 道
}
