/*
 * Changes to fuel, durability and money from an event, with success flag.
 */
namespace Data
{
	public class TradeShipStatusDiff
	{
		public int fuel;
		public int durability;
		public bool isSuccess;
		public int money;
	}
}
