/*
 * Hides a RemainingTime countdown on this object until the user's trade ship reports it is
 * retiring, then builds a counter from the current voyage event's start and end times and shows
 * it. Spending crystals through that countdown asks the ship controller to finish the retirement,
 * and passes on either the crystal count or the conflict message.
 */
using UnityEngine;
using System;
using UniRx;
using UniPromise;

public class TradeShipRetireSkipWidget : MonoBehaviour
{
    private RemainingTime remainingTime;

    public void Initialize(Action onRepairCompleteByCrystal = null)
    {
        this.remainingTime = this.GetComponent<RemainingTime>();
        this.remainingTime.gameObject.SetActive(false);
        // Only true values pass the filter, and each one rebuilds the timer; the subscription
        // lasts as long as this component.
        Game.User.TradeShip.IsRetiring.Where(flag => flag).Subscribe(flag =>
        {
            this.CreateTimer();
            this.remainingTime.gameObject.SetActive(true);
        }).AddTo(this);
    }

    void OnCrystalUsed(int needCrystal,Action<int, Vector3> applyMethod)
    {
        TradeManager.ShipController.RetireCompleteWithCrystal()
            .Done(e => { if (applyMethod != null) applyMethod(needCrystal, Vector3.zero); })
            .Conflict(
                message =>
                {
                    remainingTime.CloseDiamondWindow();
                    ConfirmWindow.GenerateOK(message, null);
                });
    }

    private void CreateTimer()
    {
        GameTime startAt = Game.User.TradeShip.Voyage.CurrentEvent.StartAt;
        GameTime endAt = Game.User.TradeShip.Voyage.CurrentEvent.EndAt;
        var remainingCounter = new RemainingCounter();
        remainingCounter.Initialize(startAt, endAt);
        remainingTime.Initialize(remainingCounter);
        remainingTime.OnCrystalUsed = OnCrystalUsed;
        
    }
}
