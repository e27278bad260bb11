/*
 * Displays one crystal purchase item and forwards taps on it. Initialize must run first: it stores
 * the product and click callback, fills in the name, price and icon, and then picks one display
 * mode. A first-purchase sale passed in wins over an active bonus sale found by product ID.
 * Without either, only the normal crystal amount is shown. Both sale modes share the same before,
 * after and percentage labels and differ in which date or count labels they show.
 */
using UnityEngine;
using Model;
using System;

public class CrystalChargeContent : MonoBehaviour {
	[SerializeField] UILabel productNameLabel;
	[SerializeField] UILabel payLabel;
	[SerializeField] UI2DSpriteLoader crystalIcon;
	[SerializeField] UIButton button;
	[SerializeField] GameObject saleObject;
	[SerializeField] UILabel saleDateLabel;
	[SerializeField] UILabel saleCountLabel;
	[SerializeField] UILabel saleBeforeLebel;
	[SerializeField] UILabel saleAfterLabel;
	[SerializeField] UILabel percentageLabel;
	[SerializeField] UILabel saleSteadyLabel;

	InAppProduct product;
	Action<InAppProduct> onButtonClick;
	const string defaultSpriteName = "Icons/Purchase/ChargeIcon01";

  public InAppProduct Product{ get { return product; } }
	
	public void Initialize(InAppProduct product, OprFirstCrystalSale appliedFirstCrystalSale, Action<InAppProduct> onClickContent) {
		this.product = product;
		this.onButtonClick = onClickContent;
		SetProductLabel();
		SetCrystalIcon();

		// Looked up even when a first-purchase sale is passed in, but it is used only when none is
		// given.
		var bonusCrystalSale = OprBonusCrystalSale.FindByProductId(product.productId);
		
		if(appliedFirstCrystalSale != null) {
			UpdateViewAsSale(appliedFirstCrystalSale);
		} else if(bonusCrystalSale != null && bonusCrystalSale.IsActive) {
			UpdateViewAsSale(bonusCrystalSale);
		} else {
 			UpdateView();
		}
	}
	
	///<summary> Label設定</summary>
	void SetProductLabel() {
		productNameLabel.text = product.title;
		payLabel.text = product.price;
	}

  public void OnButtonClicked() {
    // Does nothing when no callback was given to Initialize.
    if(onButtonClick != null) {
			onButtonClick(product);
    }
  }

	void SetCrystalIcon() {
    // The depth is set before the sprite path is loaded.
    crystalIcon.Depth = 340;
		crystalIcon.Load(GetSpriteName(product));
	}

  /// <summary>商品の画像パスを返す。InAppProductIdを元にマスターを検索して画像を取得する</summary>
  string GetSpriteName(InAppProduct product) {
		// Falls back to defaultSpriteName when the product ID has no master record.
		MstInAppProduct mst = MstInAppProduct.FindByProductID(product.productId);
		if(mst == null)  return defaultSpriteName;
		return mst.AssetPath;
	}
  
  /// <summary>
  /// Toggles only the button's enabled state; the labels are left as they are.
  /// </summary>
  public void SetEnable(bool act) {
    button.isEnabled = act;
  }

	void UpdateView() {
		// This local shadows the product field and holds the master record. Example: Amount 100
		// plus BonusAmount 20 shows 120, and the sale block is hidden.
		var product = MstInAppProduct.FindByProductID(this.product.productId);
		var afterAmount = product.Amount + product.BonusAmount;

		saleObject.SetActive(false);
		saleBeforeLebel.text = Localization.Format("CrystalChargeView.Content.NormalCrystalAmount", afterAmount);
	}
	void UpdateViewAsSale(OprFirstCrystalSale firstCrystalSale) {
		// 初回のみセール表示
		var beforeProduct = MstInAppProduct.FindByProductID(firstCrystalSale.beforeProductId);
		var afterProduct = MstInAppProduct.FindByProductID(firstCrystalSale.afterProductId);

		saleObject.SetActive(true);
		saleBeforeLebel.text = Localization.Format("CrystalChargeView.Content.BeforeCrystalAmount", beforeProduct.SumAmount);
		saleAfterLabel.text = Localization.Format("CrystalChargeView.Content.NormalCrystalAmount", afterProduct.SumAmount);
		percentageLabel.text = Localization.Format("CrystalChargeView.Content.DisplayPercentage", firstCrystalSale.IncreasePercentage);
		// This mode hides the date label and shows the steady label together with the
		// remaining-count label.
		saleDateLabel.enabled = false;
		saleSteadyLabel.enabled = true;
		SetSaleCountLabel();
	}
	void UpdateViewAsSale(OprBonusCrystalSale bonusCrystalSale){
		// cfで期間指定して行うセールを表示
		saleObject.SetActive(true);
		saleBeforeLebel.text = Localization.Format("CrystalChargeView.Content.BeforeCrystalAmount", bonusCrystalSale.BeforeCrystalAmount);
		saleAfterLabel.text = Localization.Format("CrystalChargeView.Content.NormalCrystalAmount", bonusCrystalSale.AfterCrystalAmount);
		percentageLabel.text = Localization.Format("CrystalChargeView.Content.DisplayPercentage", bonusCrystalSale.IncreasePercentage);
		// The end time is converted to local time and formatted as month/day on one line and
		// hours:minutes on the next.
		saleDateLabel.text = Localization.Format("CrystalChargeView.Content.SaleTime", bonusCrystalSale.endAt.ToLocalTime().ToString("M/d\nHH:mm"));
		
		// Both the steady label and the count label are hidden in this mode.
		saleSteadyLabel.enabled = false;
		saleCountLabel.enabled = false;
	}

	void SetSaleCountLabel() {
		saleCountLabel.enabled = true;
		// The remaining count shown is always 1.
		saleCountLabel.text = Localization.Format("CrystalChargeView.Content.SaleRemainCount", 1);
	}
}
