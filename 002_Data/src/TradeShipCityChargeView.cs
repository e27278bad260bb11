/*
 * Sets up its fuel panel with the voyage event when there is one, or plainly otherwise, and runs
 * the panel's setup each time the view is about to appear.
 */
using UnityEngine;
using UniLinq;
using UniRx;

public class TradeShipCityChargeView : TradeShipChargeView {
    [SerializeField] TradeShipChargeFuelPanel chargeFuelPanel;

    public override void Initialize() {
        if (voyageEvent != null) {
            chargeFuelPanel.InitializeWithEvent(this, voyageEvent);
        }
        else {
            chargeFuelPanel.Initialize(this);
        }
    }

    protected override void WillAppear() {
        base.OnAppear();
        // Rerun on each appearance so the panel reflects the ship's current fuel.
        chargeFuelPanel.Setup();
    }
}
