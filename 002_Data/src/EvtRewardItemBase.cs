/*
 * Base for one event reward entry that fills the shared name, description, amount and icon widgets
 * for an item, decoration, coin or crystal reward. Costume-pattern items show an inventory costume
 * icon under costumeItemPos instead of the loaded sprite, and tapping them can show a selection
 * frame. Every other setter hides that icon and clears costumeItem, so taps no longer toggle the
 * frame. Update closes the frame once the entry drifts on screen from where it was tapped, and a
 * drag or long press closes it as well.
 */
using Model;
using UnityEngine;

public abstract class EvtRewardItemBase : MonoBehaviour
{
	const string coinNameKey = "EvtRewardItem.Coin";
	const string crystalNameKey = "EvtRewardItem.Crystal";
	const string itemIconName = "PresentIcon_Item";
	const string moneyIconName = "PresentIcon_Money";
	const string crystalIconName = "PresentIcon_Diamond";
	const string decorationconName = "PresentIcon_DecoObject";
	const string patternName = "PresentIcon_Costume";
	
	[SerializeField] UILabel nameLabel;
	[SerializeField] UILabel infoLabel;
	[SerializeField] UILabel amountLabel;
	[SerializeField] UISprite iconSprite;
	[SerializeField] UISprite selectFrameSprite;
	[SerializeField] UI2DSprite itemSprite;
	[SerializeField] Prefab costumeIconPrefab;
    [SerializeField] GameObject costumeItemPos;

	InventoryCostumeItem costumeItem;
	bool isSelectingCostume;
	Vector3 tapPosition = Vector3.zero;
	SpriteIconLoader iconLoader;

    /// <summary>
    /// Screen distance the entry may move from its tap position before the selection frame closes;
    /// 20 by default.
    /// </summary>
    public float autoCloseThreshold = 20f;

	void Update()
	{
		// The component's enabled flag is set only for costume patterns, so the drift check runs
		// just for those; ToggleSelectIcon shows the frame by activating its GameObject instead.
		if(!selectFrameSprite.enabled) { return; }

		var currentTapPosition = UIManager.WorldToScreenPoint(transform.position);
		var distance = Vector3.Distance(currentTapPosition, tapPosition);

		if(distance > autoCloseThreshold)
		{
			HideSelectIcon();
		}
	}

	protected void CreateCostumeItem(int costumePatternId)
	{
        costumeItemPos.SetActive(true);

	    // An existing icon is reused, including an inactive one left under costumeItemPos by an
	    // earlier costume reward; the prefab is instantiated only when none is found.
	    if(costumeItem == null)
	    {
	        costumeItem = costumeItemPos.GetComponentInChildren<InventoryCostumeItem>(true);
	    }

	    if(costumeItem == null)
	    {
	        costumeItem = Util.InstantiateTo<InventoryCostumeItem> (costumeItemPos, costumeIconPrefab);
	    }

		var costume = MstCostume.FindByPatternID(costumePatternId);
        var costumeItemModel = Game.User.Costumes.FindByMstCostume(costume);

        costumeItem.Initialize(costumeItemModel);

		costumeItem.EnabledAmountLabel = false;
		costumeItem.GenderIconDepth = 300;
	}

	protected void SetDecorationIcon(int mstDecorationFacilityId, int amount)
	{
		MstShop shop = MstShop.FindByFacilityID (mstDecorationFacilityId);

		nameLabel.text = shop.Name;
		
		SetItemSprite(shop.ImagePath);
		itemSprite.enabled = true;
		selectFrameSprite.enabled = false;
		costumeItem = null;

		iconSprite.spriteName = decorationconName;

		infoLabel.text = shop.Description;
		amountLabel.text = amount.ToString ();
	}

	protected void SetItemIcon(int mstItemId, int amount)
	{
        MstItem mstItem = MstItem.FindById (mstItemId);

        nameLabel.text = mstItem.Name;

		bool isCostumePattern = mstItem.IsCostumePattern;
        iconSprite.spriteName = isCostumePattern ? patternName : itemIconName;

        infoLabel.text = mstItem.Description;
        amountLabel.text = amount.ToString ();

		if(isCostumePattern)
		{
            // The item's own id is passed as the costume pattern id.
            CreateCostumeItem(mstItem.Id);

			itemSprite.enabled = false;
			selectFrameSprite.enabled = true;
		}
		else
		{
			SetItemSprite(mstItem.ImagePath);
			itemSprite.enabled = true;
			selectFrameSprite.enabled = false;
			costumeItem = null;
		}
	}

	protected void SetMoneyIcon(int money)
	{
		nameLabel.text = Localization.Get (coinNameKey);
		
		SetItemSprite("Icons/Item/Coin_0000");
		itemSprite.enabled = true;
		selectFrameSprite.enabled = false;
		costumeItem = null;

		iconSprite.spriteName = moneyIconName;

		infoLabel.text = string.Empty;
		amountLabel.text = money.ToString ();
	}

	protected void SetCrystalIcon(int crystal)
	{
		itemSprite.enabled = true;
		selectFrameSprite.enabled = false;
		costumeItem = null;

		nameLabel.text = Localization.Get (crystalNameKey);
		SetItemSprite("Icons/Item/Crystal_0000");
		iconSprite.spriteName = crystalIconName;
		infoLabel.text = string.Empty;
		amountLabel.text = crystal.ToString ();
	}

    protected void SetItemSprite(string path)
    {
        costumeItemPos.SetActive(false);

        if(iconLoader == null)
        {
			iconLoader = new SpriteIconLoader(itemSprite, SpriteIconLoader.LoadingIconType.Mini);
        }

		iconLoader.Load(path);
    }

	/// <summary>
	/// Without a costume icon the flag keeps its value, so a tap only reapplies the current frame
	/// state (hidden after HideSelectIcon).
	/// </summary>
	void ToggleSelectIcon()
	{
		if(costumeItem != null)
		{
			isSelectingCostume = !isSelectingCostume;
		}

        selectFrameSprite.gameObject.SetActive(isSelectingCostume);
	}

	public void HideSelectIcon()
	{
		isSelectingCostume = false;
        selectFrameSprite.gameObject.SetActive(isSelectingCostume);
	}

	protected virtual void OnSelfClick()
	{
		// Saved so Update can measure how far the entry moves after this tap.
		tapPosition = UIManager.WorldToScreenPoint(transform.position);

		ToggleSelectIcon();
	}

	protected virtual void OnSelfPressUp()
	{}

	protected virtual void OnSelfDrag()
	{
		HideSelectIcon();
	}

	protected virtual void OnSelfLongPress()
	{
		HideSelectIcon();
	}
}
