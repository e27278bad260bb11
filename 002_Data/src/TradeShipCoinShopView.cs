/*
 * Runs the coin shop screen. Initialize connects the product list to the transaction panel. The
 * two buttons validate the selection and then pick a coin purchase when the total price fits the
 * current money, or a crystal purchase otherwise. Every purchase path confirms in a window, calls
 * ShipContainerController, plays an exchange cut-in, and on its close refreshes the list and the
 * money label. Any conflict ends in closing the navigation's base UI.
 */
using System;
using UniRx;
using UnityEngine;

public class TradeShipCoinShopView : NavigationUI
{
    [Serializable]
    private struct TopContent
    {
        public UILabel discountLabel;
        public UILabel friendShipLabel;
        public UILabel currentMoneyLable;
    }
    
    [SerializeField]
    private TopContent topContent;
    
    [SerializeField]
    private CoinShopProductsListContent productsList;
    
    [SerializeField]
    private CoinShopTransactContent transact;

    /// <summary>
    /// Set in Initialize and read by Resume and every purchase callback, so Initialize must run
    /// before them.
    /// </summary>
    private TradeShipModel tradeShip;
    
    public void Initialize()
    {
        tradeShip = Game.User.TradeShip;

        topContent.friendShipLabel.text = tradeShip.CurrentCity.FriendshipLevel.ToString();
        topContent.currentMoneyLable.text = tradeShip.CurrentMoney.ToString();
        
        productsList.Initialize();
        transact.Initialize();

        var friendShipLevel = tradeShip.CurrentCity.FriendshipLevel;
        // A positive friendship level is multiplied by ten for the discount text, so level 3
        // passes 30 to the format; level 0 or below hides the label.
        if (friendShipLevel > 0)
        {
            topContent.discountLabel.text = Localization.Format("TradeShip.City.CoinShop.Discount", friendShipLevel * 10);
        }
        else
        {
            topContent.discountLabel.gameObject.SetActive(false);
        }
        
        // Amount and product changes in the list are forwarded to the transaction panel. Closing
        // the amount view resets the panel to no product and zero amount.
        productsList.onChangeAmount = transact.SetSelectedProductAmount;
        productsList.onSelectProduct = transact.SetProduct;
        productsList.onCloseProductAmountView = () =>
        {
            transact.SetProduct(null, 0);
            transact.SetSelectedProductAmount(0);
        };

        transact.onBuyButton = OnBuyButton;
        transact.onChargeFuelButton = OnChargeFuelButton;
    }

    /// <summary>
    /// Checks run in order: first no product, then not enough container space. Space counts as
    /// enough when ordered units plus containers in use stay within capacity; with capacity 20 and
    /// 17 used, 3 fits and 4 does not. Coins are used when TotalPrice is at most CurrentMoney, so a
    /// price of 500 with 500 money still goes to Buy.
    /// </summary>
    private void OnBuyButton()
    {
        string message = null;
        if (productsList.SelectingProduct == null)
        {
            // 商品を選択してください
            message = Localization.Get("TradeShip.City.CoinShop.Product.Unselected");
        }
        else if (!HasExchangeableContainerSpace)
        {
            // 積荷スペースが足りません
            message = Localization.Get("TradeShip.City.CoinShop.Container.Space.NotEnough");
        }
        
        if (!string.IsNullOrEmpty(message))
        {
            TradeConfirm.GenerateOK(message, AnimationRequest.Avatar.Tired(null));
            return;
        }
        
        if (productsList.TotalPrice <= tradeShip.CurrentMoney)
        {
            Buy();
        }
        else
        {
            BuyWithCrystal();
        }
    }
    
    /// <summary>
    /// Follows the same flow as OnBuyButton, except that the second check is the fuel limit instead
    /// of container space.
    /// </summary>
    private void OnChargeFuelButton()
    {
        string message = null;
        if (productsList.SelectingProduct == null)
        {
            // 商品を選択してください
            message = Localization.Get("TradeShip.City.CoinShop.Product.Unselected");
        }
        else if (IsTooManySelectedFuel())
        {
            // 補給数が多すぎます
            message = Localization.Get("TradeShip.City.CoinShop.Fuel.TooManySelect");
        }
        
        if (!string.IsNullOrEmpty(message))
        {
            TradeConfirm.GenerateOK(message, AnimationRequest.Avatar.Tired(null));
            return;
        }
        
        if (productsList.TotalPrice <= tradeShip.CurrentMoney)
        {
            ChargeFuel();
        }
        else
        {
            ChargeFuelWithCrystal();
        }
    }
    
    /// <summary>
    /// Creates the container shop, adds it under the navigation's base UI and pushes it onto the
    /// navigation stack.
    /// </summary>
    public void OnContainerShipButton()
    {
        var ui = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeShipContainerShopView>();
        ui.Initialize();
        navigation.BaseUI.AddChild(ui, true);
        navigation.PushUI(ui, true);
    }

    /// <summary>
    /// When this screen resumes, the list and panel are rebuilt and the money label is reread.
    /// </summary>
    public override void Resume(bool animation)
    {
        base.Resume(animation);
        productsList.Initialize();
        transact.Initialize();
        topContent.currentMoneyLable.text = tradeShip.CurrentMoney.ToString();
    }

    #region Exchange
    
    // 注文数の合計が、積荷スペースの空き容量に収まっているか
    private bool HasExchangeableContainerSpace => 
        productsList.ProductOrderAmount + tradeShip.ContainerCount <= tradeShip.ContainerCapacity;
    
    // 燃料補給数が多すぎるか
    private bool IsTooManySelectedFuel()
    {
        var product = productsList.SelectingProduct;
        // With no selection or a product that is not coal, the fuel limit never blocks the order.
        if (product == null) return false;
        if (!product.IsCoal) return false;
        
        var productOrderAmount = productsList.ProductOrderAmount;
        var maxFuelAmount = tradeShip.MaxFuel;
        var newFuelAmount = productOrderAmount * product.FuelPerUnit;
        // Example with MaxFuel 100, CurrentFuel 80 and FuelPerUnit 50: one unit gives 130, an
        // overshoot of 30 below 50, so it is allowed. Two units give 180, an overshoot of 80, so
        // it is rejected. Totals at or under the maximum give a zero or negative overshoot and are
        // allowed.
        var totalFuelAmount = tradeShip.CurrentFuel + newFuelAmount;
        // totalFuelAmount が maxFuelAmount 未満の時:補給可. という前提で. 
        // totalFuelAmount が maxFuelAmount 以上の時:補給不可. にしたい. が. 
        // 実装上は. totalFuelAmount が maxFuelAmount 以内の時に正常な補給を行うため. 
        // totalFuelAmount が maxFuelAmount より大きい時は異常に補給できることになっている. 
        // そこで. 例えば product.FuelPerUnit が 50 であることによって. 
        // totalFuelAmount は maxFuelAmount(以上)+50 はありえるけれども maxFuelAmount+60 はありえないことを利用して. 
        // maxFuelAmount+50 から maxFuelAmount+59 の時を異常に認識する. 
        bool isMaxAbnormalArea = totalFuelAmount - maxFuelAmount < product.FuelPerUnit;
        if (isMaxAbnormalArea) return false;
        
        return true;
    }
    
    private void Buy()
    {
        var product = productsList.SelectingProduct;
        var message = Localization.Get("TradeShip.City.CoinShop.Buy.UseCoin");
        ConfirmWindow window;
        // Coal gets the attention window with an extra note; other products get a plain OK/Cancel
        // window.
        if (product.IsCoal)
        {
            var note = Localization.Get("TradeShip.City.CoinShop.Buy.Attention");
            window = AttentionConfirmWindow.GenerateOKCancel(message, note, "AttentionSmallConfirmWindow");
        }
        else
        {
            window = ConfirmWindow.GenerateOKCancel(message);
        }
        window.onOK = _ =>
        {
            // Amount and price are read when OK is pressed, not when the window opened.
            var amount = productsList.ProductOrderAmount;
            var totalPrice = productsList.TotalPrice;
            // AddTo ties the request to this component's lifetime. OnConflict receives the message
            // if the purchase conflicts.
            TradeManager.ShipContainerController.Buy(product.Id, amount, totalPrice, productsList.SelectingProductSubId)
                .WithLock()
                .Done(__ =>
                {
                    var ui = SingletonBehaviour<UIManager>.Instance.PresentUI<CutinTradeExchangePerform>();
                    ui.InitializeExchange(product.MstCity, null, product, amount);
                    ui.onWindowClose = () =>
                    {
                        // The falling money icon gets the negative price as the coins spent, and
                        // only after the cut-in window closes. The money label is then reread from
                        // tradeShip.
                        SingletonBehaviour<IconLauncher>.Instance.CreateFallMoneyIcon(Vector3.zero, -totalPrice);
                        productsList.RefreshProductAmountView();
                        topContent.currentMoneyLable.text = tradeShip.CurrentMoney.ToString();
                        productsList.CloseProductAmountView();
                    };
                })
                .AddTo(this)
                .Conflict(OnConflict);
        };
    }
	
    private void BuyWithCrystal()
    {
        // The crystal cost comes from the order amount and ProductOrderPrice before the window
        // opens. The server call itself sends no price.
        var crystal = CrystalCalculator.TradeCityCoinShop(productsList.ProductOrderAmount, productsList.ProductOrderPrice);
        var message = Localization.Get("TradeShip.City.CoinShop.Buy.UseCristal");
        var window = UseDiamondWindow.GenerateYesNo(message, crystal);
        
        // The window provides applyMethod, which is invoked with the crystal count and a zero
        // position only after the cut-in closes.
        window.onUseCrystal = applyMethod => 
        { 
            var product = productsList.SelectingProduct;
            var amount = productsList.ProductOrderAmount;
            TradeManager.ShipContainerController.BuyWithCrystal(product.Id, amount, productsList.SelectingProductSubId)
                .WithLock()
                .Done(_ =>
                {
                    var ui = SingletonBehaviour<UIManager>.Instance.PresentUI<CutinTradeExchangePerform>();
                    ui.InitializeExchange(product.MstCity, null, product, amount);
                    ui.onWindowClose = () =>
                    {
                        applyMethod?.Invoke(crystal, Vector3.zero);
                        productsList.RefreshProductAmountView();
                        topContent.currentMoneyLable.text = tradeShip.CurrentMoney.ToString();
                        productsList.CloseProductAmountView();
                    };
                })
                .AddTo(this)
                .Conflict(OnConflict);
        };
    }
    
    /// <summary>
    /// Matches Buy, but the attention window is always shown, the server call is FuelBuy, the
    /// cut-in is a charge, and the panel plays its charge effect on close.
    /// </summary>
    private void ChargeFuel()
    {
        string message = Localization.Get("TradeShip.City.CoinShop.ChargeFuel.UseCoin");
        string note = Localization.Get("TradeShip.City.CoinShop.ChargeFuel.Attention");
        AttentionConfirmWindow window = AttentionConfirmWindow.GenerateOKCancel(message, note, "AttentionSmallConfirmWindow");
        window.onOK = _ =>
        {
            var product = productsList.SelectingProduct;
            var amount = productsList.ProductOrderAmount;
            var totalPrice = productsList.TotalPrice;
            TradeManager.ShipContainerController.FuelBuy(product.Id, amount, totalPrice, productsList.SelectingProductSubId)
                .WithLock()
                .Done(__ =>
                {
                    var ui = SingletonBehaviour<UIManager>.Instance.PresentUI<CutinTradeExchangePerform>();
                    ui.InitializeCharge(product.MstCity, null, product, amount);
                    ui.onWindowClose = () =>
                    {
                        SingletonBehaviour<IconLauncher>.Instance.CreateFallMoneyIcon(Vector3.zero, -totalPrice);
                        productsList.RefreshProductAmountView();
                        topContent.currentMoneyLable.text = tradeShip.CurrentMoney.ToString();
                        transact.ShowChargeEffect();
                        productsList.CloseProductAmountView();
                    };
                })
                .AddTo(this)
                .Conflict(OnConflict);
        };
    }
    
    /// <summary>
    /// Matches BuyWithCrystal, but uses the fuel request, the charge cut-in and the charge effect.
    /// </summary>
    private void ChargeFuelWithCrystal()
    {
        var crystal = CrystalCalculator.TradeCityCoinShop(productsList.ProductOrderAmount, productsList.ProductOrderPrice);
        var message = Localization.Get("TradeShip.City.CoinShop.ChargeFuel.UseCristal");
        var window = UseDiamondWindow.GenerateYesNo(message, crystal);
        window.onUseCrystal = applyMethod => 
        {
            var product = productsList.SelectingProduct;
            var amount = productsList.ProductOrderAmount;
            TradeManager.ShipContainerController.FuelBuyWithCrystal(product.Id, amount, productsList.SelectingProductSubId)
                .WithLock()
                .Done(_ =>
                {
                    var ui = SingletonBehaviour<UIManager>.Instance.PresentUI<CutinTradeExchangePerform>();
                    ui.InitializeCharge(product.MstCity, null, product, amount);
                    ui.onWindowClose = () =>
                    {
                        applyMethod?.Invoke(crystal, Vector3.zero);
                        productsList.RefreshProductAmountView();
                        topContent.currentMoneyLable.text = tradeShip.CurrentMoney.ToString();
                        transact.ShowChargeEffect();
                        productsList.CloseProductAmountView();
                    };
                })
                .AddTo(this)
                .Conflict(OnConflict);
        };
    }
    
    // 購入に失敗(または保存に失敗)しているので、セーブデータは改ざんされた可能性あり.
    private void OnConflict(string message)
    {
        var window = ConfirmWindow.GenerateOK(message);
        // Once the OK window has disappeared, the navigation's base UI is closed, which leaves the
        // shop.
        window.OnDisappeared = () => navigation.BaseUI.Close();
    }

    #endregion

}
