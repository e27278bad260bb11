/*
 * Fuel panel used in a city. It counts coal and refined coal item containers among the ship's
 * product containers and caps the charge at the ship's remaining fuel capacity. It charges through
 * a presenter: during an out-of-fuel voyage event it charges for that event and then navigates
 * back; otherwise it charges from the containers.
 */
using UnityEngine;
using UniLinq;
using System;
using UniRx;

public class TradeShipCityChargeFuelPanel : TradeShipChargeFuelPanel {
    #region implements TradeShipChargeFuelPanel
    protected override void InitializeFuelView() {
        var mstCoalFuel = Game.Mst.TradeSetting.CoalItem;
        var mstRefinedCoalFuel = Game.Mst.TradeSetting.RefinedCoalItem;

        var currentCoalFuel = 0;
        var currentRefinedCoalFuel = 0;

        // Counts containers, not quantities: three coal containers give 3.
        currentCoalFuel = user.TradeShip.ProductContainers.Where(p => p.IsItem).Where(p => p.MstItem == mstCoalFuel).Count();
        currentRefinedCoalFuel = user.TradeShip.ProductContainers.Where(p => p.IsItem).Where(p => p.MstItem == mstRefinedCoalFuel).Count();

        var tradeShip = user.TradeShip;
        // E.g. MaxFuel 100 and CurrentFuel 70 allow at most 30.
        var maxChargeAmount = tradeShip.MaxFuel - tradeShip.CurrentFuel;

        fuelAmountView.Initialize(currentCoalFuel, currentRefinedCoalFuel, false, maxChargeAmount, ApplyChargeView);
    }

    protected override void ChargeFuel() {
        var presenter = new TradeShipFuelPresenter(user, this);
        // The charge amounts for coal, refined coal and crystal are read from the crystal-capable
        // amount view.
        var withCrystalAmountView = fuelAmountView as TradeShipFuelWithCrystalAmountView;
        // Only an event that is out of fuel uses the event charge; any other event, or no event,
        // charges from the containers.
        if (voyageEvent != null && voyageEvent.IsOutOfFuel) {
            presenter.ChargeFuelInVoyageEvent(voyageEvent, withCrystalAmountView.ChargeCoalAmount, withCrystalAmountView.ChargeRefineCoalAmount, withCrystalAmountView.ChargeCrystalAmount)
                .Done(_ => { ShowChargeEffect(); })
                .Done(_ => { Setup(); })
                .Done(_ => { parentView.navigation.Back (true); });
        }
        else {
            // The container charge refreshes the panel but stays on this view.
            presenter.ChargeFuelFromContainer(withCrystalAmountView.ChargeCoalAmount, withCrystalAmountView.ChargeRefineCoalAmount, withCrystalAmountView.ChargeCrystalAmount)
                .Done(_ => { ShowChargeEffect(); })
                .Done(_ => { Setup(); });
        }
    }
    #endregion
}
