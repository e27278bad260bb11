/*
 * Reward cell for a business event. Initialize picks one icon from the reward's fields. The
 * overridden input hooks keep the base behaviour and then forward each event to an optional
 * handler.
 */
using UnityEngine;
using System;

public class BusinessRewardItemBase : EvtRewardItemBase
{
    EvtBusinessReward reward;
    public EvtBusinessReward EvtBusinessReward
    {
        get { return reward; }
    }

    public Action<BusinessRewardItemBase> onItemClick;
    public Action<BusinessRewardItemBase> onItemLongPress;
    public Action onItemPressUp;
    public Action onItemDrag;

    public virtual void Initialize(EvtBusinessReward reward)
    {
        this.reward = reward;

        // Only the first non-null field is shown, checked in this order: decoration, item, money,
        // crystal. Decoration and item also read amount.Value, so amount must be set. A reward
        // with none of these fields gets no icon.
        if (reward.mstDecorationFacilityId != null)
        {
            SetDecorationIcon(reward.mstDecorationFacilityId.Value, reward.amount.Value);
        }
        else if (reward.mstItemId != null)
        {
            SetItemIcon(reward.mstItemId.Value, reward.amount.Value);
        }
        else if (reward.money != null)
        {
            SetMoneyIcon(reward.money.Value);
        }
        else if (reward.crystal != null)
        {
            SetCrystalIcon(reward.crystal.Value);
        }
    }

    protected override void OnSelfPressUp()
    {
        base.OnSelfPressUp();
        if (onItemPressUp != null)
        {
            onItemPressUp();
        }
    }

    protected override void OnSelfDrag()
    {
        base.OnSelfDrag();
        if (onItemDrag != null)
        {
            onItemDrag();
        }
    }

    protected override void OnSelfClick()
    {
        base.OnSelfClick();
        if (onItemClick != null)
        {
            onItemClick(this);
        }
    }

    protected override void OnSelfLongPress()
    {
        base.OnSelfLongPress();
        if (onItemLongPress != null)
        {
            onItemLongPress(this);
        }
    }
}
