/*
 * A voyage diary entry: category, user, optional event id, reward and lost containers.
 */
namespace Data
{
	using System.Collections.Generic;
	using Model;

	public class TradeShipVoyageDiary
	{
		public int id;
		public VoyageDiaryCategory category;
		public int userId;
		public int? tradeShipVoyageEventId;
		public TradeShipVoyageReward reward;
		public List<TradeShipProductContainerDiff> lostContainers;
	}
}
