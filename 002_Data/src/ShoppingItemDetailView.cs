/*
 * Detail panel for buying an item or costume through an avatar. The chosen amount is capped by the
 * avatar's available workload, and Price is the product's kiosk unit price times that amount.
 * SetItem or SetCostume picks the target and resets the amount to the maximum, SetAvatar clamps it
 * down, and the plus and minus handlers step it; each refreshes labels and raises OnAmountChange.
 * Start must have run before UpdateSlider, since Start creates the slider.
 */
using UnityEngine;

public class ShoppingItemDetailView : MonoBehaviour
{
	public System.Action OnAmountChange;

	[SerializeField]
	private UIAvatarView avatarView;
	[SerializeField]
	private UILabel countLabel;

	[SerializeField]
	private UI2DSprite detailIcon;

	[SerializeField]
	private UILabel amountLabel;
	[SerializeField]
	private UILabel moneyLabel;
	[SerializeField]
	private UILabel timeLabel;

	[SerializeField]
	private UIButton plusButton;
	[SerializeField]
	private UIButton minusButton;

	[SerializeField]
	private GameObject sliderPos;
	[SerializeField]
	private Prefab avatarWorkEfficiencySliderPrefab;

	public Model.MstItem TargetItem { get { return targetItem; } }
	public Model.MstCostume TargetCostume { get { return targetCostume; } }
	public Model.MstProduct TargetProduct { get { return targetProduct; } }
	public Model.MstCostumeColor TargetColor { get { return targetColor; } }

	public int ItemAmount { get { return itemAmount; } }
	/// <summary>
	/// Total cost; for example, a unit price of 120 and an amount of 3 give 360.
	/// </summary>
	public int Price { get { return price * itemAmount; } }

	private AvatarWorkEfficiencySlider avatarWorkEfficiencySlider;

	private int itemAmount;
	private int price;

	private AvatarModel avatar;

	private Model.MstItem targetItem;
	private Model.MstCostume targetCostume;
	private Model.MstProduct targetProduct;
	private Model.MstCostumeColor targetColor;

	public int GetMaxAmount()
	{
		// Without an avatar the maximum is 0, so selecting a target before SetAvatar starts the
		// amount at 0.
		if (avatar == null) { return 0; }
		return avatar.AvailableWorkload();
	}

	public void SetAvatar(AvatarModel avatar)
	{
		this.avatar = avatar;
		// Only a larger amount is clamped, and a bigger new maximum leaves the amount as it was.
		// OnAmountChange fires only when clamping changed it.
		bool clamped = itemAmount > GetMaxAmount();
		if (clamped)
		{
			itemAmount = GetMaxAmount();
			UpdateAmountLabel();
			UpdateMoneyLabel();
		}
		UpdateAvatarDetail();
		if (clamped && OnAmountChange != null) { OnAmountChange(); }
	}

	public void SetItem(Model.MstItem mstItem)
	{
		this.targetItem = mstItem;
		// Item and costume targets exclude each other, so setting one clears the other.
		this.targetCostume = null;
		this.targetColor = null;
		if (mstItem != null)
		{
			this.targetProduct = Model.MstProduct.FindByMstItem(mstItem);
			this.itemAmount = GetMaxAmount();
			SetPrice();
		}
		else
		{
			this.itemAmount = 0;
			this.targetProduct = null;
		}
		UpdateDetail();
		UpdateAvatarCount();
		if (OnAmountChange != null) { OnAmountChange(); }
	}

	public void SetCostume(Model.MstCostume mstCostume, Model.MstCostumeColor mstColor)
	{
		this.targetCostume = mstCostume;
		this.targetColor = mstColor;
		this.targetItem = null;
		if (mstCostume != null)
		{
			this.targetProduct = Model.MstProduct.FindByMstCostume(mstCostume);
			this.itemAmount = GetMaxAmount();
			SetPrice();
		}
		else
		{
			this.itemAmount = 0;
			this.targetProduct = null;
		}
		UpdateDetail();
		UpdateAvatarCount();
		if (OnAmountChange != null) { OnAmountChange(); }
	}

	private void SetPrice()
	{
		if (targetProduct == null)
		{
			price = 0;
		}
		else
		{
			price = targetProduct.KioskDefaultMoney;
		}
	}

	private bool IsTargetSelected
	{
		get
		{
			// Selection is judged by the product lookup, so a target with no matching product
			// shows dashes and ignores the amount buttons.
			if (targetProduct == null) { return false; }
			return true;
		}
	}

	private void Start()
	{
		// The slider is created hidden and only shown by UpdateSlider.
		avatarWorkEfficiencySlider = avatarWorkEfficiencySliderPrefab.InstantiateTo<AvatarWorkEfficiencySlider>(sliderPos.transform);
		avatarWorkEfficiencySlider.Hide();

		UpdateDetail();
	}

	public void UpdateSlider()
	{
		avatarWorkEfficiencySlider.Show();
		// Without an avatar the slider shows no thumb and zero efficiency.
		if (avatar != null)
		{
			avatarWorkEfficiencySlider.SetThumb(true);
			avatarWorkEfficiencySlider.SetNGUIAvatar(avatarView.Control);
			avatarWorkEfficiencySlider.SetWorkEfficiency(avatar.ability.WorkEfficiency);
		}
		else
		{
			avatarWorkEfficiencySlider.SetThumb(false);
			avatarWorkEfficiencySlider.SetWorkEfficiency(0.0f);
		}
	}

	private void UpdateShoppingTime()
	{
		if (avatar == null) { return; }
		int timeSeconds = ShoppingCartModel.ShoppingTimeSec(this.avatar);
		timeLabel.text = GameTimeHelper.GetTimeText(timeSeconds, false, false);
	}

	private void UpdateAvatarCount()
	{
		if (avatar == null) { return; }
		// Shows the workload left after this purchase; for example, 5 available and 3 chosen shows
		// 2.
		countLabel.text = (avatar.AvailableWorkload() - itemAmount).ToString();
	}

	public void UpdateAvatarDetail()
	{
		avatarView.Load(avatar, null);
		UpdateShoppingTime();
		UpdateAvatarCount();
	}

	private void SetLabelWithColor(UILabel label, string str, Color color)
	{
		label.text = str;
		label.color = color;
	}

	private void UpdateMoneyLabel()
	{
		if (!IsTargetSelected)
		{
			SetLabelWithColor(moneyLabel, "-", Color.black);
		}
		else if (Game.User.IsEnoughMoney(this.Price))
		{
			SetLabelWithColor(moneyLabel, this.Price.ToString(), Color.black);
		}
		else
		{
			SetLabelWithColor(moneyLabel, this.Price.ToString(), Color.red);
		}
	}

	private void UpdateAmountLabel()
	{
		if (!IsTargetSelected)
		{
			SetLabelWithColor(amountLabel, "-", Color.black);
			return;
		}
		SetLabelWithColor(amountLabel, this.itemAmount.ToString(), Color.black);
	}

	private void UpdateIcon()
	{
		if (targetItem != null)
		{
			SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(targetItem.ImagePath, (Sprite s) =>
				{
					detailIcon.sprite2D = s;
				});
		}
		else if (targetCostume != null)
		{
			string path = targetCostume.ThumbnailPath(targetColor);
			SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(path, (Sprite s) =>
				{
					detailIcon.sprite2D = s;
				});
		}
		else
		{
			detailIcon.sprite2D = null;
		}
	}

	public void UpdateDetail()
	{
		UpdateAmountLabel();
		UpdateMoneyLabel();
		UpdateShoppingTime();
		UpdateIcon();
	}

	public void EnableAmountButtons(bool enable)
	{
		plusButton.isEnabled = enable;
		minusButton.isEnabled = enable;
	}

	public void OnTapPlusAmountButton(float pressedTime)
	{
		if (!IsTargetSelected) {return;}

		// Stepping stops at the avatar's current maximum, so at a maximum of 5 with 5 chosen a tap
		// changes nothing.
		if (itemAmount < GetMaxAmount())
		{
			++itemAmount;
			UpdateAmountLabel();
			UpdateMoneyLabel();
			UpdateAvatarCount();
			if (OnAmountChange != null) { OnAmountChange(); }
		}
	}

	public void OnTapMinusAmountButton(float pressedTime)
	{
		if (!IsTargetSelected) {return;}

		// The amount never steps below 1 here; it reaches 0 only when a target is cleared or the
		// maximum is 0.
		if (itemAmount > 1)
		{
			--itemAmount;
			UpdateAmountLabel();
			UpdateMoneyLabel();
			UpdateAvatarCount();
			if (OnAmountChange != null) { OnAmountChange(); }
		}
	}
}
