/*
 * Card for one bundle sale in the shop list. Initialize must run before Unity calls Start, because
 * Start reads the stored sale and product to fill in names, prices and the crystal total, and to
 * load the icon. The Enable flag is only stored and exposed here, for callers to read. The list
 * button opens an AssortmentItemListWindow at this card's anchor position.
 */
using UnityEngine;

public class AssortmentSaleProductContent : MonoBehaviour
{
    private const string defaultSpriteName = "Icons/Purchase/ChargeIcon01";

    private OprAssortmentSale sale;

    [SerializeField]
    UI2DSpriteLoader crystalIcon;

    [SerializeField]
    private UILabel productName;

    [SerializeField]
    private UILabel productBeforePrice;

    [SerializeField]
    private UILabel productPrice;

    [SerializeField]
    private GameObject windowPosition;

    [SerializeField]
    private UILabel crystalAmount;
    private InAppProduct product;
    /// <summary>
    /// Set to true by Initialize and changed only through SetEnable.
    /// </summary>
    private bool enable;

    public bool Enable
    {
        get { return enable; }
    }

    public InAppProduct Product
    {
        get { return product; }
    }

    public void Initialize(OprAssortmentSale sale, InAppProduct product)
    {
        this.sale = sale;
        this.product = product;
        this.enable = true;
    }

    public void SetEnable(bool enable)
    {
        this.enable = enable;
    }

    void Start()
    {
        ShowProductInfo();

        ShowCrystalIcon();
    }

    private void ShowCrystalIcon()
    {
        // A fixed depth is set before loading so the icon sorts consistently among the card's
        // widgets.
        crystalIcon.Depth = 340;
        crystalIcon.Load(GetSpriteName(product));
    }

    private string GetSpriteName(InAppProduct product)
    {
        var mstInAppProduct = Model.MstInAppProduct.FindByProductID(product.productId);
        // Products missing from the master fall back to the default charge icon, not an empty
        // sprite.
        if (mstInAppProduct == null)
        {
            return defaultSpriteName;
        }
        else
        {
            return mstInAppProduct.AssetPath;
        }
    }

    private void ShowProductInfo()
    {
        productName.text = product.title;
        // The base price is formatted with a yen sign and thousands separators, so 12000 becomes
        // "¥12,000". The sale price is the store's own preformatted string.
        productBeforePrice.text = string.Format("¥{0:#,0}", sale.basePrice);
        productPrice.text = product.price;
        var mstInAppProduct = Model.MstInAppProduct.FindByProductID(product.productId);
        // Shows the base and bonus crystals as one total; for example, 100 base and 20 bonus show
        // 120.
        crystalAmount.text = Localization.Format("CrystalChargeView.Content.AssortmentCrystalAmount", mstInAppProduct.Amount + mstInAppProduct.BonusAmount);
    }

    public void OnListShowButton()
    {
        var content = SingletonBehaviour<UIManager>.Instance.PresentUI<AssortmentItemListWindow>();
        content.Initilaize(sale, product);
        // The window is moved to the anchor's world position before Open, so it appears beside
        // this card.
        content.transform.position = windowPosition.transform.position;
        content.Open();
    }
}
