/*
 * Shows a retire confirmation and, on OK, asks the matching controller to retire the ship from an
 * event, in a city or during a voyage. onRetire is called once the request completes.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using UniPromise;

public class TradeShipRetirePresenter
{
    MonoBehaviour context;
    Action onRetire;


    public TradeShipRetirePresenter(
        MonoBehaviour context,
        Action onRetire
    )
    {
        this.context = context;
        this.onRetire = onRetire;
    }


    public void RetireFromEvent(TradeShipVoyageEventModel voyageEvent)
    {
        Confirm(() =>
        {
            TradeManager.VoyageController.RetireOnEvent(voyageEvent.Id)
                .Done(_ => onRetire())
                .AddTo(context);
        });
    }
    
    public void RetireInCity()
    {
        Confirm(() =>
        {
            TradeManager.ShipController.RetireInCity()
                .Done(_ => onRetire())
                .AddTo(context);
        });
    }
    
    public void RetireInVoyage()
    {
        var confirm = Confirm(() =>
        {
            TradeManager.VoyageController.Retire()
                .Done(_ => onRetire())
                .AddTo(context);
        });

        // Closes the voyage retire dialog the first time the voyaging flag becomes false;
        // FirstOrDefault ends the subscription after that value.
        TradeManager.ShipController.ReactiveIsVoyaging
            .Where(flg => flg == false)
            .FirstOrDefault()
            .Subscribe(_ =>
            {
                confirm.Close();
            })
            .AddTo(context);
    }

    AttentionConfirmWindow Confirm(Action onOK)
    {
        var message = Localization.Get("TradeShip.Retire.Confirm.Messaage");
        var attention = Localization.Get("TradeShip.Retire.Confirm.Attention");
        var confirm = AttentionConfirmWindow.GenerateYesNo(message, attention, "AttentionSmallConfirmWindow");

        // While a retire is already in progress, OK only closes the window, so a second retire
        // request is not sent.
        confirm.onOK = (_) =>
        {
            if (Game.User.TradeShip.IsRetiring.Value) {
                confirm.Close();
                return;
            }

            onOK();
        };

        return confirm;
    }
}
