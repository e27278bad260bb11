/*
 * Lets the player trade containers carried on the trade ship for a product offered by a city, or
 * for fuel when the product is coal. Initialize must run first: it creates the selectors and child
 * views that every other method reads. The player picks one city product, then an amount, and
 * picks any number of containers. Money and crystal added through the value-raise window raise the
 * offered value. Every change is pushed to the balance view and the container and fuel labels. A
 * decision is checked, confirmed in a window and sent; after success a cut-in plays, and closing
 * it resets money, crystal and all selections and rebuilds both lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;
using UniRx;
using UniPromise;
using Model;

public class TradeExchangeView : NavigationUI
{
    /// <summary>
    /// Display count passed to both the product and the container scroll views.
    /// </summary>
    const int scrollViewDispCount = 12;

    [SerializeField] UITabBar tabBar;
    [SerializeField] UILabel currentFriendShipLabel;

    [SerializeField] UILabel currentTalkingSkillLabel;

    [SerializeField] Prefab containerElementPrefab;
    [SerializeField] UIMultiColumnRollScrollView containerScrollView;

    [SerializeField] UILabel freeContainersValueLabel;
    [SerializeField] UILabel currentProductContainersValueLabel;

    [SerializeField] UILabel noticeLabel;

    [SerializeField] Prefab balanceViewPrefab;
    [SerializeField] Transform balanceViewPosition;

    [SerializeField] Prefab itemPrefab;
    [SerializeField] UIMultiColumnRollScrollView productScrollView;
    [SerializeField] UILabel emptyProductsLabel;
    [SerializeField] GameObject productSelectViews;

    [SerializeField] TradeCityIcon cityFlagIcon;

    [SerializeField] Prefab productAmountViewPrefab;
    [SerializeField] Transform productAmountViewPosition;

    [SerializeField] GameObject fuelChargePanel;
    [SerializeField] UILabel currentFuelLabel;
    [SerializeField] UILabel chargeFuelLabel;
    [SerializeField] UILabel fuelLimitLabel;

    [SerializeField] Animator inventryTextAnimator;
    [SerializeField] Effect effect;

    TradeExchangeProductAmountView productAmountView;
    List<MstCityProduct> currentProducts;

    /// <summary>
    /// Amount reported by the amount view through OnUpdateProductAmount; reset to 0 on back and
    /// after a completed trade.
    /// </summary>
    int selectedProductAmount;

    /// <summary>
    /// Raw amounts added to raise the offer, set only by the value-raise window callback and zeroed
    /// after a trade; they are turned into value with GetMoneyRaisingValue and
    /// CalcRaisingValueByCrysral whenever needed.
    /// </summary>
    int money;
    int crystal;

    /// <summary>
    /// Null unless a costume color was picked; cleared on every product selection so a later
    /// product never carries an earlier color.
    /// </summary>
    int? costumeColorId;

    TradeShipModel tradeShip;
    TradeShipCityModel currentCity;

    SingleSelector<MstCityProduct> cityProductSelector;
    MultiSelector<TradeShipProductContainerModel> productContainerSelector;

    /// <summary>
    /// Kept so an already open picker can be closed before a new one is generated.
    /// </summary>
    CostumeColorPicker costumeColorPicker;

    /// <summary>
    /// True when the product price times the amount is at most the selected containers' value plus
    /// the money and crystal raising values; e.g. price 50 × 3 = 150 against containers 100 + money
    /// 30 + crystal 20 = 150 passes.
    /// </summary>
    public bool CanExchange {
        get {
            int raisingMoneyValue = currentCity.GetMoneyRaisingValue(money);
            int raisingCrystalValue = CalcRaisingValueByCrysral(crystal);
            return IsExchangeable(currentCity, selectedCityProduct, selectedProductAmount, selectedContainers, raisingMoneyValue, raisingCrystalValue);
        }
    }

    bool IsAddedMoney { get { return money > 0; } }

    /// <summary>
    /// True if any selected container has an unknown price in the city passed to Initialize.
    /// </summary>
    bool IsContainerUnknown {
        get {
            return productContainerSelector.Selecteds.Any(c => c.IsUnknownPrice(currentCity));
        }
    }

    MstCityProduct selectedCityProduct {
        get { return cityProductSelector.Selected; }
    }

    List<TradeShipProductContainerModel> selectedContainers {
        get { return productContainerSelector.Selecteds; }
    }

    TradeBalanceView balanceView;


    public enum ProductCategory
    {
        InBarn,
        Silo,
        Costume,
        DecorationFacility,
    }
    /// <summary>
    /// Starts as InBarn; ChangeCategoryTab and ChangeCategory compare against it to skip rebuilding
    /// on a repeated tab.
    /// </summary>
    ProductCategory currentProductCategory;

    /// <summary>
    /// Order matters: selectors exist before anything refreshes, and the amount and balance views
    /// must exist before UpdateView, which reads productAmountView and calls balanceView.SetValues.
    /// </summary>
    public void Initialize(TradeShipCityModel city)
    {
        tradeShip = Game.User.TradeShip;
        currentCity = city;

        cityProductSelector = new SingleSelector<MstCityProduct>();
        productContainerSelector = new MultiSelector<TradeShipProductContainerModel>();

        // Set before SelectTab, so if the tab bar reports the same index back, ChangeCategoryTab
        // finds no change and rebuilds nothing.
        currentProductCategory = ProductCategory.InBarn;
        tabBar.Initialize(ChangeCategoryTab);
        tabBar.SelectTab((int)currentProductCategory);

        currentFriendShipLabel.text = city.FriendshipLevel.ToString();

        currentTalkingSkillLabel.text = tradeShip.TotalTalkingSkill.ToString();

        productAmountView = productAmountViewPrefab.InstantiateTo<TradeExchangeProductAmountView>(productAmountViewPosition);
        productAmountView.Initialize(UnselectCityProduct, OnDecideExchange, OnDecideCharge, OnUpdateProductAmount, OnBackFromAmount);

        // Clearing the slot first keeps a repeated Initialize from leaving an older balance view
        // beside the new one.
        balanceViewPosition.DeleteAllChildren();
        balanceView = balanceViewPosition.gameObject.InstantiateTo<TradeBalanceView>(balanceViewPrefab);
        // The detail window reads selectedContainers, money and crystal when the button is
        // clicked, so it shows the values current at that moment.
        balanceView.Initialize(currentCity, () => {
            var window = SingletonBehaviour<UIManager>.Instance.PresentUI<TradeValueDetailWindow>();
            window.Initialize(currentCity, selectedContainers, money, crystal);
        });
        balanceView.ResetValues();

        cityFlagIcon.MstCity = currentCity.MstCity;

        // Notice appears only when the ship carries no containers.
        noticeLabel.gameObject.SetActive(tradeShip.ProductContainers.IsEmpty());

        UpdateView();

        var titileNavigationBar = base.NavigationBar as UITitleNavigationBar;
        titileNavigationBar.SetTitle(Localization.Get("TradeExchangeView.Title"));
    }

    /// <summary>
    /// Returns to the product list and rebuilds the container list; rebuilding also refreshes the
    /// balance and labels.
    /// </summary>
    void UpdateView()
    {
        OpenProductListView();
        UpdateContainerElements();
    }

    void OpenProductListView()
    {
        // The amount view is suspended only if it is showing.
        if (productAmountView.gameObject.activeSelf)
        {
            productAmountView.Suspend(true);
        }
        productSelectViews.SetActive(true);
        CreateCurrentCityProductElements();
    }

    /// <summary>
    /// costumeColorId is passed along so a costume is shown in the color just picked; it is null
    /// for other products.
    /// </summary>
    void OpenProductAmountView()
    {
        productSelectViews.SetActive(false);
        productAmountView.SetItemElement(selectedCityProduct, costumeColorId);
        productAmountView.Open(true);
    }

    /// <summary>
    /// The halftone is parented to the picker, one depth and render queue below its top, so it
    /// closes with it. Clicking it cancels: the product and amount are cleared and the list
    /// rebuilt. Picking a color stores its id and moves on to the amount view.
    /// </summary>
    void OpenCostumeColorPicker(MstCityProduct cityProduct)
    {
        var costumeItemModel = new CostumeItemModel(cityProduct.MstCostume);

        if ((costumeColorPicker != null))
        {
            costumeColorPicker.Close();
        }

        costumeColorPicker = SingletonBehaviour<UIManager>.Instance.GenerateUI<CostumeColorPicker>();
        var halftone = SingletonBehaviour<UIManager>.Instance.GenerateUI<Halftone>("Halftone");

        halftone.transform.parent = costumeColorPicker.transform;
        Util.Normalize(halftone.transform);
        halftone.BaseDepth = costumeColorPicker.MaxDepth - 1;
        halftone.BaseRenderQueue = costumeColorPicker.MaxDepth - 1;
        halftone.OnClicked = () => {
            costumeColorPicker.Close();
            OnBackFromAmount();
            CreateCurrentCityProductElements();
        };
        halftone.buttonSe.enabled = false;

        costumeColorPicker.Initialize(costumeItemModel, productScrollView.panel, this);
        costumeColorPicker.OnColorSelected = (costume, color) =>
        {
            costumeColorId = color.Id;
            costumeColorPicker.Close();
            OpenProductAmountView();
        };
        costumeColorPicker.ResetSelectColor();
        costumeColorPicker.Open();
    }

    /// <summary>
    /// currentProducts must be assigned before the scroll view is initialized, because cells are
    /// filled by index into it through InitCityProductElementAtIndex.
    /// </summary>
    void CreateCurrentCityProductElements()
    {
        currentProducts = CurrentCategoryProductList();
        emptyProductsLabel.gameObject.SetActive(false);
        if (currentProducts.IsEmpty())
        {
            emptyProductsLabel.gameObject.SetActive(true);
        }

        productScrollView.Initialize<TradeCityProductElement>(currentProducts.Count, itemPrefab.gameObject, scrollViewDispCount, InitCityProductElementAtIndex);
    }

    void InitCityProductElementAtIndex(int index, TradeCityProductElement element)
    {
        element.Initialize(currentCity, currentProducts[index], false, OnSelectProduct);
        element.transform.localScale = new Vector2(0.8f, 0.8f);
    }

    /// <summary>
    /// Containers given away free space and the amount received uses it. E.g. ship holds 5 with 3
    /// empty, 2 selected, amount 4: relative 2, shown 7 carried and 1 free; amount 6 gives -1,
    /// shown with the warning tag.
    /// </summary>
    void UpdateContainerAmountLabels()
    {
        int relativeProductAmount = selectedProductAmount - selectedContainers.Count;
        int selectedAmount = tradeShip.ProductContainers.Count + relativeProductAmount;
        int freeAmount = tradeShip.EmptyContainerCount - relativeProductAmount;

        currentProductContainersValueLabel.text = selectedAmount.ToString();
        if (freeAmount < 0)
        {
            freeContainersValueLabel.text = TradeDecorator.WarningTag(freeAmount.ToString());
        }
        else
        {
            freeContainersValueLabel.text = freeAmount.ToString();
        }
    }

    /// <summary>
    /// The charge panel is shown only for coal. The after-charge value is clamped to 0..MaxFuel,
    /// e.g. current 70 + charge 50 with max 100 shows 100 in the after-charge format. Current fuel
    /// and limit are always refreshed.
    /// </summary>
    void UpdateFuelLabels()
    {
        if (selectedCityProduct != null && selectedCityProduct.IsCoal)
        {
            int maxFuel = tradeShip.MaxFuel;
            int chargeFuel = productAmountView.TotalChargeFuel;
            int afterCharge = Mathf.Clamp(chargeFuel + tradeShip.CurrentFuel, 0, maxFuel);
            string chargeFuelString = TradeDecorator.StatusFuel(afterCharge);
            if (afterCharge >= maxFuel)
            {
                chargeFuelString = Localization.Format("TradeShip.Exchange.Fuel.AfterCharge", chargeFuelString);
            }
            fuelChargePanel.SetActive(true);
            chargeFuelLabel.text = chargeFuelString;
        }
        else
        {
            fuelChargePanel.SetActive(false);
        }

        currentFuelLabel.text = TradeDecorator.StatusFuel(tradeShip, false);
        fuelLimitLabel.text = TradeDecorator.StatusMaxFuel(tradeShip, false);
    }

    void UpdateContainerElements()
    {
        var products = tradeShip.ProductContainers;
        // Each cell takes its selected state from the selector, so marks are correct whenever a
        // cell is set up. Prices use the ship's current city.
        Action<int, TradeExhangeContainerElement> onSelect = (index, element) =>
        {
            element.Initialize(products[index], tradeShip.CurrentCity, IsSelected(products[index]), OnSelectContainer);
            element.transform.localScale = new Vector2(0.8f, 0.8f);
        };
        containerScrollView.Initialize(products.Count, containerElementPrefab.gameObject, scrollViewDispCount, onSelect);
        OnUpdateContainerSelection();
    }

    bool IsSelected(TradeShipProductContainerModel product)
    {
        return productContainerSelector.IsSelected(product);
    }

    /// <summary>
    /// Used by the amount view as its first callback. Only the product is cleared;
    /// selectedProductAmount keeps its value.
    /// </summary>
    void UnselectCityProduct()
    {
        cityProductSelector.Unselect();
        OpenProductListView();
        OnUpdateContainerSelection();
    }

    /// <summary>
    /// Costumes go through the color picker before the amount view; other products open it
    /// directly.
    /// </summary>
    void OnSelectProduct(MstCityProduct cityProduct, bool selectState)
    {
        costumeColorId = null;
        if (selectState)
        {
            cityProductSelector.Select(cityProduct);
        }
        else
        {
            cityProductSelector.Unselect();
        }
        if (cityProduct.IsCostume)
        {
            OpenCostumeColorPicker(cityProduct);
        }
        else
        {
            OpenProductAmountView();
        }
        OnUpdateContainerSelection();
    }

    /// <summary>
    /// Adds or removes one container from the multi-selection, then refreshes balance and labels.
    /// </summary>
    void OnSelectContainer(TradeShipProductContainerModel container, bool selectState)
    {
        if (selectState)
        {
            productContainerSelector.Select(container);
        }
        else
        {
            productContainerSelector.Unselect(container);
        }

        OnUpdateContainerSelection();
    }

    /// <summary>
    /// The window gets the current selection and raise amounts. Its callback stores the new amounts
    /// and pushes the recomputed raising values to the balance view.
    /// </summary>
    public void OnValueRaiseButton()
    {
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<TradeExchangeValueRaiseWindow>();
        window.Initialize(currentCity, cityProductSelector.Selected, selectedProductAmount, selectedContainers, money, crystal, (int moneyAmount, int crystalAmount) => {
            money = moneyAmount;
            crystal = crystalAmount;
            int raisingMoneyValue = currentCity.GetMoneyRaisingValue(money);
            int raisingCrystalValue = CalcRaisingValueByCrysral(crystalAmount);
            balanceView.SetValues(cityProductSelector.Selected, selectedProductAmount, selectedContainers, raisingMoneyValue, raisingCrystalValue);
        });
    }

    /// <summary>
    /// Clears the product and routes amount 0 through OnUpdateProductAmount, so the balance and
    /// labels refresh too.
    /// </summary>
    void OnBackFromAmount()
    {
        cityProductSelector.Unselect();
        OnUpdateProductAmount(0);
    }

    /// <summary>
    /// Called by the amount view on each change; the amount is stored before refreshing because the
    /// label methods read the field.
    /// </summary>
    void OnUpdateProductAmount(int amount)
    {
        selectedProductAmount = amount;
        balanceView.SetValues(cityProductSelector.Selected, amount, selectedContainers, currentCity.GetMoneyRaisingValue(money), CalcRaisingValueByCrysral(crystal));
        UpdateContainerAmountLabels();
        UpdateFuelLabels();
    }

    /// <summary>
    /// Same refresh as OnUpdateProductAmount but with the stored amount, after a product or
    /// container selection changes.
    /// </summary>
    void OnUpdateContainerSelection()
    {
        balanceView.SetValues(cityProductSelector.Selected, selectedProductAmount, selectedContainers, currentCity.GetMoneyRaisingValue(money), CalcRaisingValueByCrysral(crystal));
        UpdateContainerAmountLabels();
        UpdateFuelLabels();
    }

    #region タブ
    /// <summary>
    /// ChangeCategory runs while currentProductCategory still holds the old category, so its own
    /// check passes and the list is rebuilt.
    /// </summary>
    void ChangeCategoryTab(int index)
    {
        var newCategory = (ProductCategory)index;
        if (currentProductCategory != newCategory)
        {
            tabBar.SelectTab((int)newCategory);
            ChangeCategory(newCategory);
        }
        currentProductCategory = newCategory;
    }

    /// <summary>
    /// Clearing the product returns to the list view, which rebuilds from the new category.
    /// </summary>
    void ChangeCategory(ProductCategory category)
    {
        if (currentProductCategory != category)
        {
            currentProductCategory = category;
            UnselectCityProduct();
        }
    }

    /// <summary>
    /// Filters the ship's current city's products. Items are split by storage place; the default
    /// case returns the city's list itself.
    /// </summary>
    List<MstCityProduct> CurrentCategoryProductList()
    {
        switch (currentProductCategory)
        {
            case ProductCategory.InBarn:
                return tradeShip.CurrentCity.MstCity.AvailableExchangeProducts.Where(p => p.IsItem).Where(p => p.MstItem.Stored == ItemStoreType.InBarn).ToList();

            case ProductCategory.Silo:
                return tradeShip.CurrentCity.MstCity.AvailableExchangeProducts.Where(p => p.IsItem).Where(p => p.MstItem.Stored == ItemStoreType.InSilo).ToList();

            case ProductCategory.Costume:
                return tradeShip.CurrentCity.MstCity.AvailableExchangeProducts.Where(p => p.IsCostume).ToList();

            case ProductCategory.DecorationFacility:
                return tradeShip.CurrentCity.MstCity.AvailableExchangeProducts.Where(p => p.IsDecoration).ToList();

            default:
                return tradeShip.CurrentCity.MstCity.AvailableExchangeProducts;
        }
    }
    #endregion

    /// <summary>
    /// Checks run in order and only the first failure is shown. The crystal request is created
    /// before confirmation and executed only after the exchange succeeds.
    /// </summary>
    void OnDecideExchange()
    {
        string errorMessage = null;
        if (tradeShip.ProductContainers.IsEmpty())
        {
            errorMessage = Localization.Get("TradeShip.Exchange.Container.Empty");
        }
        else if (!productContainerSelector.IsAnySelected)
        {
            errorMessage = Localization.Get("TradeShip.Exchange.Container.Unselected");
        }
        else if (!CanExchange) {
            errorMessage = Localization.Get("TradeShip.Exchange.Value.NotEnough");
        }
        else if (!HasExchangeableContainerSpace) {
            errorMessage = Localization.Get("TradeShip.Exchange.Container.Space.NotEnough");
        }
        if (!string.IsNullOrEmpty(errorMessage))
        {
            TradeConfirm.GenerateOK(errorMessage, AnimationRequest.Avatar.Tired());
            return;
        }

        var crystalRequest = new CrystalRequest(Game.User, crystal);
        var window = TradeExchangeConfirmWindow.Generate();
        window.InitializeExchange(currentCity, selectedCityProduct, selectedProductAmount, costumeColorId, selectedContainers, money, crystalRequest);
        window.onOK = (_) => Exchange(crystalRequest);
    }

    /// <summary>
    /// Same checks as an exchange, except the fuel overflow check replaces the container space
    /// check.
    /// </summary>
    void OnDecideCharge()
    {
        string errorMessage = null;
        if (tradeShip.ProductContainers.IsEmpty())
        {
            errorMessage = Localization.Get("TradeShip.Exchange.Container.Empty");
        }
        else if (!productContainerSelector.IsAnySelected)
        {
            errorMessage = Localization.Get("TradeShip.Exchange.Container.Unselected");
        }
        else if (!CanExchange)
        {
            errorMessage = Localization.Get("TradeShip.Exchange.Value.NotEnough");
        }
        else if (IsTooManySelectedFuel())
        {
            errorMessage = Localization.Get("TradeShip.Exchange.Fuel.TooManySelect");
        }
        if (!string.IsNullOrEmpty(errorMessage))
        {
            TradeConfirm.GenerateOK(errorMessage, AnimationRequest.Avatar.Tired());
            return;
        }

        var crystalRequest = new CrystalRequest(Game.User, crystal);
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<TradeExchangeConfirmWindow>();
        window.InitializeCharge(tradeShip, currentCity, selectedCityProduct, selectedProductAmount, costumeColorId, selectedContainers, money, crystalRequest);
        window.onOK = (_) => ChargeFuel(crystalRequest);
    }

    /// <summary>
    /// Selected containers are given away, so what remains plus the amount received must fit. E.g.
    /// 8 containers, capacity 10, 3 selected leaves 5, so an amount up to 5 passes.
    /// </summary>
    bool HasExchangeableContainerSpace
    {
        get {
            int unselectedContainerCount = tradeShip.ContainerCount - selectedContainers.Count();
            return (selectedProductAmount + unselectedContainerCount <= tradeShip.ContainerCapacity);
        }
    }

    /// <summary>
    /// Too many only when the overflow past MaxFuel reaches one unit's fuel. E.g. max 100, current
    /// 80, charge 45, 20 per unit: overflow 25 ≥ 20 gives true; charge 30 gives overflow 10 and
    /// false.
    /// </summary>
    bool IsTooManySelectedFuel()
    {
        if (selectedCityProduct == null)
        {
            return false;
        }
        if (!selectedCityProduct.IsCoal)
        {
            return false;
        }
        int maxFuel = tradeShip.MaxFuel;
        int chargableFuel = tradeShip.CurrentFuel + productAmountView.TotalChargeFuel;
        if (chargableFuel - maxFuel < selectedCityProduct.FuelPerUnit)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Shows the message, then closes the navigation's base UI once the message window is gone.
    /// </summary>
    void OnConflict(string message)
    {
        var window = ConfirmWindow.GenerateOK(message);
        window.OnDisappeared = delegate
        {
            navigation.BaseUI.Close();
        };
    }

    /// <summary>
    /// The request runs under a transparent lock. The first Done executes the crystal request and
    /// the second opens the cut-in. The cut-in reads the selection fields when it opens, before
    /// they are reset on close.
    /// </summary>
    void Exchange(CrystalRequest request)
    {
        TradeManager.ShipContainerController.Exchange(selectedCityProduct, selectedProductAmount, selectedContainers, money, crystal, costumeColorId)
            .WithLock(UIManager.LockType.Transparent)
            .Done(_ => request.Execute())
            .Done(_ => {
                var window = SingletonBehaviour<UIManager>.Instance.PresentUI<CutinTradeExchangePerform>();
                window.InitializeExchange(selectedCityProduct.MstCity, selectedContainers, selectedCityProduct, selectedProductAmount);
                window.onWindowClose = () => {
                    OnBackFromAmount();
                    // The fall-money icon gets the negative of the money added, before money is
                    // zeroed.
                    if (money > 0)
                    {
                        SingletonBehaviour<IconLauncher>.Instance.CreateFallMoneyIcon(Vector3.zero, -money);
                    }
                    money = 0;
                    crystal = 0;

                    productContainerSelector.UnselectAll();
                    selectedProductAmount = 0;
                    UpdateView();
                };
            }).Conflict(OnConflict).AddTo(this);
    }

    /// <summary>
    /// Same flow as Exchange, through the city controller's fuel charge, plus the charge effect
    /// once the cut-in closes.
    /// </summary>
    void ChargeFuel(CrystalRequest request)
    {
        TradeManager.CityController.ChargeFuelByExchange(selectedCityProduct, selectedProductAmount, selectedContainers, money, crystal)
            .WithLock(UIManager.LockType.Transparent)
            .Done(_ => request.Execute())
            .Done(_ => {
                var window = SingletonBehaviour<UIManager>.Instance.PresentUI<CutinTradeExchangePerform>();
                window.InitializeCharge(selectedCityProduct.MstCity, selectedContainers, selectedCityProduct, selectedProductAmount);
                window.onWindowClose = () => {
                    OnBackFromAmount();
                    if (money > 0)
                    {
                        SingletonBehaviour<IconLauncher>.Instance.CreateFallMoneyIcon(Vector3.zero, -money);
                    }
                    money = 0;
                    crystal = 0;

                    productContainerSelector.UnselectAll();
                    selectedProductAmount = 0;
                    UpdateView();
                    ShowChargeEffect();
                };
            }).Conflict(OnConflict).AddTo(this);
    }

    void ShowChargeEffect()
    {
        ResetChargeEffect();
        inventryTextAnimator.enabled = true;
        effect.Show();
    }

    /// <summary>
    /// Reassigning the controller restarts the animator from its default state. It is left disabled
    /// until ShowChargeEffect enables it.
    /// </summary>
    void ResetChargeEffect()
    {
        var runtimeAnimatorController = inventryTextAnimator.runtimeAnimatorController;
        inventryTextAnimator.runtimeAnimatorController = null;
        inventryTextAnimator.runtimeAnimatorController = runtimeAnimatorController;
        inventryTextAnimator.enabled = false;
    }

    /// <summary>
    /// A null product counts as value 0 and null containers as 0, so with no product any offer
    /// passes.
    /// </summary>
    public static bool IsExchangeable(TradeShipCityModel city, MstCityProduct cityProduct, int cityProductAmount, List<TradeShipProductContainerModel> containers, int moneyRaisingValue, int crystalRaisingValue)
    {
        var productValue = cityProduct == null ? 0 : cityProduct.LocalPrice;
        var containerValue = containers == null ? 0 : containers.Sum(c => c.LocalPrice(city));
        var result = IsExchangeable(productValue * cityProductAmount, containerValue, moneyRaisingValue, crystalRaisingValue);
        return result;
    }

    /// <summary>
    /// Equality is accepted: the offer only has to match the product value.
    /// </summary>
    public static bool IsExchangeable(int productValue, int containerValue, int raisingMoneyValue, int raisingCrystalValue)
    {
        return productValue <= containerValue + raisingMoneyValue + raisingCrystalValue;
    }

    public static int CalcRaisingValueByCrysral(int crystalAmount)
    {
        return Game.Mst.TradeSetting.CrystalLocalPrice * crystalAmount;
    }

    /// <summary>
    /// Shortfall still to be covered, never below 0; e.g. product 150, containers 100, money 30
    /// gives 20.
    /// </summary>
    public static int CalcExchangeableCrystalValue(int productValue, int containerValue, int raisingMoneyValue)
    {
        int result = productValue - (containerValue + raisingMoneyValue);
        if (result < 0)
        {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// The shortfall divided by the crystal's value, rounded up to whole crystals; e.g. 20 at 8 per
    /// crystal is 2.5, so 3.
    /// </summary>
    public static int CalcExchangeableCrystalAmount(int productValue, int containerValue, int raisingMoneyValue)
    {
        int needValue = CalcExchangeableCrystalValue(productValue, containerValue, raisingMoneyValue);
        float needAmount = (float)needValue / (float)Game.Mst.TradeSetting.CrystalLocalPrice;
        int result = Mathf.CeilToInt(needAmount);

        if (result < 0)
        {
            throw new Exception("minus error");
        }
        return result;
    }

    public static int CalcContainerValue(TradeShipCityModel currentCity, List<TradeShipProductContainerModel> containers)
    {
        return containers.Sum(c => c.LocalPrice(currentCity));
    }

    /// <summary>
    /// This and CalcContainerValueUnknown split the containers by IsUnknownPrice, so together they
    /// add up to CalcContainerValue.
    /// </summary>
    public static int CalcContainerValueKnown(TradeShipCityModel currentCity, List<TradeShipProductContainerModel> containers)
    {
        return containers.Where(p => !p.IsUnknownPrice(currentCity)).Sum(c => c.LocalPrice(currentCity));
    }

    public static int CalcContainerValueUnknown(TradeShipCityModel currentCity, List<TradeShipProductContainerModel> containers)
    {
        return containers.Where(c => c.IsUnknownPrice(currentCity)).Sum(c => c.LocalPrice(currentCity));
    }

    /// <summary>
    /// A null product gives 0, so the amount is ignored.
    /// </summary>
    public static int CalcProductValue(MstCityProduct mstCityProduct, int amount)
    {
        return mstCityProduct == null ? 0 : mstCityProduct.LocalPrice * amount;
    }
}
