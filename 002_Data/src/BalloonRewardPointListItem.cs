/*
 * A point-milestone row in the balloon reward list. After the base icon setup, Initialize shows
 * the required points, remembers the reward id and sends the input handler's events to the base
 * press methods. CheckComplete switches between the receive button, the point menu and the
 * already-received menu. The receive button forwards this row to onReceive.
 */
using System;
using UnityEngine;

public class BalloonRewardPointListItem : BalloonRewardItemBase
{
    [SerializeField] private UILabel countLabel;
    [SerializeField] private UIButton receiveButton;
    [SerializeField] private GameObject pointMenu;
    [SerializeField] private GameObject isReceiveMenu;
    [SerializeField] private EvtRewardItemHandler itemHandler;

    /// <summary>
    /// Stays -1 until Initialize copies the reward id.
    /// </summary>
    private int evtId = -1;
    private bool isReceive = false;

    public bool IsReceive
    {
        // Write-only; set it before calling CheckComplete, which reads it.
        set { isReceive = value; }
    }

    public Action<BalloonRewardPointListItem> onReceive;

    public int EvtId { get { return evtId; } }

    public override void Initialize(EvtBalloonReward reward)
    {
        base.Initialize(reward);
        countLabel.text = reward.point.ToString();
        evtId = reward.id;

        HideSelectIcon();

        // These method groups bind to the inherited implementations, so handler taps run the base
        // behaviour and then the delegates set up by BalloonRewardItemBase.
        itemHandler.onTap       = base.OnSelfClick;
        itemHandler.onLongPress = base.OnSelfLongPress;
        itemHandler.onPressUp   = base.OnSelfPressUp;
        itemHandler.onDrag      = base.OnSelfDrag;
    }

    public void CheckComplete(bool isComplete = false)
    {
        // Received and complete shows only the received menu. In every other case the button
        // follows isComplete: received but not complete hides the button and shows the point menu.
        if (isReceive && isComplete)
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

    public void OnReceiveButtion()
    {
        if (onReceive != null)
        {
            onReceive(this);
        }
    }
}
