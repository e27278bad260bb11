/*
 * A shipment-count reward row that shows the count, passes handler gestures to the base callbacks
 * and switches between the receive button, the shipment menu and the received menu.
 */
using System;
using UnityEngine;

/// <summary>
/// バルーンガチャの報酬仕分け画面のコンプリートリストアイテムクラス
/// </summary>
public class BalloonRewardShipmentListItem : BalloonRewardItemBase
{
    /// <summary>
    /// Stays -1 until Initialize copies the reward id.
    /// </summary>
    int evtId = -1;
    public int EvtId
    {
        get
        {
            return evtId;
        }
    }

    #region UnityField
    [SerializeField]
    private UILabel countLabel;
    [SerializeField]
    private UIButton receiveButton;
    [SerializeField]
    private GameObject shipmentMenu;
    [SerializeField]
    private GameObject isReceiveMenu;
    [SerializeField]
    private EvtRewardItemHandler itemHandler;
    #endregion

    public Action<BalloonRewardShipmentListItem> onReceive;

    bool isReceive;
    /// <summary>
    /// Write-only; it must be set before CheckComplete, which reads it.
    /// </summary>
    public bool IsReceive
    {
        set
        {
            this.isReceive = value;
        }
    }

    public override void Initialize(EvtBalloonReward reward)
    {
        base.Initialize(reward);

        countLabel.text = reward.shippingCount.ToString();
        evtId = reward.id;

        itemHandler.onTap = base.OnSelfClick;
        itemHandler.onLongPress = base.OnSelfLongPress;
        itemHandler.onPressUp = base.OnSelfPressUp;
        itemHandler.onDrag = base.OnSelfDrag;
    }

    /// <summary>
    /// A received and complete row shows only the received menu. Any other row shows the button
    /// when complete and the shipment menu when not, with the received menu hidden, so a received
    /// but incomplete row looks like an incomplete one.
    /// </summary>
    public void CheckComplete(bool isComplete = false)
    {
        if (isReceive)
        {
            if (isComplete)
            {
                receiveButton.gameObject.SetActive(!isReceive);
                shipmentMenu.SetActive(!isReceive);
                isReceiveMenu.SetActive(isReceive);
                return;
            }
        }
        receiveButton.gameObject.SetActive(isComplete);
        shipmentMenu.SetActive(!isComplete);
        isReceiveMenu.SetActive(false);
    }

    /// <summary>
    /// Passes this row to onReceive, if one is set.
    /// </summary>
    public void OnReceiveButton()
    {
        if(onReceive != null) {
            onReceive.Invoke(this);
        }
    }
}
