/*
 * Ranking reward cell that, after base setup, routes its item handler's tap, long press, press-up
 * and drag events to the base class's self handlers.
 */
using UnityEngine;

public class BusinessRewardRankingChildListItem : BusinessRewardItemBase
{
	[SerializeField]
	private EvtRewardItemHandler itemHandler;

	public override void Initialize(EvtBusinessReward reward)
	{
		// アイテム情報設定
		base.Initialize(reward);
		itemHandler.onTap = OnSelfClick;
		itemHandler.onLongPress = OnSelfLongPress;
		itemHandler.onPressUp = OnSelfPressUp;
		itemHandler.onDrag = OnSelfDrag;
	}
}
