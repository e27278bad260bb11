/*
 * One event during a voyage, tied to its voyage by tradeShipVoyageId: category, start,
 * action-decision and end times, selection, distance, status and ability diffs, lost container ids
 * and optional master ids.
 */
namespace Data
{
	using System.Collections.Generic;
	using Model;

	public class TradeShipVoyageEvent
	{
		public int id;
		public int tradeShipVoyageId;
		public VoyageEventCategory category;
		public GameTime startAt;
		public GameTime actionDecideAt;
		public GameTime endAt;
		public bool userSelected;
		public VoyageEventSelection selection;
		public int eventDistance;
		public TradeShipStatusDiff statusDiff;
		public List<TradeShipAvatarAbilityDiff> avatarAbilityDiffs;
		public List<int> lostContainerIds;
		public int? mstVoyageEventDetailId;

		// 船が現在受けている嵐（遭遇）の ID
		// 各イベントの最後に更新されるフィールドで、そのイベントが発生した時点で受けていた遭遇 ID を持つ
		public int? eventGroupId;

		// イベント履歴に表示するタイトルに使うマスタを参照する時だけ使用
		public int? mstVoyageEventId;
	}
}
