/*
 * Untapped land requirements as a struct; copying it shares the same requiredItems array, since
 * RequiredItem is a class held by reference.
 */
namespace Data
{
	public struct MstUntappedLandSetting
	{
		// 開拓に必要な冒険ランクのレベル
		public int requiredRankLevel;
		public RequiredItem[] requiredItems;

		// 必要アイテム
		public class RequiredItem
		{
			// アイテムマスタID
			public int mstItemId;
			// 必要数
			public int amount;
		}
	}

}
