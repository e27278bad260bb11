/*
 * Window for a broken-ship event offering repair or retire. Initialize shows the avatar tired,
 * keeps both callbacks and finds the latest started broken-ship event, throwing if none exists.
 * Each button closes the window, then calls its own callback only if that event has not ended, so
 * an interrupted event leaves both callbacks uncalled.
 */
using System;
using UnityEngine;

public class TradeVoyageBrokenShipWindow : TradeVoyageEventWindow
{
    [SerializeField]
    private UIAvatarView avatarView = null;

    private System.Action onRepair;
    private System.Action onRetire;
    private TradeShipVoyageEventModel lastEvent;

    public void Initialize(AvatarModel avatar, System.Action onRepair, System.Action onRetire)
    {
        var animationRequest = AnimationRequest.Avatar.Tired();

        this.onRepair = onRepair;
        this.onRetire = onRetire;

        avatarView.Load(avatar);
        avatarView.AnimationRequest = animationRequest;

        var tradeShip = Game.User.TradeShip;
        // Picks the most recent started broken-ship event; the throw guarantees both button
        // handlers can read lastEvent.
        lastEvent = tradeShip.Voyage.VoyageEvents.FindLast(e => e.IsBrokenShip && e.IsStarted);
        if (lastEvent == null) {
            throw new System.Exception("missing broken ship event");
        }
    }

    public virtual void OnRepairButtonClicked()
    {
        // Closing happens before the ended check, so the window shuts even when the callback is
        // skipped.
        Close();
        // 中断した場合はコールバックは呼ばないように
        if (lastEvent.IsEnded) {
            return;
        }
        if (onRepair != null) {
            onRepair();
        }
    }

    public virtual void OnRetireButtonClicked()
    {
        Close();
        // 中断した場合はコールバックは呼ばないように
        if (lastEvent.IsEnded) {
            return;
        }
        if (onRetire != null) {
            onRetire();
        }
    }
}
