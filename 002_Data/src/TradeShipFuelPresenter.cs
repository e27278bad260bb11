/*
 * Runs the three trade-ship refuelling flows: from the port, from the cargo containers, and during
 * a voyage event. Each public method creates its own Deferred task. It chains optional
 * confirmation dialogs, then calls the ship or voyage controller, which resolves or rejects that
 * task. A confirmed crystal prompt stores its crystal amount and apply callback in instance
 * fields. ApplyMethodCall consumes those fields after a successful charge, and a conflict closes
 * any open crystal window. Because the fields belong to the instance, a later flow replaces
 * whatever an earlier one stored.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using UniPromise;

public class TradeShipFuelPresenter
{
    MonoBehaviour context;
    UserModel user;

    /// <summary>
    /// Read once in the constructor; used to find the user's stock and, by reference equality, to
    /// match product containers.
    /// </summary>
    Model.MstItem mstCoalFuel;
    Model.MstItem mstRefinedCoalFuel;

    /// <summary>
    /// Set while the crystal prompt is open; cleared on cancel or by CrystalWindowCloseOnConflict.
    /// </summary>
    ButlerUseCrystalWindow crystalWindow;
    /// <summary>
    /// Crystal amount the user accepted in the prompt, later passed to applyMethod; separate from
    /// the method parameters of the same name.
    /// </summary>
    int crystalAmount;
    Action<int, Vector3> applyMethod;



    public TradeShipFuelPresenter(
        UserModel user,
        MonoBehaviour context
    )
    {
        this.user = user;
        this.context = context;

        this.mstCoalFuel = Game.Mst.TradeSetting.CoalItem;
        this.mstRefinedCoalFuel = Game.Mst.TradeSetting.RefinedCoalItem;
    }

    // 港からの燃料補給
    public Promise<Unit> ChargeFuelFromBarn(int coalAmount, int refinedCoalAmount)
    {
        Deferred<Unit> task = new Deferred<Unit>();

        // Any shortfall is paid in crystals, and the item amount sent is capped at stock: asking
        // for 10 coal with 7 owned adds Crystal × 3 and sends 7 coal.
        var crystalAmount = 0;

        var coal = user.Items.FindByMstID(mstCoalFuel.Id);
        if (coal.amount < coalAmount) {
            var shortage = coalAmount - coal.amount;
            crystalAmount += coal.Mst.Crystal * shortage;
            coalAmount = coal.amount;
        }

        var refinedCoal = user.Items.FindByMstID(mstRefinedCoalFuel.Id);
        if (refinedCoal.amount < refinedCoalAmount) {
            var shortage = refinedCoalAmount - refinedCoal.amount;
            crystalAmount += refinedCoal.Mst.Crystal * shortage;
            refinedCoalAmount = refinedCoal.amount;
        }

        // Converts crystals to fuel and then multiplies by SECONDS_MINUTE, so each unit of fuel is
        // shown as one minute of time.
        var time = GameTimeHelper.GetHourMiniteText(crystalAmount * Game.Mst.TradeSetting.FuelPerCrystal * GameTimeHelper.SECONDS_MINUTE, true);
        var message = Localization.Format("TradeShip.ButlerMessage.Fuel.ShortageItem", time);

        // The crystal prompt is skipped when no crystals are needed. The returned task is settled
        // inside ExecuteCharge, not by this chain.
        ConfirmCrystal(crystalAmount, message)
            .Then(_ => ExecuteCharge(task, coalAmount, refinedCoalAmount, crystalAmount, false))
            .Done(_ => ApplyMethodCall())
            .Conflict(_ => CrystalWindowCloseOnConflict());

        return task.AddTo(context);
    }

    // 資材庫からの補給
    public Promise<Unit> ChargeFuelFromContainer(int coalAmount, int refinedCoalAmount, int crystalAmount)
    {
        Deferred<Unit> task = new Deferred<Unit>();

        var time = GameTimeHelper.GetHourMiniteText(crystalAmount * Game.Mst.TradeSetting.FuelPerCrystal * GameTimeHelper.SECONDS_MINUTE, true);
        var message = Localization.Format("TradeShip.ButlerMessage.Fuel.FromCrystal", time);

        // Warns about locked containers first, then asks about crystals, then charges with
        // useContainer set to true.
        ConfirmLockedContainer(coalAmount, refinedCoalAmount)
            .Then(_ => ConfirmCrystal(crystalAmount, message))
            .Then(_ => ExecuteCharge(task, coalAmount, refinedCoalAmount, crystalAmount, true))
            .Done(_ => ApplyMethodCall())
            .Conflict(_ => CrystalWindowCloseOnConflict());

        return task.AddTo(context);
    }

    // 航海イベントでの燃料補給
    public Promise<Unit> ChargeFuelInVoyageEvent(TradeShipVoyageEventModel voyageEvent, int coalAmount, int refinedCoalAmount, int crystalAmount)
    {
        Deferred<Unit> task = new Deferred<Unit>();

        var time = GameTimeHelper.GetHourMiniteText(crystalAmount * Game.Mst.TradeSetting.FuelPerCrystal * GameTimeHelper.SECONDS_MINUTE, true);
        var message = Localization.Format("TradeShip.ButlerMessage.Fuel.FromCrystal", time);

        // Same confirmation order as the container flow, but the charge goes through the voyage
        // controller for this event.
        ConfirmLockedContainer(coalAmount, refinedCoalAmount)
            .Then(_ => ConfirmCrystal(crystalAmount, message))
            .Then(_ => ExecuteChargeInVoyageEvent(task, voyageEvent, coalAmount, refinedCoalAmount, crystalAmount))
            .Done(_ => ApplyMethodCall())
            .Conflict(_ => CrystalWindowCloseOnConflict());

        return task.AddTo(context);
    }

    /// <summary>
    /// Clears the callback after use so a later flow without a crystal prompt cannot invoke it
    /// again; the crystalAmount field is left as is.
    /// </summary>
    void ApplyMethodCall()
    {
        if (applyMethod != null) {
            applyMethod(crystalAmount, Vector3.zero);
        }
        applyMethod = null;
    }

    void CrystalWindowCloseOnConflict()
    {
        if (crystalWindow != null) {
            crystalWindow.Close();
        }
        crystalWindow = null;
    }

    /// <summary>
    /// With zero or fewer crystals this resolves at once and shows no window. Cancelling only
    /// clears the fields and never settles the deferred, so the chain stops and the caller's task
    /// stays pending.
    /// </summary>
    Promise<Unit> ConfirmCrystal(int crystalAmount, string message)
    {
        if (crystalAmount > 0)
        {
            Deferred<Unit> deferred = new Deferred<Unit>();

            crystalWindow = ButlerUseCrystalWindow.GenerateYesNo(crystalAmount, message);
            crystalWindow.onUseCrystal = (apply) =>
            {
                this.crystalAmount = crystalAmount;
                applyMethod = apply;
                deferred.Resolve(Unit.Default);
            };
            crystalWindow.onCancel = (window) =>
            {
                this.crystalAmount = 0;
                crystalWindow = null;
                applyMethod = null;
            };

            return deferred;
        }

        return new ResolvedPromise<Unit>(Unit.Default);
    }

    /// <summary>
    /// Counts the unlocked containers that hold each fuel item. If either count is below the
    /// requested amount, the user must confirm before continuing. Only OK is wired, so declining
    /// leaves the chain unresolved.
    /// </summary>
    Promise<Unit> ConfirmLockedContainer(int coalAmount, int refinedCoalAmount)
    {
        var coalContainerNum = user.TradeShip.ProductContainers
            .Where(p => p.IsItem)
            .Where(p => p.MstItem == mstCoalFuel)
            .Where(p => !p.Locked)
            .Count();

        var refinedCoalContainerNum = user.TradeShip.ProductContainers
            .Where(p => p.IsItem)
            .Where(p => p.MstItem == mstRefinedCoalFuel)
            .Where(p => !p.Locked)
            .Count();

        if (coalContainerNum < coalAmount || refinedCoalContainerNum < refinedCoalAmount)
        {
            Deferred<Unit> deferred = new Deferred<Unit>();

            var confirm = ConfirmWindow.GenerateYesNo(Localization.Get("TradeShip.LockProduct.Confirm"));
            confirm.onOK = _ => deferred.Resolve(Unit.Default);

            return deferred;
        }

        return new ResolvedPromise<Unit>(Unit.Default);
    }

    /// <summary>
    /// Returns the controller's promise so the caller's Done and Conflict also run. The caller's
    /// task is rejected with the server message or resolved on success.
    /// </summary>
    Promise<Unit> ExecuteCharge(Deferred<Unit> deferred, int coalAmount, int refinedCoalAmount, int crystalAmount, bool useContainer)
    {
        return TradeManager.ShipController.ChargeFuelInCity(coalAmount, refinedCoalAmount, crystalAmount, useContainer)
            .Conflict(msg =>
            {
                ConfirmWindow.GenerateOK(msg);
                deferred.Reject(new Exception(msg));
            })
            .Done(_ => deferred.Resolve(Unit.Default))
            .AddTo(context);
    }

    Promise<Unit> ExecuteChargeInVoyageEvent(Deferred<Unit> deferred, TradeShipVoyageEventModel voyageEvent, int coalAmount, int refinedCoalAmount, int crystalAmount)
    {
        // If the event has already ended, no request is sent. The message is shown, the crystal
        // window is closed, the task is rejected, and a rejected promise stops the outer Done.
        if (voyageEvent.IsEnded)
        {
            var msg = Localization.Get("TradeShip.VoyageEvent.OutOfFuel.AlreadyEnd");

            ConfirmWindow.GenerateOK(msg);
            CrystalWindowCloseOnConflict();

            var ex = new Exception(msg);
            deferred.Reject(ex);
            return new RejectedPromise<Unit>(ex);
        }

        return TradeManager.VoyageController.ChargeFuelInVoyage(
            voyageEvent.Id,
            coalAmount,
            refinedCoalAmount,
            crystalAmount
        )
        .Conflict(msg =>
        {
            ConfirmWindow.GenerateOK(msg);
            deferred.Reject(new Exception(msg));
        })
        .Done(_ => deferred.Resolve(Unit.Default))
        .AddTo(context);
    }
}
