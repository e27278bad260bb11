/*
 * A crystal-request confirmation window for a trade, in either exchange or fuel-charge form.
 * Generate builds it with localized message and button texts. InitializeExchange or
 * InitializeCharge then picks which of three panels to show, and both end in the shared
 * Initialize. That method stores the city, containers and extra money, fills the value detail
 * view, lists the target product and each container, and asks for reconfirmation when a container
 * is locked. The CrystalRequest override and the charge subscription keep the detail view in step
 * with the crystal request afterwards.
 */
using UniRx;
using UnityEngine;

public class TradeExchangeConfirmWindow : CrystalRequestConfirmWindow
{
    [SerializeField]
    TradeCityIcon cityIcon;

    [SerializeField]
    UILabel cityNameLabel;

    [SerializeField]
    Prefab productPrefab;
    [SerializeField]
    Transform productRoot;

    [SerializeField]
    Prefab containerPrefab;
    [SerializeField]
    Transform containerRoot;

    [SerializeField]
    UILabel productAmountLabel;
    [SerializeField]
    UILabel productValueLabel;

    [SerializeField]
    TradeValueDetailView tradeValueDetailView;

    [SerializeField]
    GameObject exchangeProduct;
    [SerializeField]
    GameObject exchangeCoal;
    [SerializeField]
    GameObject chargeCoal;
    [SerializeField]
    UILabel currentFuelLabel;
    [SerializeField]
    UILabel chargeFuelLabel;

    /// <summary>
    /// These three fields are kept so ApplyValueDetail can rebuild the detail view whenever the
    /// crystal request changes.
    /// </summary>
    TradeShipCityModel city;
    System.Collections.Generic.List<TradeShipProductContainerModel> containers;
    int additionalMoney;

    public static TradeExchangeConfirmWindow Generate()
    {
        var message = Localization.Get("TradeExchangeConfirmWindow.Line.Message");
        var okText = Localization.Get("Common.ConfirmWindow.Default.Yes");
        var cancelText = Localization.Get("Common.ConfirmWindow.Default.Cancel");

        return ConfirmWindow.Generate<TradeExchangeConfirmWindow>(message, okText, cancelText);
    }

    public void InitializeExchange(
        TradeShipCityModel city,
        Model.MstCityProduct targetProduct,
        int targetProductAmount,
        int? cityCostumeColorId,
        System.Collections.Generic.List<TradeShipProductContainerModel> containers,
        int additionalMoney,
        CrystalRequest crystalRequest)
    {
        // Coal targets show the coal-exchange panel and all others the product panel; the charge
        // panel is hidden here.
        var IsCoal = targetProduct.IsCoal;
        exchangeProduct.SetActive(!IsCoal);
        exchangeCoal.SetActive(IsCoal);
        chargeCoal.SetActive(false);
        Initialize(city, targetProduct, targetProductAmount, cityCostumeColorId, containers, additionalMoney, crystalRequest);
    }

    public void InitializeCharge(
        TradeShipModel tradeShip,
        TradeShipCityModel city,
        Model.MstCityProduct targetProduct,
        int targetProductAmount,
        int? cityCostumeColorId,
        System.Collections.Generic.List<TradeShipProductContainerModel> containers,
        int additionalMoney,
        CrystalRequest crystalRequest)
    {
        exchangeProduct.SetActive(false);
        exchangeCoal.SetActive(false);
        chargeCoal.SetActive(true);
        var chargeFuel = TotalChargeFuel(targetProduct, targetProductAmount);
        // The fuel after charging is capped to the tank: current 30, max 100 and 10 units at 8
        // fuel each give 110, which is shown as 100.
        var chargedFuel = Mathf.Clamp(chargeFuel+tradeShip.CurrentFuel, 0, tradeShip.MaxFuel);
        // The current fuel is formatted without colour tags, and the charged value by the overload
        // that takes a number.
        currentFuelLabel.text = TradeDecorator.StatusFuel(tradeShip, colorTag:false);
        chargeFuelLabel.text = TradeDecorator.StatusFuel(chargedFuel);
        Initialize(city, targetProduct, targetProductAmount, cityCostumeColorId, containers, additionalMoney, crystalRequest);
    }

    void Initialize(
        TradeShipCityModel city,
        Model.MstCityProduct targetProduct,
        int targetProductAmount,
        int? cityCostumeColorId,
        System.Collections.Generic.List<TradeShipProductContainerModel> containers,
        int additionalMoney,
        CrystalRequest crystalRequest)
    {
        this.city = city;
        // These must be stored before ApplyValueDetail, which reads them.
        this.containers = containers;
        this.additionalMoney = additionalMoney;
        // Assigning through base skips the override's own refresh; ApplyValueDetail is called
        // explicitly on the next line instead.
        base.CrystalRequest = crystalRequest;
        ApplyValueDetail();

        cityIcon.MstCity = city.MstCity;
        cityNameLabel.text = city.MstCity.Name;

        productAmountLabel.text = targetProductAmount.ToString();
        productValueLabel.text = TradeDecorator.LocalPrices(targetProduct, city, targetProductAmount);

        var productElement = productPrefab.InstantiateTo<TradeCityProductElement>(productRoot);
        productElement.Initialize(city, targetProduct, false, null);

        // Each container gets an element built with the same false flag and null callback as the
        // product element.
        foreach (var c in containers)
        {
            var containerElement = containerPrefab.InstantiateTo<TradeExhangeContainerElement>(containerRoot);
            containerElement.Initialize(c, city, false, null);
        }

        // Any locked container sets ReConfirmMessage to a localized warning about locked products.
        if (containers.Exists(c => c.Locked))
        {
            ReConfirmMessage = Localization.Get("TradeShip.LockProduct.Confirm");
        }

        // Each charge on the request recolours the crystal label in the detail view. AddTo ties
        // the subscription to this component, so it is disposed when its GameObject is destroyed.
        crystalRequest.OnChargeObservable.Subscribe(_ => tradeValueDetailView.UpdateCrystalLabelColor()).AddTo(this);
    }

    int TotalChargeFuel(
        Model.MstCityProduct cityProduct,
        int amount)
    {
        // Only coal carries fuel, so 10 units at 8 fuel per unit give 80.
        if (!cityProduct.IsCoal)
            return 0;

        var fuelPerUnit = cityProduct.FuelPerUnit;
        return amount * fuelPerUnit;
    }

    private void ApplyValueDetail()
    {
        // A missing request is treated as zero crystals.
        var crystal = crystalRequest == null ? 0 : crystalRequest.Crystal;
        tradeValueDetailView.Initialize(
            city,
            containers,
            additionalMoney,
            crystal);
    }

    /// <summary>
    /// Replacing the request after Initialize also rebuilds the detail view with the stored city,
    /// containers and money.
    /// </summary>
    public override CrystalRequest CrystalRequest
    {
        set
        {
            base.CrystalRequest = value;
            ApplyValueDetail();
        }
    }
}
