/*
 * Draws one parade reward entry: its icon comes from whichever reward field is set, and a goal
 * count is shown according to the category. Taps, long presses, releases, drags and receive
 * presses are forwarded to the owning list through callbacks. Initialize must come first, because
 * ConfirmComplete reads the stored reward. IsReceive should be set before ConfirmComplete, which
 * then chooses between the progress menu, the receive button and the received marker.
 */
using System;
using UnityEngine;

public class ParadeRewardListItem : EvtRewardItemBase
{
    #region public idea
    public Action<ParadeRewardListItem> onItemClick;

    public Action<ParadeRewardListItem> onItemLongPress;

    public Action onItemPressUp;

    public Action onItemDrag;

    public Action<ParadeRewardListItem> onReceive;
    #endregion

    #region private idea
    [SerializeField]
    private UILabel sendCountLabel;

    [SerializeField]
    private UILabel pointCountLabel;

    [SerializeField]
    private UIButton receiveButton;

    [SerializeField]
    private GameObject sendMenu;

    [SerializeField]
    private GameObject pointMenu;

    [SerializeField]
    private GameObject isReceiveMenu;

    [SerializeField]
    private EvtRewardItemHandler itemHandler;

    /// <summary>
    /// Set only through IsReceive and read only by ConfirmComplete.
    /// </summary>
    private bool isReceive;

    private EvtParadeReward reward;
    #endregion

    #region event
    #endregion 

    public bool IsReceive
    {
        set
        {
            isReceive = value;
        }
    }


    public EvtParadeReward EvtParadeReward
    {
        get
        {
            return reward;
        }
    }

    public void Initialize(EvtParadeReward reward)
    {
        this.reward = reward;

        // Icon priority is decoration, then item, then money, then crystal; the first non-null
        // field wins. Decoration and item rewards also need amount to hold a value.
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

        // Only the label belonging to the reward's category is written.
        if (reward.category == EvtParadeReward.Category.TotalPoint)
        {
            pointCountLabel.text = reward.totalPoint.ToString();
        }
        else if (reward.category == EvtParadeReward.Category.NobleFinishedCount)
        {
            sendCountLabel.text = reward.nobleFinishedCount.ToString();
        }

        HideSelectIcon();

        // Handler events route to the overrides below. Each runs the base behaviour, then invokes
        // the list's callback if one is set.
        itemHandler.onTap = OnSelfClick;
        itemHandler.onLongPress = OnSelfLongPress;
        itemHandler.onPressUp = OnSelfPressUp;
        itemHandler.onDrag = OnSelfDrag;
    }

    /// <summary>
    /// Both progress menus are hidden first. For example, with isReceive false and isComplete true,
    /// only the receive button shows. With isReceive true, only the received marker shows, whatever
    /// isComplete is.
    /// </summary>
    public void ConfirmComplete(bool isComplete = false)
    {
        sendMenu.SetActive(false);
        pointMenu.SetActive(false);

        if (reward.category == EvtParadeReward.Category.TotalPoint)
        {
            if (isReceive)
            {
                receiveButton.gameObject.SetActive(!isReceive);
                pointMenu.SetActive(!isReceive);
                isReceiveMenu.SetActive(isReceive);
            }
            else
            {
                receiveButton.gameObject.SetActive(isComplete);
                pointMenu.SetActive(!isComplete);
                isReceiveMenu.SetActive(false);
            }
        }
        else if (reward.category == EvtParadeReward.Category.NobleFinishedCount)
        {
            if (isReceive)
            {
                receiveButton.gameObject.SetActive(!isReceive);
                sendMenu.SetActive(!isReceive);
                isReceiveMenu.SetActive(isReceive);
            }
            else
            {
                receiveButton.gameObject.SetActive(isComplete);
                sendMenu.SetActive(!isComplete);
                isReceiveMenu.SetActive(false);
            }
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

        if (onItemClick != null) onItemClick(this);
    }

    protected override void OnSelfLongPress()
    {
        base.OnSelfLongPress();

        if (onItemLongPress != null) onItemLongPress(this);
    }

    /// <summary>
    /// Forwards the press to the list, which handles the claim.
    /// </summary>
    public void OnReceiveButton()
    {
        if (onReceive != null) onReceive(this);
    }
}
