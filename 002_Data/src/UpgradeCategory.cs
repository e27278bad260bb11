/// <summary>
/// What a trade ship upgrade raises, sent to the server as its number; in the order of the levels
/// in Data.TradeShipStatus.
/// </summary>
public enum UpgradeCategory
{
	Capacity,
	Durability,
	Velocity,
	Fuel,
}
