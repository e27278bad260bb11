/*
 * Home-port fuel panel that charges either from the item inventory or from the ship's product
 * containers, each with its own amount view. fuelAmountView points at whichever one is active.
 * ChangeSupplierButton swaps it, toggles the two objects and reruns Setup so the view is refilled
 * from the new source. After a successful charge the effect plays and Setup runs again to refresh
 * the counts.
 */
using System;
using System.Linq;
using Model;
using UniRx;
using UnityEngine;

public class TradeShipHomeChargeFuelPanel : TradeShipChargeFuelPanel
{
    [SerializeField]
    private UILabel changeSupplierButtonLabel;

    [SerializeField]
    private TradeShipFuelAmountView inventoryFuelView;

    [SerializeField]
    private TradeShipFuelAmountView containerFuelView;

    protected override void InitializeFuelView()
    {
        MstItem coal = Game.Mst.TradeSetting.CoalItem;
        MstItem refinedCoal = Game.Mst.TradeSetting.RefinedCoalItem;

        int coalNum = 0;
        int refinedCoalNum = 0;
        bool isOverRatio;
        if (fuelAmountView == inventoryFuelView)
        {
            coalNum = user.Items.FindByMstID(coal.Id).amount;
            refinedCoalNum = user.Items.FindByMstID(refinedCoal.Id).amount;
            isOverRatio = true;
            changeSupplierButtonLabel.text = Localization.Get("TradeShip.ChargeFuel.Supplier.Inventory");
        }
        else
        {
            // Container amounts are the number of containers flagged as coal or refined coal.
            // These are capped at what is held, unlike the inventory amounts, which may be
            // exceeded.
            coalNum = user.TradeShip.ProductContainers.Where(p => p.IsCoal).Count();
            refinedCoalNum = user.TradeShip.ProductContainers.Where(p => p.IsRefinedCoal).Count();
            isOverRatio = false;
            changeSupplierButtonLabel.text = Localization.Get("TradeShip.ChargeFuel.Supplier.Container");
        }

        TradeShipModel tradeShip = user.TradeShip;
        // Free tank space, e.g. max 100 and current 70 gives 30. ApplyChargeView is the change
        // callback, so the labels and button follow every step.
        int freeFuelAmount = tradeShip.MaxFuel - tradeShip.CurrentFuel;
        fuelAmountView.Initialize(coalNum, refinedCoalNum, isOverRatio, freeFuelAmount, ApplyChargeView);
    }

    protected override void ChargeFuel()
    {
        var tradeShip = new TradeShipFuelPresenter(user, this);
        if (fuelAmountView == inventoryFuelView)
        {
            tradeShip.ChargeFuelFromBarn(fuelAmountView.ChargeCoalAmount, fuelAmountView.ChargeRefineCoalAmount)
                .Done(_ => ShowChargeEffect())
                .Done(_ => Setup());
        }
        else
        {
            tradeShip.ChargeFuelFromContainer(fuelAmountView.ChargeCoalAmount,
                    fuelAmountView.ChargeRefineCoalAmount, 0)
                .Done(_ => ShowChargeEffect())
                .Done(_ => Setup());
        }
    }

    public void ChangeSupplierButton()
    {
        if (fuelAmountView == inventoryFuelView)
        {
            fuelAmountView = containerFuelView;
            inventoryFuelView.gameObject.SetActive(false);
            containerFuelView.gameObject.SetActive(true);
            changeSupplierButtonLabel.text = Localization.Get("TradeShip.ChargeFuel.Supplier.Container");
        }
        else
        {
            fuelAmountView = inventoryFuelView;
            inventoryFuelView.gameObject.SetActive(true);
            containerFuelView.gameObject.SetActive(false);
            changeSupplierButtonLabel.text = Localization.Get("TradeShip.ChargeFuel.Supplier.Inventory");
        }
        Setup();
    }
}
