/*
 * Window for an automatic fuel charge during a voyage. Initialize shows the avatar idling, keeps
 * the confirm callback and finds the latest started auto-fuel event, throwing if there is none.
 * Pressing OK closes the window and calls the callback only while that event has not ended.
 */
using System;
using UnityEngine;

public class TradeVoyageAutoFuelChargeWindow : TradeVoyageEventWindow
{
    [SerializeField]
    private UIAvatarView avatarView = null;

    private System.Action onConfirmed;
    private TradeShipVoyageEventModel lastEvent;

    public void Initialize(AvatarModel avatar, System.Action onConfirmed)
    {
        var animationRequest = AnimationRequest.Avatar.Idle();

        this.onConfirmed = onConfirmed;

        avatarView.Load(avatar);
        avatarView.AnimationRequest = animationRequest;

        var tradeShip = Game.User.TradeShip;
        // FindLast takes the most recent match; the throw below guarantees OnOkButton can read
        // lastEvent.
        lastEvent = tradeShip.Voyage.VoyageEvents.FindLast(e => e.IsAutoFuelCharge && e.IsStarted);
        if (lastEvent == null) {
            throw new System.Exception("missing AutoFuelCharge event");
        }
    }

    public virtual void OnOkButton()
    {
        // The window closes first in every case; the ended check only decides whether the callback
        // runs.
        Close();
        // 中断した場合はコールバックは呼ばないように
        if (lastEvent.IsEnded) {
            return;
        }
        if (onConfirmed != null) {
            onConfirmed();
        }
    }
}
