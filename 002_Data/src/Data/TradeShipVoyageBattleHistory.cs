/*
 * One turn in a voyage battle log: action, colour, actor names, optional values and durabilities,
 * and critical flag.
 */
namespace Data
{
	using Model;

	public class TradeShipVoyageBattleHistory
	{
		public int id;
		public int tradeShipVoyageEventId;
		public BattleHistoryActionCategory actionCategory;
		public BattleHistoryColorType textColorType;
		public int turn;
		public string actionAvatarName;
		public string supportAvatarName;
		public int? effectiveValue;
		public int? myshipDurability;
		public int? enemyDurability;
		public bool critical;
	}
}
