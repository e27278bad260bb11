/*
 * A confirmation window for a bulk purchase. Initialize loads the shop item's image and fills in
 * the amount and price. It clears the toggle and shows only the crystal or the money icon, and
 * OnOK runs onOK only once the toggle is checked.
 */
using System;
using UnityEngine;

public class BulkBuyCofimWindow : WindowUI
{
	[SerializeField] private UILabel amountLabel;
	[SerializeField] private UI2DSprite itemIcon;
	[SerializeField] private UIToggle toggle;
	[SerializeField] private UILabel priceLabel;
	[SerializeField] private GameObject crystalIcon;
	[SerializeField] private GameObject moneyIcon;

	private SpriteIconLoader iconLoader;

	public Action onOK;

	public void Initialize(Model.MstShop shop, int amount, int price, bool isMoney)
	{
		iconLoader = new SpriteIconLoader(itemIcon, SpriteIconLoader.LoadingIconType.Normal);
		iconLoader.Load(shop.ImagePath);
		amountLabel.text = amount.ToString();
		priceLabel.text = price.ToString();
		// The toggle is cleared on every Initialize, so OnOK does nothing until the player checks
		// it again.
		toggle.value = false;
		crystalIcon.SetActive(!isMoney);
		moneyIcon.SetActive(isMoney);
	}

	public void OnOK()
	{
		if (!toggle.value) return;
		if (onOK != null) onOK();
	}
}
