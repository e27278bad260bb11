/*
 * Refreshes one detailed shop row: title, time-limit text, description, owned-out-of-allowed
 * count, price or stock area, edit-mode stock badge, purchase state and new badge. Owned and
 * stocked counts are gathered first, and every later section reads them. UpdateVisual returns
 * whether the new badge is shown.
 */
using UniLinq;
using UnityEngine;

public class ShopDetailContent : ShopContent
{
	[SerializeField] private UILabel titleLabel = null;
	[SerializeField] private UILabel detailLabel = null;
	[SerializeField] private UILabel payNumLabel = null;
	[SerializeField] private UILabel limitedTimeLabel = null;
	[SerializeField] private UISprite moneySprite = null;
	[SerializeField] private UISprite chargeSprite = null;
	[SerializeField] private UISprite unsetSprite = null;
	[SerializeField] private GameObject newIcon = null;
	[SerializeField] private GameObject countIcon = null;

	public override bool UpdateVisual()
	{
		int haveAmount = 0;
		int stockAmount = 0;

		var editTarget = IngameController.Layout.EditTarget;
		bool isEditing = (editTarget != null);

		// Animals are titled by their slot configuration and counted by summed capacity.
		// stockAmount stays 0 for them, so the stock branches below do not apply.
		if (this.mstShop.Category == Model.MstShop.Categories.Animal)
		{
			titleLabel.text = this.mstFacility.SlotConfig.name;
			var faclities = Game.User.Facilities.FindAll(f => f.mstFacilityId == this.mstShop.PurchasableId);
			haveAmount = faclities.Sum(f => f.Capacity);
		}
		else
		{
			titleLabel.text = this.mstFacility.Name;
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

		if (this.mstShop.IsLimitedByTime() && this.mstShop.IsAvailable() && this.mstShop.EndAt != null)
		{
			// Builds prefix, month/day and suffix; an end date of March 5 gives the prefix, then
			// 3/5, then the suffix.
			this.limitedTimeLabel.text =
				Localization.Get("Shop.LimitedTime") +
				this.mstShop.EndAt.Value.Month +
				"/" +
				this.mstShop.EndAt.Value.Day +
				Localization.Get("Shop.LimitedTime.HowLong");
		}
		else
		{
			this.limitedTimeLabel.text = string.Empty;
		}

		var user = Game.User;

		// Outside the tutorial a gift is enabled only by stock, and anything else by being
		// purchasable at the user's level and owned count, or by stock. In the tutorial the state
		// is left as it was.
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

		int availableNum = this.mstShop.AllowedAmount(user.Level);
		string description = this.mstShop.Description;
		// Once the owned count reaches what the current level allows, the first config whose
		// required level is above the user's is used. If the user has reached that config's
		// display level, the description becomes a notice naming its required level.
		if (haveAmount >= availableNum)
		{
			var releaseRankConfig = this.mstShop.Configs.Find(c => c.RequiredLevel > Game.User.Level);
			if (releaseRankConfig != null && Game.User.Level >= releaseRankConfig.DisplayLevel)
			{
				var notFinishedConfig = releaseRankConfig;
				description = Localization.Format("ShopContent.NoticeOfReleaseRank", notFinishedConfig.RequiredLevel);
			}
		}
		detailLabel.text = description;
		// int.MaxValue means no limit, so no count is shown; otherwise, for example, 2 owned of 5
		// allowed shows 2/5.
		if (availableNum == int.MaxValue)
		{
			numLabel.text = string.Empty;
		}
		else
		{
			numLabel.text = string.Format("{0}/{1}", haveAmount, availableNum);
		}

		// Stock takes precedence over sale status and price, and prices are looked up for the
		// current owned count.
		if (stockAmount != 0)
		{
			this.payNumLabel.text = Localization.Format("ShopContent.Stock", stockAmount);
			this.chargeSprite.gameObject.SetActive(false);
			this.moneySprite.gameObject.SetActive(false);
			this.unsetSprite.gameObject.SetActive(true);
		}
		else if (mstShop.IsGift || !this.mstShop.IsAvailable())
		{
			this.payNumLabel.text = Localization.Format("ShopContent.NotForSale", stockAmount);
			this.chargeSprite.gameObject.SetActive(false);
			this.moneySprite.gameObject.SetActive(false);
			this.unsetSprite.gameObject.SetActive(true);
		}
		else if (this.mstShop.IsCrystalOnly(haveAmount))
		{
			this.payNumLabel.text = this.mstShop.Crystal(haveAmount).ToString();
			this.chargeSprite.gameObject.SetActive(true);
			this.moneySprite.gameObject.SetActive(false);
			this.unsetSprite.gameObject.SetActive(false);
		}
		else
		{
			this.payNumLabel.text = this.mstShop.Price(haveAmount).ToString();
			this.chargeSprite.gameObject.SetActive(false);
			this.moneySprite.gameObject.SetActive(true);
			this.unsetSprite.gameObject.SetActive(false);
		}

		actionIcon.SetActive(mstShop.Playable);

		if (IngameController.Layout.EditTarget != null && !mstShop.IsDecoration)
		{
			var stocks = IngameController.Layout.EditTarget.FindStocks(this.mstFacility.Id);
			if (stocks.Count > 0)
			{
				countIcon.SetActive(true);
				// Counts of 100 or more show as 99+, so 150 shows 99+ and 99 shows 99.
				countIcon.GetComponentInChildren<UILabel>().text = stocks.Count < 100 ? stocks.Count.ToString() : "99+";
			}
			else
			{
				countIcon.SetActive(false);
			}
		}
		else
		{
			countIcon.SetActive(false);
		}

		// 編集中で装飾じゃないアイテムの場合、在庫が無ければ非アクティブに。
		if (isEditing && !this.mstShop.IsDecoration && stockAmount == 0)
		{
			SetPurchaseActive(false);
		}

		bool showNew = SetNewSprite();

		return showNew;
	}

	private bool SetNewSprite()
	{
		newIcon.SetActive(ShopStorage.ShouldShowNewIcon(mstShop));
		return newIcon.activeSelf;
	}
}
