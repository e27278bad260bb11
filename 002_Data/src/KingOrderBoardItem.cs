/*
 * Shows the king order on the order board. It uses its own timer prefab and counts down from the
 * order's enable time. During the king-order fever event it shows a boosted rank and a campaign
 * badge. EnableActiveView sets the badge, rank and timer. When the timer completes, OnComplete
 * reloads the board index, fetches the king order again and redraws.
 */
using Model;
using UniRx;
using UnityEngine;

public class KingOrderBoardItem : OrderBoardItem
{
	[SerializeField] UILabel rankLabel = null;
	[SerializeField] Prefab kingTimerPrefab = null;
	[SerializeField] GameObject campaignBadge;
	[SerializeField] UILabel campaignLabel;

	OrderBoardRemainingTime kingRemainingTime = null;

	/// <summary>
	/// A king order cannot be thrown away here: the override only shows a butler message and does
	/// not call the base method.
	/// </summary>
	public override void ThrowDustBox()
	{
		ButlerMessagePopup.Generate(Localization.Get("OrderBoardItem.ThrowKingOrderMessage"), null);
	}

	protected override void GenerateRemainingTime(int remainingTimeDepth)
	{
		// The timer is created once and reused on later calls, so remainingTimeDepth is not used
		// by this override.
		if (kingRemainingTime != null) { return; }
		kingRemainingTime = Util.InstantiateTo<OrderBoardRemainingTime>(remainingTimePos, kingTimerPrefab);
	}

	protected override void SetRemainingTimer()
	{
		GameTime from;
		GameTime to;
		// An enabled order counts from its enable time to that time plus OrderModel.effectiveTime
		// hours, so with effectiveTime 3 an order enabled at 10:00 runs to 13:00. An order that is
		// not enabled yet counts from now until it becomes enabled.
		if (order.IsEnabled) {
			from = order.EnabledAt.Value;
			to = from.AddHours(OrderModel.effectiveTime);
		} else {
			from = GameTime.Now;
			to = order.EnabledAt.Value;
		}

		// A null counter marks the first setup, so OnComplete is wired once. Later calls only move
		// the timer's start and end.
		if (counter == null) {
			counter = new RemainingCounter();
			kingRemainingTime.Initialize(counter, from, to, OnComplete);
		} else {
			kingRemainingTime.ResetTimer(from, to);
		}
	}

	protected override void EnableActiveView()
	{
		base.EnableActiveView();
		var isCampaign = Game.Evt.IsKingOrderFever;
		SetCampaignBadge(isCampaign);
		SetRankLabel(isCampaign);
		SetRemainingTimer();
	}

	protected override void OnComplete()
	{
		SingletonBehaviour<OrderBoardManager>.Instance.ReloadIndex()
											 .Done((orders) => {
				order = SingletonBehaviour<OrderBoardManager>.Instance.GetKingOrder();
				UpdateView();
			})
			.AddTo(this);
	}

	void SetRankLabel(bool isCampaign)
	{
		var rank = order.Mst.RankPoint;
		if (isCampaign) {
			// During the campaign the shown rank is the master rank point converted by the event.
			rank = Game.Evt.GetCampaignRankPoint(order.Mst.RankPoint);
		}
		rankLabel.text = rank.ToString();
	}

	void SetCampaignBadge(bool isCampaign)
	{
		if (isCampaign) {
			campaignBadge.SetActive(true);
			campaignLabel.text = Localization.Format("OrderBoardItem.CampaignLabel", Game.Evt.kingOrderFever.multiplier);
		}
	}
}
