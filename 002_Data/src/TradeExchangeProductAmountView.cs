/*
 * Lets the player choose how many units of a city product to take and whether to exchange it or
 * charge it as fuel. Initialize wires the callbacks, makes ShowView run when the view appears, and
 * sizes the amount picker to the ship's free container slots. SetItemElement then chooses the
 * product and resets the amount to 1. Amount changes from SetAmount and ShowView, and from the
 * picker's own callback, are reported through onUpdateProductAmount; the decide buttons only
 * forward to their callbacks.
 */
using System;
using UnityEngine;

public class TradeExchangeProductAmountView : BaseUI
{
    #region Inspecter

    [SerializeField]
    SpriteIcon tradeItemIcon;

    [SerializeField]
    UILabel exchangeSelectProductValueLabel;

    [SerializeField]
    GameObject normalProduct;
    [SerializeField]
    GameObject coalProduct;

    [SerializeField]
    SetAmountView amountView;

    #endregion

    /// <summary>
    /// Amount bounds: at least one unit, starting at one.
    /// </summary>
    const int minAmount = 1;
    const int defaultAmount = 1;

    #region Private Members

    Model.MstCityProduct cityProduct;
    int? costumeColorId;

    Action onDecideExchange;
    Action onDecideCharge;
    Action<int> onUpdateProductAmount;
    Action onBack;
    TradeShipModel tradeShip;
    #endregion

    #region Accessor

    /// <summary>
    /// Reads the live count from the picker rather than keeping a separate copy.
    /// </summary>
    int productAmount
    {
        get
        {
            return amountView.NumCount;
        }
    }

    #endregion

    /// <summary>
    /// チャージする燃料の合計
    /// </summary>
    public int TotalChargeFuel
    {
        get
        {
            // No product and non-coal products both yield 0; a coal product at 5 fuel per unit
            // with 3 units yields 15.
            if (cityProduct == null)
                return 0;
            if (!cityProduct.IsCoal)
                return 0;
            var fuelPerUnit = cityProduct.FuelPerUnit;
            return productAmount * fuelPerUnit;
        }
    }

    public void Initialize(
        Action onSuspend,
        Action onDecideExchange,
        Action onDecideCharge,
        Action<int> onUpdateProductAmount,
        Action onBack)
    {
        this.OnAppeared = ShowView;
        this.OnDisappeared = onSuspend;
        this.onDecideExchange = onDecideExchange;
        this.onDecideCharge = onDecideCharge;
        this.onUpdateProductAmount = onUpdateProductAmount;
        this.onBack = onBack;
        // The ship is read once here and reused by UpdateAmountView on later appearances.
        tradeShip = Game.User.TradeShip;
        UpdateAmountView();
    }

    public void SetItemElement(Model.MstCityProduct product, int? costumeColorId = null)
    {
        this.costumeColorId = costumeColorId;

        cityProduct = product;
        // Resetting to 1 also pushes the new amount to onUpdateProductAmount.
        SetAmount(minAmount);
    }

    #region Event Listner

    public void OnBackButton()
    {
        // The amount goes back to 1 before the view is suspended and the back callback runs.
        SetAmount(minAmount);
        Suspend(true);
        onBack();
    }

    public void OnDecideExchange()
    {
        onDecideExchange();
    }

    public void OnDecideCharge()
    {
        onDecideCharge();
    }

    #endregion

    #region Private Methods

    private void SetAmount(int amount)
    {
        amountView.SetAmount(amount);
        OnUpdateProductAmount();
    }

    private void OnUpdateProductAmount()
    {
        onUpdateProductAmount(productAmount);
    }

    void ShowView()
    {
        tradeItemIcon.Load(cityProduct.ImagePath);
        if (cityProduct.IsCostume)
        {
            // Costume products load the thumbnail for the chosen colour in place of the plain
            // image; costumeColorId must then be non-null, or reading Value throws
            // InvalidOperationException.
            var color = cityProduct.MstCostume.Colors.FindById(costumeColorId.Value);
            tradeItemIcon.Load(cityProduct.MstCostume.ThumbnailPath(color));
        }
        else {
            tradeItemIcon.Load(cityProduct.ImagePath);
        }
        SetValueLabel();
        // Resizing the picker on each appearance picks up containers gained or lost since the last
        // one, and the amount is then reported again.
        UpdateAmountView();
        OnUpdateProductAmount();

        normalProduct.SetActive(!cityProduct.IsCoal);
        coalProduct.SetActive(cityProduct.IsCoal);
    }

    void SetValueLabel()
    {
        // The price reads "?" while the product is unknown at the friendship level of the city the
        // ship is currently in.
        if (cityProduct.IsUnknown(Game.User.TradeShip.CurrentCity.FriendshipLevel))
        {
            exchangeSelectProductValueLabel.text = "?";
        }
        else
        {
            exchangeSelectProductValueLabel.text = cityProduct.LocalPrice.ToString();
        }
    }

    void UpdateAmountView()
    {
        // Free slots are capacity minus containers already held: capacity 10 with 4 held gives 6,
        // passed as the picker's upper values with 1 as minimum and default.
        var emptySize = tradeShip.ContainerCapacity - tradeShip.AvatarContainers.Count;

        amountView.Initialize(TradeExchangeProductAmountView.minAmount, emptySize, emptySize, TradeExchangeProductAmountView.defaultAmount, OnUpdateProductAmount);
    }

    #endregion
}
