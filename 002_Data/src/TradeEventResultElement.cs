/*
 * Fills one row of a voyage event result list. Initialize stores the user's trade ship and the
 * given event, lets the base class show the matching sub-panels, then runs one filler for the row
 * type. Numeric rows show the ship's value at that event in diffLabel, and that value minus the
 * event's diff in currentLabel, both floored at zero. For a group event whose positive choice was
 * not selected, the subtraction uses the summed diffs of every non-positive event in the group.
 * InitializeForAvatarAbilityUp reuses the text layout for an ability message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TradeEventResultElement : TradeEventResultElementBase
{
    private TradeShipModel tradeShip;
    private TradeShipVoyageEventModel voyageEvent;

    public void Initialize(ResultType type, TradeShipVoyageEventModel voyageEvent)
    {
        this.tradeShip = Game.User.TradeShip;
        this.voyageEvent = voyageEvent;

        // Panel visibility is set before the filler writes labels, so the filler only has to fill
        // text.
        CommonInitialize(type);

        switch (type) {
            case ResultType.Money:
                this.SetMoneyElement();
                break;
            case ResultType.Durability:
                this.SetDurabilityElement();
                break;
            case ResultType.EventText:
                this.SetTextElement();
                break;
            case ResultType.ContainerText:
                this.SetContainerTextElement();
                break;
            case ResultType.Fuel:
                this.SetFuelElement();
                break;
            default:
                // Only a value cast outside the five defined ResultType members reaches here.
                throw new ArgumentOutOfRangeException();
        }
    }

    private void SetMoneyElement()
    {
        // 開始時の所持金
        var money = this.tradeShip.MoneyAtEvent(this.voyageEvent.Id);
        this.diffLabel.text = Mathf.Max(0, money).ToString();

        var currentMoney = 0;
        // Example: money 500, and the group's unselected-positive events carry Money diffs 100 and
        // 50, so current is 500 − 150 = 350; with money 30 and one diff of 100 the result is −70,
        // shown as 0.
        if (this.voyageEvent.IsGroupEvent && !this.voyageEvent.IsPositiveSelected) {
            currentMoney = money - this.GetNegativeSelectedList().Sum(e => e.Diff.Money);
        } else {
            currentMoney = money - this.voyageEvent.Diff.Money;
        }
        this.currentLabel.text = Mathf.Max(0, currentMoney).ToString();
    }

    private void SetDurabilityElement()
    {
        // 開始時の耐久値
        var durability = this.tradeShip.DurabilityAtEvent(this.voyageEvent.Id);
        this.diffLabel.text = Mathf.Max(0, durability).ToString();

        var currentDurability = 0;
        if (this.voyageEvent.IsGroupEvent && !this.voyageEvent.IsPositiveSelected) {
            currentDurability = durability - this.GetNegativeSelectedList().Sum(e => e.Diff.Durability);
        } else {
            currentDurability = durability - this.voyageEvent.Diff.Durability;
        }
        this.currentLabel.text = Mathf.Max(0, currentDurability).ToString();
    }

    private void SetFuelElement()
    {
        // 開始時の燃料値
        var fuel = this.tradeShip.FuelAtEvent(this.voyageEvent.Id);
        // Fuel goes through TradeDecorator for display, unlike the plain integer text of money and
        // durability.
        this.diffLabel.text = TradeDecorator.StatusFuel(Mathf.Max(0, fuel));

        var currentFuel = 0;
        if (this.voyageEvent.IsGroupEvent && !this.voyageEvent.IsPositiveSelected) {
            currentFuel = fuel - this.GetNegativeSelectedList().Sum(e => e.Diff.Fuel);
        } else {
            currentFuel = fuel - this.voyageEvent.Diff.Fuel;
        }
        this.currentLabel.text = TradeDecorator.StatusFuel(Mathf.Max(0, currentFuel));
    }

    private void SetTextElement()
    {
        this.textLabel.text = TradeDecorator.GetResultTextForEvent(this.voyageEvent);
    }

    private void SetContainerTextElement()
    {
        this.textLabel.text = Localization.Get("TradeShip.VoyageEvent.Result.LostContainer");
    }

    private List<TradeShipVoyageEventModel> GetNegativeSelectedList()
    {
        // Only reached from the group-event branches, where a group id is expected to be present.
        return this.tradeShip.Voyage.SearchGroupEvent(this.voyageEvent.EventGroupId.Value)
            .Where(e => !e.IsPositiveSelected)
            .ToList();
    }

    public void InitializeForAvatarAbilityUp(string avatarName, TradeShipVoyageEventModel voyageEvent)
    {
        this.tradeShip = Game.User.TradeShip;
        this.voyageEvent = voyageEvent;

        // ContainerText is passed only to get the text layout with no numeric tag; the label is
        // overwritten just below.
        CommonInitialize(ResultType.ContainerText);

        this.textLabel.text = Localization.Format("TradeShip.VoyageEvent.Result.Avatar.Ability", avatarName);
    }
}
