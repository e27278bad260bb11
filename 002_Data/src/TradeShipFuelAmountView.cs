/*
 * Splits the space left in a fuel tank between several fuel sources, each with its own stepper.
 * Every source is a FuelSlot recording its stepper, fuel per unit, amount on hand and whether it
 * may exceed that amount. When one stepper changes, every other slot is re-ranged so its max
 * covers its current count plus what the remaining free space can still take. Then the owner's
 * callback is raised. Subclasses can register more slots before calling the base Initialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model;
using UnityEngine;

public class TradeShipFuelAmountView : MonoBehaviour
{
    [SerializeField]
    private SetAmountView coalAmountView;

    [SerializeField]
    private SetAmountView refinedCoalAmountView;

    [SerializeField]
    private SpriteIcon coalIcon;

    [SerializeField]
    private SpriteIcon refineCoalIcon;

    [SerializeField]
    private UILabel havingCoalLabel;

    [SerializeField]
    private UILabel havingRefinedCoalLabel;

    private int freeFuelAmount;

    private Action onValueChanged;

    protected class FuelSlot
    {
        public SetAmountView amountView;
        public int fuelPerSource;
        public int havingAmount;
        public bool canOver;
    }

    protected List<FuelSlot> slots = new List<FuelSlot>();

    public int ChargeCoalAmount
    {
        get { return coalAmountView.NumCount; }
    }

    public int ChargeRefineCoalAmount
    {
        get { return refinedCoalAmountView.NumCount; }
    }

    public virtual void Initialize(int havingCoalAmount, int havingRefinedCoalAmount, bool canOverCoalAndRefinedCoal, int freeFuelAmount, Action onValueChanged)
    {
        this.freeFuelAmount = freeFuelAmount;
        this.onValueChanged = onValueChanged;

        // Both steppers are zeroed first so TotalChargeFuel, which sums every slot, starts from
        // nothing when the slots are applied below.
        coalAmountView.Initialize(0, 0, 0, 0, null);
        refinedCoalAmountView.Initialize(0, 0, 0, 0, null);

        Model.MstItem coalItem = Game.Mst.TradeSetting.CoalItem;
        Model.MstItem refinedCoalItem = Game.Mst.TradeSetting.RefinedCoalItem;

        coalIcon.Load(coalItem.ImagePath);
        refineCoalIcon.Load(refinedCoalItem.ImagePath);

        havingCoalLabel.text = havingCoalAmount.ToString();
        havingRefinedCoalLabel.text = havingRefinedCoalAmount.ToString();

        var coalSlot = RegisterOrUpdateSlot(coalAmountView, Game.Mst.TradeSetting.FuelPerCoal, havingCoalAmount, canOverCoalAndRefinedCoal);

        var refinedCoalSlot = RegisterOrUpdateSlot(refinedCoalAmountView, Game.Mst.TradeSetting.FuelPerRefinedCoal, havingRefinedCoalAmount, canOverCoalAndRefinedCoal);

        ApplySlot(coalSlot);
        ApplySlot(refinedCoalSlot);
    }

    /// <summary>
    /// Slots are keyed by their stepper, so calling Initialize again updates the existing entries
    /// instead of adding duplicates.
    /// </summary>
    protected FuelSlot RegisterOrUpdateSlot(SetAmountView amountView, int fuelPerSource, int havingAmount, bool canOver)
    {
        FuelSlot slot = slots.Find(s => s.amountView == amountView);
        if (slot == null)
        {
            slot = new FuelSlot();
            slots.Add(slot);
        }

        slot.amountView = amountView;
        slot.fuelPerSource = fuelPerSource;
        slot.havingAmount = havingAmount;
        slot.canOver = canOver;

        return slot;
    }

    public int TotalChargeFuel
    {
        get
        {
            // Total fuel selected across all slots, e.g. 3 coal at 10 each plus 1 refined coal at
            // 25 gives 55.
            return slots.Select(s => s.amountView.NumCount*s.fuelPerSource).Sum();
        }
    }

    private int CurrentFree
    {
        get
        {
            // Free space after the current selection, floored at 0 because rounding up in
            // ApplySlot can overshoot the tank.
            int free = freeFuelAmount - TotalChargeFuel;
            if (free < 0)
            {
                free = 0;
            }

            return free;
        }
    }

    protected void ApplySlot(FuelSlot slot)
    {
        // Rounding up lets the last unit fill the tank even if it overshoots: 25 free at 10 per
        // unit gives 3 more units. With 2 already selected the new max is 5, capped at the amount
        // on hand unless canOver is set.
        int newAmount = (int) Mathf.Ceil((float) CurrentFree/slot.fuelPerSource);
        int current = slot.amountView.NumCount;
        int total = newAmount + current;
        if (!slot.canOver)
        {
            total = Mathf.Min(slot.havingAmount, total);
        }

        // The amount on hand doubles as the colour threshold, so choosing more than is held shows
        // red. The current count is kept, and the callback is rebound to this slot.
        slot.amountView.Initialize(0, total, slot.havingAmount, current, () => OnValueChanged(slot));
    }

    /// <summary>
    /// The changed slot keeps its range; only the other slots are recomputed from the new free
    /// space.
    /// </summary>
    private void OnValueChanged(FuelSlot changedSlot)
    {
        foreach (FuelSlot slot in slots)
        {
            if (slot == changedSlot)
            {
                continue;
            }

            ApplySlot(slot);
        }

        // Called without a null check, so Initialize must be given a callback.
        onValueChanged();
    }
}
