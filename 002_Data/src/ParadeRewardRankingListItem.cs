/*
 * Shows one parade reward as an icon and passes taps, long presses, press releases and drags from
 * its handler on to the public delegates. Initialize must run before any input arrives, because it
 * stores the reward and wires the handler's callbacks to the overrides below.
 */
using System;
using UnityEngine;

public class ParadeRewardRankingListItem : EvtRewardItemBase
{
	[SerializeField]
	private EvtRewardItemHandler itemHandler;

	private EvtParadeReward reward;

	public Action<ParadeRewardRankingListItem> onItemClick;

	public Action<ParadeRewardRankingListItem> onItemLongPress;

	public Action onItemPressUp;

	public Action onItemDrag;

	public EvtParadeReward EvtParadeReward
	{
		get
		{
			return this.reward;
		}
	}

	public void Initialize(EvtParadeReward reward)
	{
		this.reward = reward;
		// The first field that is set picks the icon, checked in the order decoration, item,
		// money, crystal. A reward with none of them gets no icon, but its handler is still wired.
		if (reward.mstDecorationFacilityId.HasValue)
		{
			base.SetDecorationIcon(reward.mstDecorationFacilityId.Value, reward.amount.Value);
		}
		else if (reward.mstItemId.HasValue)
		{
			base.SetItemIcon(reward.mstItemId.Value, reward.amount.Value);
		}
		else if (reward.money.HasValue)
		{
			base.SetMoneyIcon(reward.money.Value);
		}
		else if (reward.crystal.HasValue)
		{
			base.SetCrystalIcon(reward.crystal.Value);
		}
		this.itemHandler.onTap = new Action(this.OnSelfClick);
		this.itemHandler.onLongPress = new Action(this.OnSelfLongPress);
		this.itemHandler.onPressUp = new Action(this.OnSelfPressUp);
		this.itemHandler.onDrag = new Action(this.OnSelfDrag);
	}

	protected override void OnSelfPressUp()
	{
		base.OnSelfPressUp();
		if (this.onItemPressUp != null)
		{
			this.onItemPressUp();
		}
	}

	protected override void OnSelfDrag()
	{
		base.OnSelfDrag();
		if (this.onItemDrag != null)
		{
			this.onItemDrag();
		}
	}

	protected override void OnSelfClick()
	{
		// The base behaviour runs first, then the click is passed on with this item so a listener
		// can tell which one was tapped.
		base.OnSelfClick();
		if (this.onItemClick != null)
		{
			this.onItemClick(this);
		}
	}

	protected override void OnSelfLongPress()
	{
		base.OnSelfLongPress();
		if (this.onItemLongPress != null)
		{
			this.onItemLongPress(this);
		}
	}
}
