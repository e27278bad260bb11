/*
 * Refreshes one catalog cell of the shop. It counts how many of the entry's facility the user owns
 * and holds in stock, then sets the icon's purchase state, the stock label, the action icon and
 * the new badge. UpdateVisual returns whether the new badge ended up shown.
 */
using UniLinq;
using UnityEngine;

public class ShopCatalogContent : ShopContent
{
	[SerializeField] private GameObject newIcon = null;

	public override bool UpdateVisual()
	{
		int haveAmount = 0;
		int stockAmount = 0;

		var editTarget = IngameController.Layout.EditTarget;
		bool isEditing = (editTarget != null);
		if (this.mstShop == null)
		{
			return false;
		}
		// Animals are counted by summed slot capacity rather than by facility count, and
		// stockAmount stays 0 for them, so the stock branches below never enable an animal.
		if (this.mstShop.Category == Model.MstShop.Categories.Animal)
		{
			var faclities = Game.User.Facilities.FindAll(f => f.mstFacilityId == this.mstShop.PurchasableId);
			haveAmount = faclities.Sum(f => f.Capacity);
		}
		else
		{
			haveAmount = Game.User.AmountOfHavingFacility(this.mstShop.PurchasableId);
			if (isEditing)
			{
				stockAmount = editTarget.FindStocks(this.mstShop.PurchasableId).Count;
			}
			else
			{
				stockAmount = Game.User.StoredFacilities.AmountOfFacility(this.mstShop.PurchasableId);
			}
		}

		var user = Game.User;

		// Outside the tutorial a gift is enabled only by stock, and anything else by being
		// purchasable now or by stock. During the tutorial the purchase state is left untouched
		// here.
		if (!SingletonBehaviour<TutorialManager>.Instance.InTutorial)
		{
			if (mstShop.IsGift)
			{
				if (stockAmount > 0)
				{
					this.SetPurchaseActive(true);
				}
				else
				{
					this.SetPurchaseActive(false);
				}
			}
			else if (mstShop.IsAvailable() && mstShop.CanPurchase(user.Level, haveAmount))
			{
				this.SetPurchaseActive(true);
			}
			else if (stockAmount > 0)
			{
				this.SetPurchaseActive(true);
			}
			else
			{
				this.SetPurchaseActive(false);
			}
		}
		numLabel.text = string.Format("{0}", stockAmount);
		actionIcon.SetActive(this.mstShop.Playable);

		// 編集中で装飾じゃないアイテムの場合、在庫が無ければ非アクティブに。
		if (isEditing && !this.mstShop.IsDecoration && stockAmount == 0)
		{
			SetPurchaseActive(false);
		}

		return this.SetNewSprite();
	}

	private bool SetNewSprite()
	{
		newIcon.SetActive(ShopStorage.ShouldShowNewIcon(mstShop));
		return newIcon.activeSelf;
	}
}
