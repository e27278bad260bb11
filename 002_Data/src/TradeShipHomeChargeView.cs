/*
 * Home charge screen that initializes its fuel panel, with itself as parent, and its money panel.
 * It reruns the fuel panel's Setup each time the view is about to appear, so the amounts reflect
 * the current state.
 */
using Model;
using UnityEngine;

public class TradeShipHomeChargeView : TradeShipChargeView
{
    [SerializeField]
    private TradeShipChargeFuelPanel chargeFuelPanel;

    [SerializeField]
    private TradeShipEditMoneyPanel editMoneyPanel;

    public TradeShipChargeFuelPanel TradeShipChargeFuelPanel
    {
        get { return chargeFuelPanel; }
    }

    public override void Initialize()
    {
        chargeFuelPanel.Initialize(this);
        editMoneyPanel.Initialize();
    }

    protected override void WillAppear()
    {
        base.WillAppear();
        chargeFuelPanel.Setup();
    }
}
