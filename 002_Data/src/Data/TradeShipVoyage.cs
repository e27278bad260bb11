/*
 * One voyage between two cities: start, estimated and actual arrival times, reward flag, fuel,
 * durability and money recorded at departure, captain, speed and the events that happened on the
 * way.
 */
namespace Data
{
	using System.Collections.Generic;
	using Model;

	public class TradeShipVoyage
	{
		public int id;
		public int fromMstCityId;
		public int toMstCityId;
		public GameTime startedAt;
		public GameTime estimatedArrivalAt;
		public GameTime arrivalAt;
		public bool isRewardReceived;
		/// <summary>
		/// Together with startedDurability and startedMoney, records the ship's values at
		/// departure, separate from the live values in TradeShipStatus.
		/// </summary>
		public int startedFuel;
		public int startedDurability;
		public int startedMoney;
		public int captainAvatarId;
		public int startedSpeedPerMinute;  // 現時点では見てない

		public List<TradeShipVoyageEvent> voyageEvents;
	}
}
