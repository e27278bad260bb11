/*
 * Fills a city detail panel from a city master record, either for a city the player has, which
 * adds trust points and friendship, or for an unavailable city, which shows zero trust. Both entry
 * points set the focused fields and then run InitializeCommon, which fills the labels, loads the
 * image and rebuilds the product and souvenir grids from top-display entries only. Products are
 * placed into the local-price or money grid by payment type, and CanMoneyTrade decides which of
 * those two groups is visible. The product list button later opens a TradeCityProductWindow for
 * the focused city.
 */
using System;
using System.Collections.Generic;
using Model;
using UniLinq;
using UnityEngine;

public class TradeCityDetailView : NavigationUI
{
    [SerializeField] private TradeCityIcon cityIcon;
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel description;
    [SerializeField] private UIButton productListButton;
    [SerializeField] private UITextureLoader cityImage;
    [SerializeField] private UILabel trustPointLabel;
    [SerializeField] private UILabel dressCodeLabel;
    [SerializeField] private UILabel technologyLabel;
    [SerializeField] private UILabel transactLabel;
    [SerializeField] private UIScrollView productScrollView;
    [SerializeField] private UIGrid mainGrid;
    [SerializeField] private UIGrid crystalGrid;
    [SerializeField] private UIGrid localPriceGrid;
    [SerializeField] private UIGrid moneyGrid;

    [SerializeField] private UILabel cityCharacterLabel;
    [SerializeField] private TradeCityFriendshipView friendshipView;

    [SerializeField] private Prefab productIconPrefab;
    [SerializeField] private Prefab souvenirIconPrefab;

    [SerializeField] private GameObject localPrice;
    [SerializeField] private GameObject maney;

    private TradeShipCityModel focusedCity;
    private Model.MstCity focusedMstCity;

    /// <summary>
    /// True only when both the player model and the master record are set, as Initialize does;
    /// OnProductListButton uses it to choose between the window's two initializers.
    /// </summary>
    private bool isSelectedAvailableCity
    {
        get
        {
            return focusedCity != null && focusedMstCity != null;
        }
    }

    public void Initialize(TradeShipCityModel city)
    {
        focusedCity = city;
        focusedMstCity = city.MstCity;
        InitializeCommon(city.MstCity);

        trustPointLabel.text = Localization.Format("TradeShip.CityOrder.TrustPoint", city.TrustPoint);
        friendshipView.Initialize(city);
    }

    public void InitializeForUnavailable(Model.MstCity mstCity)
    {
        focusedMstCity = mstCity;
        InitializeCommon(mstCity);

        trustPointLabel.text = Localization.Format("TradeShip.CityOrder.TrustPoint", 0);
        friendshipView.InitializeForUnavailable();
    }

    /// <summary>
    /// Shared by both entry points, so it must not depend on focusedCity being set; everything
    /// city-specific comes from the master record passed in.
    /// </summary>
    private void InitializeCommon(Model.MstCity mstCity)
    {
        cityIcon.MstCity = mstCity;
        titleLabel.text = mstCity.Name;
        description.text = mstCity.Description;

        LoadingCityImage(mstCity);
        dressCodeLabel.text = mstCity.DressCode.ToString();
        technologyLabel.text = TradeDecorator.EnhanceCategoryToText(mstCity.EnhanceCategory);

        // target city's products by displaying on mainview
        List<MstCityProduct> mainProducts = mstCity.Products.FindAll(p => p.IsTopDisplay);
        InitializeProductList(mainProducts);

        // target city's souvenirs by displaying on mainview
        List<MstCitySouvenir> souvenirs = mstCity.Souvenirs.FindAll(s => s.TopDisplay);
        InitializeSouvenirList(souvenirs);

        // The two price groups are exclusive: a money-trading city shows the money group and its
        // coin label, any other city shows the local-price group and the exchange label.
        maney.SetActive(mstCity.CanMoneyTrade);
        localPrice.SetActive(!mstCity.CanMoneyTrade);
        if (mstCity.CanMoneyTrade)
        {
            transactLabel.text = Localization.Get("TradeCity.DetailView.CoinShip");
        }
        else
        {
            transactLabel.text = Localization.Get("TradeCity.DetailView.Exchange");
        }
    }

    private void InitializeProductList(List<MstCityProduct> topProducts)
    {
        // Both grids are emptied first so that initializing the view again replaces the icons
        // instead of adding to them.
        Util.DeleteAllChildren(this.localPriceGrid.transform);
        Util.DeleteAllChildren(this.moneyGrid.transform);

        // Products paid with Nothing are dropped before the grid lookup because GetTargetGrid has
        // no case for that value and would throw.
        topProducts
            .Where(p => p.ProductPayment != MstCityProduct.Payment.Nothing)
            .ToList()
            .ForEach(mstCityPriduct =>
            {
                var targetGrid = this.GetTargetGrid(mstCityPriduct.ProductPayment);
                // Crystal-paid products get no grid and therefore no icon.
                if (targetGrid == null)
                {
                    return;
                }

                var icon = Util.InstantiateTo<TradeCityProductElement>(
                    targetGrid.gameObject,
                    this.productIconPrefab);
                icon.InitializeWithColorPicker(focusedCity, mstCityPriduct);
            });
    }

    private void InitializeSouvenirList(List<MstCitySouvenir> topSouvenirs)
    {
        Util.DeleteAllChildren(this.crystalGrid.transform);
        topSouvenirs
            .ForEach(mstCitySouvenir =>
                {
                    TradeShipSouvenirShopElement icon = this.souvenirIconPrefab.InstantiateTo<TradeShipSouvenirShopElement>(this.crystalGrid.transform);
                    icon.Initialize(focusedCity, mstCitySouvenir);
                });
    }

    /// <summary>
    /// Maps LocalPrice to the local-price grid, Money to the money grid and Crystal to null; any
    /// other value throws.
    /// </summary>
    private UIGrid GetTargetGrid(MstCityProduct.Payment payment)
    {
        return new Func<UIGrid>(() =>
        {
            switch (payment)
            {
                case MstCityProduct.Payment.LocalPrice:
                    return this.localPriceGrid;
                case MstCityProduct.Payment.Money:
                    return this.moneyGrid;
                case MstCityProduct.Payment.Crystal:
                    // crystal をもらうのは、いまはここに来ない
                    return null;
                default:
                    throw new System.Exception("undefined enum switch");
            }
        })();
    }

    /// <summary>
    /// Lays out the grids and resets the scroll position once the view has started.
    /// </summary>
    void Start()
    {
        this.crystalGrid.Reposition();
        this.localPriceGrid.Reposition();
        this.mainGrid.Reposition();
        this.productScrollView.ResetPosition();
    }

    private void LoadingCityImage(Model.MstCity mstCity)
    {
        cityImage.Load(mstCity.CityMenuAssetPath, false);
    }

    /// <summary>
    /// The window is built through the UI manager first and then initialized with the model when
    /// one is focused, otherwise with the master record only.
    /// </summary>
    public void OnProductListButton()
    {
        TradeCityProductWindow window = SingletonBehaviour<UIManager>.Instance.PresentUI<TradeCityProductWindow>();

        if (isSelectedAvailableCity)
        {
            window.Initialize(focusedCity);
        }
        else
        {
            window.InitializeForUnavailable(focusedMstCity);
        }
    }
}
