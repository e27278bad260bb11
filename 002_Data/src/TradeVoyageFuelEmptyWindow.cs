/*
 * Asks the player, shown with a tired captain avatar, to refuel or retire after the ship runs out
 * of fuel. Initialize stores both callbacks and finds the latest started out-of-fuel event,
 * throwing if there is none.
 */
using System;
using UnityEngine;

public class TradeVoyageFuelEmptyWindow : TradeVoyageEventWindow
{
    [SerializeField]
    UIAvatarView avatarView;

    System.Action onCharge;
    System.Action onRetire;

    TradeShipVoyageEventModel lastEvent;

    public void Initialize(AvatarModel avatar, System.Action onCharge, System.Action onRetire)
    {
        var animRequest = AnimationRequest.Avatar.Tired();
        this.onCharge = onCharge;
        this.onRetire = onRetire;

        avatarView.Load(avatar);
        avatarView.AnimationRequest = animRequest;

        var tradeShip = Game.User.TradeShip;
        lastEvent = tradeShip.Voyage.VoyageEvents.FindLast(e => e.IsOutOfFuel && e.IsStarted);

        if (lastEvent == null)
        {
            throw new System.Exception("missing out of fuel event");
        }
    }

    /// <summary>
    /// Always closes first. The callback is skipped if the out-of-fuel event has already ended, so
    /// an old choice is not acted on.
    /// </summary>
    public virtual void OnChargeButtonClicked()
    {
        Close();

        if (lastEvent.IsEnded)
        {
            return;
        }

        if (onCharge != null)
        {
            onCharge();
        }
    }

    /// <summary>
    /// Same rule as charging: close, then call onRetire only while the event is still open.
    /// </summary>
    public virtual void OnRetireButtonClicked()
    {
        Close();

        if (lastEvent.IsEnded)
        {
            return;
        }

        if (onRetire != null)
        {
            onRetire();
        }
    }
}
