/*
 * Pairs a rank level with its maximum money value.
 */
namespace Data {
	public struct MstTradeRankMoney {
		public int rankLevel;
		public int maxMoney;
	}
}
