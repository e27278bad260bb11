/*
 * Wraps each trade ship server call so that, once the request succeeds, the local user model
 * matches the response. Each public method calls one TradeShipApi endpoint and chains Done
 * callbacks that run in order. It then converts the result to a Unit promise. Most callbacks
 * replace the shared TradeShipModel with the returned data, and some then also adjust the user's
 * items or money locally. The ship reference is taken once in the constructor, so every callback
 * updates that same model instance.
 */
using System;
using Api;
using Data;
using Model;
using UniRx;
using UniPromise;

public class TradeShipAction
{
    private UserModel user;
    /// <summary>
    /// Read from user.TradeShip once in the constructor and kept, so every later update goes to
    /// this instance.
    /// </summary>
    private TradeShipModel tradeShip;

    public TradeShipAction(UserModel user)
    {
        this.user = user;
        this.tradeShip = user.TradeShip;
    }

    public Promise<Unit> ChangeName(string name)
    {
        return TradeShipApi.ChangeName(name).Done(d => tradeShip.UpdateTradeShip(d)).AsUnit();
    }

    public Promise<Unit> SelectDestination(Model.MstCity mstCity)
    {
        return TradeShipApi.SelectDestination(mstCity).Done(d => tradeShip.UpdateTradeShip(d)).AsUnit();
    }

    public Promise<Unit> VoyageComplete()
    {
        return TradeShipApi.VoyageComplete().Done(d => tradeShip.UpdateTradeShip(d)).AsUnit();
    }

    public Promise<Unit> ChargeFuel(int coalAmount, int refinedCoalAmount, int crystalAmount, bool useContainer)
    {
        // The ship is refreshed first. Coal and refined coal are then deducted from held items
        // only when useContainer is false. The crystal amount is never deducted locally here.
        return TradeShipApi.ChargeFuel(coalAmount, refinedCoalAmount, crystalAmount, useContainer)
           .Done(d => tradeShip.UpdateTradeShip(d))
           .Done(d =>
            {
                if (!useContainer)
                {
                    ConsumeFuelFromBarn(coalAmount, refinedCoalAmount);
                }
            }
        )
           .AsUnit();
    }

    public Promise<Unit> EditMoney(int money)
    {
        // After the ship update, the same amount is subtracted from user.Money. For example, 500
        // with 2000 held leaves 1500.
        return TradeShipApi.EditMoney(money)
           .Done(d => tradeShip.UpdateTradeShip(d))
           .Done(_ => user.Money -= money)
           .AsUnit();
    }

    public Promise<Unit> RepairComplete()
    {
        return TradeShipApi.RepairComplete().Done(d => tradeShip.UpdateTradeShip(d)).AsUnit();
    }
    
    public Promise<Unit> RepairCompleteWithCrystal()
    {
        return TradeShipApi.RepairCompleteWithCrystal().Done(d => tradeShip.UpdateTradeShip(d)).AsUnit();
    }

    public Promise<Unit> Upgrade(UpgradeCategory category)
    {
        // Captured before the request and the ship update, so the materials deducted afterwards
        // are those of the upgrade being requested.
        var nextUpgrade = tradeShip.NextMstTradeShipUpgrade(category);
        return TradeShipApi.Upgrade(category)
           .Done(d => tradeShip.UpdateTradeShip(d))
           .Done(_ => ConsumeUpgradeItem(nextUpgrade))
           .AsUnit();
    }

    public Promise<Unit> UpgradeWithCrystal(UpgradeCategory category)
    {
        // The crystal path still deducts the upgrade's material items, exactly as Upgrade does.
        var nextUpgrade = tradeShip.NextMstTradeShipUpgrade(category);
        return TradeShipApi.UpgradeWithCrystal(category)
           .Done(d => tradeShip.UpdateTradeShip(d))
           .Done(_ => ConsumeUpgradeItem(nextUpgrade))
           .AsUnit();
    }

    public Promise<Unit> UpgradeItemVend(Model.MstItem mstItem, int requireAmount)
    {
        // The vended amount is added to the user's matching item. The API promise is returned as
        // is, without AsUnit.
        return TradeShipApi.UpgradeItemVend(mstItem.Id, requireAmount)
           .Done(_ => user.Items.FindByMstID(mstItem.Id).IncreaseAmount(requireAmount));
    }


    public Promise<Unit> Retire()
    {
        return TradeShipApi.Retire()
           .Done(data => tradeShip.UpdateTradeShip(data))
           .AsUnit();
    }

    public Promise<Unit> RetireCompleteWithCrystal()
    {
        return TradeShipApi.RetireCompleteWithCrystal()
           .Done(data =>
            {
                tradeShip.UpdateTradeShip(data);
            })
           .AsUnit();
    }

    public Promise<Unit> CityRepair(bool withCrystal)
    {
        // Only the ship status is refreshed from this response, not the whole ship.
        return TradeShipApi.CityRepair(withCrystal).Done(data => tradeShip.UpdateStatus(data)).AsUnit();
    }

    public Promise<Unit> TutorialDone()
    {
        // Marks the tutorial done on the local model once the server accepts it.
        return TradeShipApi.TutorialDone().Done(_ => { tradeShip.Tutorial.Done(); });
    }

    private void ConsumeFuelFromBarn(int coalAmount, int refinedCoalAmount)
    {
        // Item ids come from the master trade settings. Either amount may be zero.
        user.Items.UseItem(Game.Mst.TradeSetting.CoalItem.Id, coalAmount);
        user.Items.UseItem(Game.Mst.TradeSetting.RefinedCoalItem.Id, refinedCoalAmount);
    }

    private void ConsumeUpgradeItem(Model.MstTradeShipUpgrade nextUpgrade)
    {
        // Each material's deduction is capped at what the user holds. For example, if 10 are
        // needed and 6 are held, 6 are used and 0 remain.
        foreach (var itemToAmount in nextUpgrade.GenerateMaterialItems())
        {
            var userAmount = user.Items.AmountOfItem(itemToAmount.Key.Id);
            user.Items.UseItem(itemToAmount.Key.Id, Math.Min(itemToAmount.Value, userAmount));
        }
    }
}
