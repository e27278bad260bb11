/// <summary>
/// Kind of a message the trade message notifier posts.
/// </summary>
public enum TradeMessageType
{
	Arrived,
	EventStart,
	EventDecide,
	EventEnd,
	RepairComplete,
	Happening = EventStart,
	Captain = EventDecide,
	RepairShipComplete = RepairComplete,
	SkipToAllRead = EventEnd,
}
