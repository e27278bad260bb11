/*
 * Confirmation window shown before a city product enhancement that may cost crystals. Initialize
 * stores the material, the tool selection, the friendship bonus, the amount and the crystal
 * request, then ApplyView builds the whole display once. The display has elements for the
 * material, the tool and the result, amount labels, the total success chance and a notice text.
 */
using Model;
using System;
using UniRx;
using UnityEngine;

public class CityProductEnhanceConfirmWindow : CrystalRequestConfirmWindow {
    [SerializeField]
    private UILabel totalPercentageLabel;
    [SerializeField]
    private Prefab elementPrefab;
    [SerializeField]
    private Transform materialElementPosition;
    [SerializeField]
    private Transform toolElementPosition;
    [SerializeField]
    private UILabel materialAmouantLabel;
    [SerializeField]
    private UILabel toolAmountLabel;
    [SerializeField]
    private Prefab friendShipPercentagePrefab;
    [SerializeField]
    private Transform friendshipPecentagePosition;
    [SerializeField]
    private GameObject friendshipBonusView;
    [SerializeField]
    private UILabel noticeLabel;
    [SerializeField]
    private Transform resutlPosition;
    private MstEnhanceProduct selectedMaterial;
    private CityProductEnhanceView.ToolSelection toolSelection;
    private int friendShipBonus;
    private int amount;

    public void Initialize(
        MstEnhanceProduct selectedMaterial, 
        CityProductEnhanceView.ToolSelection toolSelection, 
        int friendShipBonus,
        int amount,
        CrystalRequest crystalRequest)
    {
        this.CrystalRequest = crystalRequest;
        this.selectedMaterial = selectedMaterial;
        this.toolSelection = toolSelection;
        this.friendShipBonus = friendShipBonus;
        this.amount = amount;

        ApplyView();

        crystalRequest.OnChargeObservable
                      .Subscribe(_ => { })
                      .AddTo(this);
    }

    private void ApplyView()
    {
        // The tool's chance plus the friendship bonus is limited to 0–100; for example, 80 + 30
        // gives 110, which shows as 100%.
        var percentage = Mathf.Clamp(toolSelection.Percentage + friendShipBonus, 0, 100);
        totalPercentageLabel.text = percentage + "%";

        var materialElement = elementPrefab.InstantiateTo<CityProductEnhanceElement>(materialElementPosition);
        materialElement.Initialize(selectedMaterial.BaseMstItem, false);

        var toolElement = elementPrefab.InstantiateTo<CityProductEnhanceElement>(toolElementPosition);
        // A crystal selection shows the request's crystal count; any kind other than Crystal or
        // Tool shows an empty tool slot.
        switch (toolSelection.kind)
        {
            case CityProductEnhanceView.ToolSelectionKind.Crystal:
                toolElement.InitializeForCrystal(crystalRequest.Crystal, false);
                break;
            case CityProductEnhanceView.ToolSelectionKind.Tool:
                toolElement.Initialize(toolSelection.tool, false);
                break;
            default:
                toolElement.InitializeForToolEmpty();
                break;
        }

        var amountString = $"×{amount}";
        materialAmouantLabel.text = amountString;
        toolAmountLabel.text = amountString;

        // Both labels get the same "×amount" text, but the tool label only shows when an actual
        // tool was chosen.
        toolAmountLabel.gameObject.SetActive(toolSelection.IsTool);

        var percentageWidget = friendShipPercentagePrefab.InstantiateTo<CityProductEnhanceSuccessWidget>(friendshipPecentagePosition);
        percentageWidget.Initialize(friendShipBonus);
        var isPositive = friendShipBonus > 0;
        // The bonus widget is always created, but its surrounding view only shows for a bonus
        // above 0.
        friendshipBonusView.gameObject.SetActive(isPositive);

        var cityModel = Game.User.TradeShip.CurrentCity;
        var enhanceGroupText = TradeDecorator.EnhanceGroupToText(cityModel);
        var noticeText = Localization.Format("TradeShip.CityEnhance.Confirm", enhanceGroupText);
        // The lost-item warning is added only when the clamped chance is below 100, so 95% adds it
        // and 100% does not.
        if (percentage < 100)
        {
            noticeText += Localization.Get("TradeShip.CityEnhance.Confirm.LostItem");
        }
        noticeLabel.text = noticeText;

        var resultElement = elementPrefab.InstantiateClearTo<CityProductEnhanceElement>(resutlPosition);
        resultElement.Initialize(selectedMaterial.ResultMstItem, false);

    }
}
