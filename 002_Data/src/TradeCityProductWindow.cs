/*
 * Tabbed list of all of a city's products and souvenirs, one tab for each Mode value, with only
 * the selected tab's scroll set visible. Each tab's scroll view is built the first time that tab
 * is selected, tracked by a dictionary captured in the tab callback, so a new initialization
 * starts with every tab unbuilt again. CanMoneyTrade decides which product tabs are shown. For an
 * unavailable city the model is null and is passed on to the elements as is.
 */
using System;
using System.Collections.Generic;
using Model;
using UnityEngine;
using UniLinq;

public class TradeCityProductWindow : WindowUI
{
    [SerializeField] private UITabBar tabBar;

    [SerializeField] private Prefab elementPrefab;
    [SerializeField] private Prefab souvenirPrefab;

    [SerializeField] private GameObject crystalScrollSet;
    [SerializeField] private UIMultiColumnRollScrollView crystalScrollView;

    [SerializeField] private GameObject exchangeScrollSet;
    [SerializeField] private UIMultiColumnRollScrollView exchangeScrollView;

    [SerializeField] private GameObject coinScrollSet;
    [SerializeField] private UIMultiColumnRollScrollView coinScrollView;

    [SerializeField] private GameObject expensivesScrollSet;
    [SerializeField] private UIMultiColumnRollScrollView expensivesScrollView;

    [SerializeField] private GameObject exchangeTabButton;
    [SerializeField] private GameObject coinTabButton;
    [SerializeField] private GameObject expensivesTabButton;

    [SerializeField] private int displayCount;

    /// <summary>
    /// Kept across initializations, so the same instance reopens on the last selected tab; it
    /// starts at Crystal, the first enum value.
    /// </summary>
    private Mode mode;
    private Dictionary<Mode, bool> initializedFlags;
    private TradeShipCityModel city;

    enum Mode
    {
        // ソースの記述順で、ボタンが並ぶので注意。
        /// <summary>クリスタル</summary>
        Crystal,
        /// <summary>価値</summary>
        Exchangable,
        /// <summary>コイン</summary>
        Coin,
        /// <summary>高級</summary>
        Expensives,
    }

    public void Initialize(TradeShipCityModel city)
    {
        this.city = city;
        InitializeCommon(city.MstCity);
    }

    public void InitializeForUnavailable(Model.MstCity mstCity)
    {
        this.city = null;
        InitializeCommon(mstCity);
    }

    private void InitializeCommon(Model.MstCity mstCity)
    {
        // Fresh flags for this initialization, captured by the closure below so each tab is built
        // at most once.
        var initialized = new Dictionary<Mode, bool>();
        foreach (Mode m in Enum.GetValues(typeof(Mode)))
        {
            initialized.Add(m, false);
        }

        var onChangeMode = new Action<Mode>(m =>
        {
            SwitchScrollSet(m);
            if (initialized[m])
            {
                return;
            }
            InitializeScrollView(m, mstCity);
            initialized[m] = true;
        });

        // The tab index is cast straight to Mode, so the tab order has to match the enum's
        // declaration order.
        tabBar.Initialize(index =>
        {
            mode = (Mode)index;
            tabBar.SelectTab((int)mode);
            onChangeMode(mode);
        });

        // Selects the current mode right away so its scroll view is built before any tap.
        tabBar.SelectTab((int)mode);
        onChangeMode(mode);

        // The crystal tab is always available; coin is only for money-trading cities, exchange and
        // expensives only for the others.
        this.exchangeTabButton.SetActive(!mstCity.CanMoneyTrade);
        this.coinTabButton.SetActive(mstCity.CanMoneyTrade);
        this.expensivesTabButton.SetActive(!mstCity.CanMoneyTrade);
    }

    private void SwitchScrollSet(Mode mode)
    {
        crystalScrollSet.gameObject.SetActive(false);
        exchangeScrollSet.gameObject.SetActive(false);
        coinScrollSet.gameObject.SetActive(false);
        expensivesScrollSet.gameObject.SetActive(false);

        switch (mode)
        {
            case Mode.Crystal: crystalScrollSet.gameObject.SetActive(true); break;
            case Mode.Exchangable: exchangeScrollSet.gameObject.SetActive(true); break;
            case Mode.Coin: coinScrollSet.gameObject.SetActive(true); break;
            case Mode.Expensives: expensivesScrollSet.gameObject.SetActive(true); break;
        }
    }

    /// <summary>
    /// 初めて開いた時に初期化
    /// </summary>
    private void InitializeScrollView(Mode mode, Model.MstCity mstCity)
    {
        List<MstCityProduct> products = null;
        UIMultiColumnRollScrollView scrollView = null;

        // Crystal lists souvenirs; the other modes filter products by payment: Exchangable takes
        // LocalPrice, Coin takes Money and Expensives takes Nothing.
        switch (mode)
        {
            case Mode.Crystal:
                InitializeSouvenirScrollVew(mstCity);
                break;
            case Mode.Exchangable:
                products = mstCity.Products.FindAll(p => p.ProductPayment == MstCityProduct.Payment.LocalPrice);
                scrollView = exchangeScrollView;
                InitializeScrollView(city, scrollView, products);
                break;
            case Mode.Coin:
                products = mstCity.Products.FindAll(p => p.ProductPayment == MstCityProduct.Payment.Money);
                scrollView = coinScrollView;
                InitializeScrollView(city, scrollView, products);
                break;
            case Mode.Expensives:
                products = mstCity.Products.FindAll(p => p.ProductPayment == MstCityProduct.Payment.Nothing);
                scrollView = expensivesScrollView;
                InitializeExpensivesScrollView(city, scrollView, products);
                break;
        }
    }

    private void InitializeScrollView(TradeShipCityModel city, UIMultiColumnRollScrollView scrollView, List<MstCityProduct> products)
    {
        // Sorted by required friendship ascending, then top-display items first within the same
        // requirement (false sorts before true), then by local price ascending.
        var sorted = products.OrderBy(a => a.RequireFriendship).ThenBy(a => !a.IsTopDisplay).ThenBy(a => a.LocalPrice).ToList();
        // The scroll view receives the item count and the prefab, and the callback fills the
        // element for an index from the sorted list.
        scrollView.Initialize<TradeCityProductElement>(sorted.Count, elementPrefab.gameObject, displayCount, (int index, TradeCityProductElement element) => element.InitializeWithColorPicker(city, sorted[index]));
    }

    private void InitializeExpensivesScrollView(TradeShipCityModel city, UIMultiColumnRollScrollView scrollView, List<MstCityProduct> products)
    {
        // Highest local price first, kiosk-disposable items removed, and at most 30 items kept, so
        // it lists the 30 most expensive items that remain.
        var sorted = products.OrderByDescending(a => a.LocalPrice).Where(a => !a.IsKioskDisposable).Take(30).ToList();
        scrollView.Initialize<TradeCityProductElement>(sorted.Count, elementPrefab.gameObject, displayCount, (int index, TradeCityProductElement element) =>
        {
            element.InitializeWithColorPicker(city, sorted[index]);
            // The required level is hidden for these entries.
            element.IsShowRequiredLevel = false;
        });
    }

    void InitializeSouvenirScrollVew(Model.MstCity mstCity)
    {
        // Souvenirs are ordered by the friendship level that unlocks them, then by category, then
        // by product id.
        var sorted = mstCity.Souvenirs.OrderBy(souvenir => souvenir.MstCityFriendShipActivation.RequiredLevel).ThenBy(souvenir => souvenir.Category).ThenBy(souvenir => souvenir.ProductId).ToList();
        crystalScrollView.Initialize<TradeShipSouvenirShopElement>(sorted.Count, souvenirPrefab.gameObject, displayCount, (int index, TradeShipSouvenirShopElement element) =>
            {
                element.Initialize(city, sorted[index]);
            });
    }
}
