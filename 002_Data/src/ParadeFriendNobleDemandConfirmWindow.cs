/*
 * Lets the player choose how many of their own goods to deliver toward a friend's noble demand,
 * and previews the rewards. The selection starts at 1 and steps up to the smaller of owned stock
 * and remaining demand. Delivering hands the demand and amount to onDeliver and closes the window.
 * Cancel just closes.
 */
using System;
using UnityEngine;

public class ParadeFriendNobleDemandConfirmWindow : WindowUI
{
    [SerializeField] UILabel beforeParadePointLabel;
    [SerializeField] UILabel paradePointLabel;
    [SerializeField] UILabel rankPointLabel;
    [SerializeField] UILabel expLabel;
    [SerializeField] UILabel moneyLabel;
    [SerializeField] ProductItemIcon itemIcon;
    [SerializeField] UILabel demandAmount;

    [SerializeField] UIButton amountMinusButton;
    [SerializeField] UILongPress minusLongPress;
    [SerializeField] UILabel selectingAmountLabel;
    [SerializeField] UIButton amountPlusButton;
    [SerializeField] UILongPress plusLongPress;

    [SerializeField] UILabel confirmMessageLabel;

    const int minAmount = 1;
    FriendParadeNobleDemandModel nobleDemand;
    int possessioningAmount;
    int remainRequiredAmount;
    int selectingAmount;

    public Action<FriendParadeNobleDemandModel, int> onDeliver;

    public void Initialize(FriendParadeNobleDemandModel nobleDemand, int possessioningAmount)
    {
        this.nobleDemand = nobleDemand;
        this.possessioningAmount = possessioningAmount;
        // Remaining demand, for example 10 required with 4 delivered gives 6.
        remainRequiredAmount = nobleDemand.RequiredAmount - nobleDemand.DeliveredAmount;
        // Each Initialize resets the selection to the minimum.
        selectingAmount = minAmount;
        UpdateView();
    }

    void UpdateView()
    {
        if (nobleDemand.MstItem != null)
        {
            itemIcon.Initialize(nobleDemand.MstItem);
        }
        else
        {
            itemIcon.Initialize(nobleDemand.MstCostume, nobleDemand.MstCostumeColor);
        }
        // Shows owned stock over remaining demand, for example "3/6".
        demandAmount.text = $"{possessioningAmount}/{remainRequiredAmount}";
        confirmMessageLabel.text = Localization.Format("ParadeFriendNobleDemandConfirmWindow.Message", UserDecorator.FamilyName(nobleDemand.User));
        UpdateAmount();
    }

    void UpdateAmount()
    {
        // beforePoint uses ParadePoint and feeds a separate label, while paradePointLabel shows
        // FriendParadePoint for the same amount.
        var beforePoint = nobleDemand.ParadePoint(selectingAmount);
        // The cap is the smaller of stock and remaining. Owning 3 with 6 remaining gives 3. Owning
        // 0 gives 0, so plus stays off and the selection stays at 1.
        var maxAmount = Mathf.Min(possessioningAmount, remainRequiredAmount);
        beforeParadePointLabel.text = Localization.Format("ParadeFriendNobleDemandConfirmWindow.BeforeParadePoint", beforePoint);
        paradePointLabel.text = nobleDemand.FriendParadePoint(selectingAmount).ToString();
        rankPointLabel.text = nobleDemand.RankPoint(selectingAmount).ToString();
        expLabel.text = nobleDemand.Exp(selectingAmount).ToString();
        moneyLabel.text = nobleDemand.Money(selectingAmount).ToString();
        amountMinusButton.isEnabled = selectingAmount > minAmount;
        selectingAmountLabel.text = selectingAmount.ToString();
        amountPlusButton.isEnabled = selectingAmount < maxAmount;
    }

    public void OnAmountMinusButton(float pressedTime)
    {
        // Guarded so a long press that is still running cannot go below the minimum.
        if (selectingAmount <= minAmount) return;

        selectingAmount--;
        UpdateAmount();

        if (selectingAmount <= minAmount) minusLongPress.StopPress();
    }

    public void OnAmountPlusButton(float pressedTime)
    {
        // The cap is recomputed here so the plus guard matches UpdateAmount.
        var maxAmount = Mathf.Min(possessioningAmount, remainRequiredAmount);
        if (selectingAmount >= maxAmount) return;

        selectingAmount++;
        UpdateAmount();

        // The long press stops at the cap so repeated ticks end there.
        if (selectingAmount >= maxAmount) plusLongPress.StopPress();
    }

    public void OnDeliverButtonClicked()
    {
        if (onDeliver != null)
        {
            // onDeliver is optional. The window closes whether or not it is set.
            onDeliver(nobleDemand, selectingAmount);
        }
        Close();
    }

    public void OnCancelButtonClicked()
    {
        Close();
    }
}
