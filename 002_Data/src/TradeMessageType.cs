/// <summary>
/// Kind of a message the trade message notifier posts.
/// </summary>
public enum TradeMessageType
{
	Arrived,
	EventStart,
	EventDecide,
	EventEnd,
	Happening,
	Captain,
	RepairComplete,
	RepairShipComplete = RepairComplete,
	SkipToAllRead,
}
