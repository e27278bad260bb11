/*
 * Detail panel where the player sets quantity and unit price before exhibiting. UpdateView loads
 * limits and defaults from the product master, the plus and minus handlers step the values by
 * press duration within those limits, and SellPrice reports unit price times quantity.
 */
using UnityEngine;

public class KioskItemSelectDetails : MonoBehaviour
{

	[SerializeField]
	UI2DSprite detailIcon;
	[SerializeField]
	UILabel numLabel;
	[SerializeField]
	UILabel moneyLabel;
	[SerializeField]
	UILabel moneyNoticeLabel;
	[SerializeField]
	UIButton moneyMinusButton;
	[SerializeField]
	UIButton moneyPlusButton;

	#region property

	string detailIconName;
	int itemCount;

	int minMoney;
	int maxMoney;

	int numCount;
	int price;

	public int NumCount {
		get {
			return this.numCount;
		}
	}

	/// <summary>
	/// E.g. a unit price of 30 with 4 pieces gives 120.
	/// </summary>
	public int SellPrice {
		get {
			return price * this.numCount;
		}
	}

	#endregion

	#region public method

	public void UpdateView(int itemCount, Model.MstProduct product, string iconName)
	{
		this.itemCount = itemCount;
		// Starts at half the owned count, rounded down and clamped to the exhibition bounds;
		// owning 9 starts at 4 if that lies within them.
		this.numCount = Mathf.Clamp(itemCount/2, KioskProductModel.ExhibitionItemAmountMin, KioskProductModel.ExhibitionItemAmountMax);
		this.minMoney = product.KioskMinMoney;
		this.maxMoney = product.KioskMaxMoney;
		this.detailIconName = iconName;
		this.price = product.KioskDefaultMoney;

		if (product.IsCostume) {
			CostumeIconLoad ();
		} else {
			iconLoad ();
		}

		// Price buttons work only for products marked sellable; otherwise the notice label shows
		// and the price stays at the default.
		SetMoneyEnable(product.KioskSellStyle == KioskSellStyle.Sellable);

		UpdateTextView ();
	}

	void SetMoneyEnable(bool active)
	{
		moneyNoticeLabel.gameObject.SetActive(!active);
		moneyMinusButton.isEnabled = active;
		moneyPlusButton.isEnabled = active;
	}

	void iconLoad()
	{
		detailIcon.gameObject.SetActive (true);

		SingletonBehaviour<AssetManager>.Instance.Get<Sprite> (this.detailIconName, s => {
			this.detailIcon.sprite2D = s;
		});
	}

	void CostumeIconLoad()
	{
		detailIcon.gameObject.SetActive (true);
		SingletonBehaviour<AssetManager>.Instance.Get<Sprite> (this.detailIconName, sprite => {
			// The null checks keep the old sprite when loading fails or the icon name has been
			// cleared.
			if (sprite != null && this.detailIconName != null) {
				this.detailIcon.sprite2D = sprite;
			}
		});
	}

	void UpdateTextView()
	{
		numLabel.text = "[000000]" + this.numCount + "[-]";
		moneyLabel.text = "[000000]" + (this.price * this.numCount) + "[-]";
	}

	/// <summary>
	/// Zeroing itemCount and the money limits makes the plus handlers do nothing until UpdateView
	/// runs again.
	/// </summary>
	public void ResetView()
	{
		numCount = 0;
		minMoney = 0;
		maxMoney = 0;
		detailIconName = string.Empty;
		itemCount = 0;
		price = 0;

		UpdateTextView();
		detailIcon.gameObject.SetActive (false);
	}

	public void OnTapPlusAmountButton(float pressedTime)
	{
		// Owning 5 with 4 set and a 3-second press adds 10, giving 14, which is capped to 5 if the
		// exhibition maximum allows 5.
		if(numCount < itemCount 
			&& numCount < KioskProductModel.ExhibitionItemAmountMax)
		{
			numCount += TimeToAmount(pressedTime);

			var max = Mathf.Min(itemCount, KioskProductModel.ExhibitionItemAmountMax);
			if (numCount > max) {
				numCount = max;
			}
			UpdateTextView();
		}
	}

	public void OnTapMinusAmountButton(float pressedTime)
	{
		// Only runs while above 1; one large step is held at the exhibition minimum.
		if(this.numCount > 1)
		{
			numCount -= TimeToAmount(pressedTime);
			if (numCount < KioskProductModel.ExhibitionItemAmountMin) {
				numCount = KioskProductModel.ExhibitionItemAmountMin;
			}
			UpdateTextView();
		}
	}

	public void OnTapPlusMoneyButton(float pressedTime)
	{
		// Steps the price by press duration and caps it at the product maximum; the minus handler
		// floors it at the minimum in the same way.
		if(this.price < this.maxMoney)
		{
			price += TimeToAmount(pressedTime);
			if (price > maxMoney) {
				price = maxMoney;
			}
			UpdateTextView();
		}
	}

	public void OnTapMinusMoneyButton(float pressedTime)
	{
		if(this.price > this.minMoney)
		{
			price -= TimeToAmount(pressedTime);
			if (price < minMoney) {
				price = minMoney;
			}
			UpdateTextView();
		}
	}

	/// <summary>
	/// A press longer than 7 seconds steps by 100, one longer than 2 seconds by 10, and anything
	/// shorter by 1.
	/// </summary>
	int TimeToAmount(float time)
    {
	    if (time > 7.0f)
	        return 100;

        if (time > 2.0f)
            return 10;

        return 1;
	}

	#endregion
}
