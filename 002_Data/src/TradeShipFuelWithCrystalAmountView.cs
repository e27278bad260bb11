/*
 * Adds a crystal stepper to the fuel view. Its slot is registered before the base slots, limited
 * by the user's crystals as the colour threshold but allowed to exceed them. It is applied after
 * the base has applied coal and refined coal.
 */
using System;
using Model;
using UnityEngine;

public class TradeShipFuelWithCrystalAmountView : TradeShipFuelAmountView
{
    [SerializeField]
    private SetAmountView crystalAmountView;

    [SerializeField]
    private SpriteIcon crystalIcon;

    public int ChargeCrystalAmount
    {
        get { return crystalAmountView.NumCount; }
    }

    public override void Initialize(int havingCoalAmount, int havingRefinedCoalAmount, bool canOverCoalAndRefinedCoal, int freeFuelAmount, Action onValueChanged)
    {
        // Zeroed before its slot is registered so its count does not reduce the free space seen by
        // the base slots.
        crystalAmountView.Initialize(0,0,0,0,null);

        MstItem fuelCrystalItem = Game.Mst.Items.FetchById(10000);
        crystalIcon.Load(fuelCrystalItem.ImagePath);
        var crystalSlot = RegisterOrUpdateSlot(crystalAmountView, Game.Mst.TradeSetting.FuelPerCrystal, Game.User.Crystal, true);

        base.Initialize(havingCoalAmount, havingRefinedCoalAmount, canOverCoalAndRefinedCoal, freeFuelAmount, onValueChanged);

        ApplySlot(crystalSlot);
    }
}
