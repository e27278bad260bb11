/*
 * Displays one city product cell: its image, its price in local goods or coins, a required-level
 * view and a selection mark. Both public initializers share _Initialize for state and selection
 * wiring. They differ only in how the child LongPressDetailView is set up, and both then call
 * UpdateView with the city. The icon is toned down and selection disabled when there is no city,
 * when the product is not exchangeable there, or when it needs more talking skill than the trade
 * ship has.
 */
using Model;
using UnityEngine;

public class TradeCityProductElement : MonoBehaviour
{
    [SerializeField] private SpriteIcon productIcon;
    [SerializeField] private GameObject valueView;
    [SerializeField] private UILabel valueLabel;
    [SerializeField] private GameObject coinView;
    [SerializeField] private UILabel coinLabel;
    [SerializeField] private TradeItemRequiredLevelView requiredLevelView;
    [SerializeField] private SelectionMark selection;
    [SerializeField] private GameObject actionDecoration;

    /// <summary>
    /// _Initialize sets this before UpdateView and LoadIcon read it, so those must run after it.
    /// </summary>
    public MstCityProduct MstCityProduct { get; private set; }
    public SelectionMark SelectIcon => selection;
    public bool IsShowRequiredLevel {
        get { return requiredLevelView.gameObject.activeSelf; }
        set { requiredLevelView.gameObject.SetActive(value); }
    }

    public void Initialize(TradeShipCityModel city, MstCityProduct mstProduct, bool isSelected = false, System.Action<MstCityProduct, bool> onSelect = null)
    {
        _Initialize(city, mstProduct, isSelected, onSelect);

        // 通常の初期化
        var longPressParameter = GetComponentInChildren<LongPressDetailView>();
        longPressParameter.Initialize(MstCityProduct);

        UpdateView(city);
    }
    public void InitializeWithColorPicker(TradeShipCityModel city, MstCityProduct mstProduct, bool isSelected = false, System.Action<MstCityProduct, bool> onSelect = null)
    {
        _Initialize(city, mstProduct, isSelected, onSelect);

        // ColorPicker用の初期化
        var longPressParameter = GetComponentInChildren<LongPressDetailView>();
        longPressParameter.InitializeWithColorPicker(MstCityProduct);

        UpdateView(city);
    }

    private void _Initialize(TradeShipCityModel city, MstCityProduct mstProduct, bool isSelected = false, System.Action<MstCityProduct, bool> onSelect = null)
    {
        MstCityProduct = mstProduct;
        productIcon.ToneUp();

        // Without a callback the mark gets a null handler and is disabled, so tapping does
        // nothing. With one, each toggle forwards this product and the new flag.
        if (onSelect == null) {
            SelectIcon.Initialize(null);
            SelectIcon.enabled = false;
        }
        else {
            SelectIcon.Initialize(flag => onSelect(mstProduct, flag));
            SelectIcon.enabled = true;
        }
        // Selected is applied in both branches, independent of whether the mark is enabled.
        SelectIcon.Selected = isSelected;
    }

    private void UpdateView(TradeShipCityModel city)
    {
        LoadIcon();

        // Both optional views start hidden, and each payment case turns on only what it needs.
        requiredLevelView.gameObject.SetActive(false);
        coinView.SetActive(false);
        switch(MstCityProduct.ProductPayment) {
            case MstCityProduct.Payment.LocalPrice:
                requiredLevelView.gameObject.SetActive(true);
                valueView.SetActive(true);
                // Any of the three checks failing disables tapping, but the price is still shown
                // unless city is null, in which case "?" replaces it.
                if (city == null || !MstCityProduct.IsExchangable(city) || !MstCityProduct.IsExchangableTalk(Game.User.TradeShip.TotalTalkingSkill)) {
                    DisableTap();
                }
                if (city == null) {
                    valueLabel.text = "?";
                }
                else {
                    valueLabel.text = TradeDecorator.LocalPrice(MstCityProduct, city);
                }
                break;
            case MstCityProduct.Payment.Money:
                // For coin-priced items, an unavailable product shows the required-level view in
                // place of the coin view.
                if (city == null || !MstCityProduct.IsExchangable(city) || !MstCityProduct.IsExchangableTalk(Game.User.TradeShip.TotalTalkingSkill)) {
                    DisableTap();
                    requiredLevelView.gameObject.SetActive(true);
                }
                else {
                    coinView.SetActive(true);
                }
                valueView.SetActive(false);
                var coinPrice = TradeDecorator.CalculateCoinShopPrice(MstCityProduct);
                var coin = coinPrice.ToString();
                // This reads the user's current city, not the city argument; a friendship level
                // above zero wraps the coin text in the warning tag and turns the label white.
                if (Game.User.TradeShip.CurrentCity.FriendshipLevel > 0) {
                    coin = TradeDecorator.WarningTag(coin);
                    coinLabel.color = Color.white;
                }
                coinLabel.text = coin;
                break;
            case MstCityProduct.Payment.Nothing:
                // Only the label text is written here, with the raw LocalPrice number rather than
                // the TradeDecorator formatting.
                valueLabel.text = MstCityProduct.LocalPrice.ToString();
                break;
        }

        // A null city is passed as friendship level 0.
        requiredLevelView.Initialize(MstCityProduct, Game.User, city == null ? 0 : city.FriendshipLevel);
    }

    /// <summary>
    /// Runs after _Initialize, so it overrides a mark that was enabled because a callback was
    /// given.
    /// </summary>
    private void DisableTap()
    {
        productIcon.ToneDown();
        SelectIcon.enabled = false;
    }

    private void LoadIcon()
    {
        productIcon.gameObject.SetActive(false);
        if (MstCityProduct.IsCostume) {
            productIcon.gameObject.SetActive(true);
            productIcon.Load(MstCityProduct.MstCostume.ThumbnailPath(null));
            // Costume thumbnails are drawn 1.2 times larger in x and y, while other products use
            // unit scale, so a reused cell never keeps the enlarged size.
            productIcon.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
        }
        else {
            productIcon.gameObject.SetActive(true);
            productIcon.Load(MstCityProduct.ImagePath);
            productIcon.transform.localScale = Vector3.one;
        }

        // actionDecoration is only changed for decorations; it takes the Playable flag of the shop
        // entry found by the product's facility ID.
        if (MstCityProduct.IsDecoration) {
            actionDecoration.SetActive(MstShop.FindByFacilityID(MstCityProduct.MstFacility.Id).Playable);
        }
    }
}
