/*
 * Holds one time sale pairing a regular product with its discounted one and shows title, both
 * prices, crystal total, discount percent and an icon. Initialize must store the data before Start
 * runs, since Start reads it. The list view reads Enable to decide whether buying is allowed.
 */
using UnityEngine;

public class TimeSaleProductContent : MonoBehaviour
{
	private const string defaultSpriteName = "Icons/Purchase/ChargeIcon01";
	[SerializeField]
	private UI2DSpriteLoader crystalIcon;
	[SerializeField]
	private UILabel productName;
	[SerializeField]
	private UILabel productBeforePrice;
	[SerializeField]
	private UILabel productPrice;
	[SerializeField]
	private UILabel crystalAmount;
	[SerializeField]
	private UILabel priceDownLabel;

	private OprTimeSale timeSale;
	private InAppProduct beforeProduct;
	private InAppProduct afterProduct;
	/// <summary>
	/// Set true by Initialize; the list view turns it off when the purchase limit would be passed.
	/// </summary>
	private bool enable = false;

	public bool Enable
	{
		get { return enable; }
	}
	public InAppProduct Product
	{
		get { return afterProduct; }
	}

	public void Initialize(OprTimeSale timeSale, InAppProduct beforeProduct, InAppProduct afterProduct)
	{
		this.timeSale = timeSale;
		this.beforeProduct = beforeProduct;
		this.afterProduct = afterProduct;

		enable = true;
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
		crystalIcon.Depth = 340;
		crystalIcon.Load(GetSpriteName(afterProduct));
	}

	private string GetSpriteName(InAppProduct product)
	{
		var mst = Model.MstInAppProduct.FindByProductID(product.productId);
		// Products without a master entry fall back to the default charge icon.
		if (mst == null)
		{
			return defaultSpriteName;
		}
		return mst.AssetPath;
	}

	void ShowProductInfo()
	{
        productName.text = afterProduct.title;
        productBeforePrice.text = beforeProduct.price;
        productPrice.text = afterProduct.price;
		var mst = Model.MstInAppProduct.FindByProductID(afterProduct.productId);
		// Amount plus bonus, e.g. 100 and 20 give 120.
		crystalAmount.text = Localization.Format("CrystalChargeView.Content.NormalCrystalAmount", (mst.Amount + mst.BonusAmount));
		priceDownLabel.text = timeSale.DiscountPercentage.ToString() + "%";
	}
}
