/*
 * Voyage rewards: friendship, rank and exp points, plus cities activated as a reward.
 */
namespace Data
{
	using System.Collections.Generic;
	using Model;

	public class TradeShipVoyageReward
	{
		public int friendshipPoint;
		public int rankPoint;
		public int expPoint;
		public List<TradeShipCity> rewardActivateCities;
	}
}
