/*
 * A ship repair in progress: assigned avatars, durability repaired, and start and end times.
 */
namespace Data
{
	using Model;
	using System.Collections.Generic;

	public class TradeShipRepair
	{
		public int id;
		public int tradeShipId;
		public List<TradeShipRepairAvatar> repairAvatars;
		public int repairedDurability;
		public GameTime startAt;
		public GameTime endAt;
	}
}
