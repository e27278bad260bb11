/*
 * Base for reward icons in the balloon event. Initialize stores the reward and chooses an icon
 * type from whichever optional field is set. Each press, drag, click and long-press override first
 * runs the inherited behaviour and then calls the matching public delegate, if one is assigned.
 */
using System;

public abstract class BalloonRewardItemBase : EvtRewardItemBase
{
    private EvtBalloonReward reward;

    public Action<BalloonRewardItemBase> onItemClick;
    public Action<BalloonRewardItemBase> onItemLongPress;
    public Action onItemPressUp;
    public Action onItemDrag;

    public EvtBalloonReward EvtBalloonReward
    {
        get { return reward; }
    }

    public virtual void Initialize(EvtBalloonReward reward)
    {
        this.reward = reward;
        // The fields are tested in a fixed order: decoration, item, money, crystal. The first
        // non-null one wins, and if none is set no icon is drawn. The decoration and item branches
        // need amount to have a value.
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
        if (onItemPressUp != null) onItemPressUp();
    }

    protected override void OnSelfDrag()
    {
        base.OnSelfDrag();
        if (onItemDrag != null) onItemDrag();
    }

    protected override void OnSelfClick()
    {
        base.OnSelfClick();
        // Click and long-press pass this item so a listener can read its EvtBalloonReward;
        // press-up and drag pass nothing.
        if (onItemClick != null) onItemClick(this);
    }

    protected override void OnSelfLongPress()
    {
        base.OnSelfLongPress();
        if (onItemLongPress != null) onItemLongPress(this);
    }
}
