/*
 * Shows a cut-in window for one calendar login-bonus reward and grants that reward when the window
 * closes. Initialize stores the reward, opens the halftone behind the window, fills the ribbon,
 * icon and labels, and locks the UI until the window disappears. The icon setup resolves an asset
 * path and a display name for each reward category. Costume-pattern items get a spawned inventory
 * icon in place of a loaded sprite. Close reads the same reward to add it to the player and launch
 * a homing icon, so Initialize must run before Close.
 */
using UnityEngine;

using Model;



public class CalendarCutinWindow : WindowUI
{
	[SerializeField]
	private Prefab costumeItemIconPrefab;
    [SerializeField]
    private UILabel namelabel;
    [SerializeField]
    private UI2DSprite itemIcon;
    [SerializeField]
	private UISprite ribbonSprite;
	[SerializeField]
	private UILabel amountLabel;
	[SerializeField]
	private UILabel dayLabel;
	[SerializeField]
	private UILabel specialDayLabel;
	[SerializeField]
	private GameObject dayLabelContent;
	[SerializeField]
	private GameObject specialDayLabelContent;
	[SerializeField]
	private string cutinSe;

	/// <summary>
	/// The normal login bonus gets Ribbon1; any other bonus id gets Ribbon3.
	/// </summary>
	private const string normalRibbon = "Ribbon1";
	private const string specialRibbon = "Ribbon3";

	private OprLoginBonusReward reward;
	/// <summary>
	/// Spawned as a child of itemIcon for costume-pattern rewards. When it is non-null, that icon
	/// is shown in place of the sprite.
	/// </summary>
	private InventoryCostumeItem costumePartternItem;

	public void Initialize(OprLoginBonusReward reward)
	{
		this.reward = reward;

		// Sorting the halftone one below this window draws it behind the window.
		halftone.MainPanel.sortingOrder = this.MainPanel.sortingOrder - 1;
		halftone.Open();

		SetRibbonSprite ();
		SetIconSprite ();
		SetLabelContent ();

		// The matching Unlock is tied to OnDisappeared, so the lock lasts as long as the window.
		// Assigning OnDisappeared here replaces any earlier handler.
		SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Normal);
		OnDisappeared = () => 
		{
			SingletonBehaviour<UIManager>.Instance.Unlock();
		};

	}

	private void SetRibbonSprite()
	{
		// A reward counts as normal only when its bonus id equals the current normal login bonus
		// id; every other id is treated as special.
		if (Game.Opr.normalLoginBonus.id == reward.oprLoginBonusId)
		{
			ribbonSprite.spriteName = normalRibbon;
		}
		else
		{
			ribbonSprite.spriteName = specialRibbon;
		}
	}

	private void SetLabelContent()
	{
		// Uses the same normal-or-special test as the ribbon. Both branches format the same key
		// with reward.day but show it in different containers.
		if (Game.Opr.normalLoginBonus.id == reward.oprLoginBonusId)
		{
			dayLabel.text = Localization.Format("CalendarLoginBonus.Cutin", reward.day);
			dayLabelContent.SetActive(true);
			specialDayLabelContent.SetActive(false);
		}
		else
		{
			specialDayLabel.text = Localization.Format("CalendarLoginBonus.Cutin", reward.day);
			dayLabelContent.SetActive(false);
			specialDayLabelContent.SetActive(true);
		}
	}

    private void SetIconSprite()
    {
        string path = string.Empty;
		// Removes a pattern icon left from an earlier call, so children do not pile up under
		// itemIcon.
		if (costumePartternItem != null) {
			Util.DeleteAllChildren (itemIcon.transform);
			costumePartternItem = null;
		}

		switch (reward.rewardCategory)
        {
            case OprLoginBonusReward.Category.Money:
				path = "Icons/Item/Coin_0000";
				namelabel.text = Localization.Get("LoginBonusRewardItem.ItemName.Coin");
                break;
            case OprLoginBonusReward.Category.Crystal:
				path = "Icons/Item/Crystal_0000";
				namelabel.text = Localization.Get("LoginBonusRewardItem.ItemName.Crystal");
                break;
            case OprLoginBonusReward.Category.Item:
				// Item rewards need mstItemId to hold a value; reading Value on an empty nullable
				// throws InvalidOperationException.
				var mstItem = Model.MstItem.FindById(reward.mstItemId.Value);
				path = mstItem.ImagePath;
				namelabel.text = mstItem.Name;

				if(mstItem.IsCostumePattern)
				{
					// The spawned icon shows the user's owned costume for this pattern. Its gender
					// icon sits at itemIcon's depth and its main icon sits one above.
					costumePartternItem = Util.InstantiateTo<InventoryCostumeItem>(itemIcon.gameObject, costumeItemIconPrefab);
					var mstCostume = Model.MstCostume.FindByPatternID(mstItem.Id);		
					var costumes = Game.User.Costumes;
					var userCostume = costumes.FindByMstCostume(mstCostume);
					costumePartternItem.Initialize(userCostume);
					costumePartternItem.GenderIconDepth = itemIcon.depth;
					costumePartternItem.IconDepth = itemIcon.depth+1;

				}
                break;
            case OprLoginBonusReward.Category.DecorationFacility:
				var mstShop = Model.MstShop.FindByFacilityID(reward.mstDecorationFacilityId.Value);
				path = mstShop.ImagePath;
				namelabel.text = mstShop.Name;
                break;
            case OprLoginBonusReward.Category.Costume:
				var rewardCostume = Game.Mst.Costumes.FetchById(reward.mstCostumeId.Value);
				var mstCostumeColor = Game.Mst.CostumeColors.FetchById(reward.mstCostumeColorId.Value);
				path = rewardCostume.ThumbnailPath(mstCostumeColor);
				namelabel.text = rewardCostume.Name;
                break;
            default:
                // Any category without a case throws here, and also in Close.
                throw new System.Exception("Category not found.");
        }
		// For a pattern item, the sprite is hidden and the sound plays at once. The method then
		// returns before any asset load or amount text.
		if (costumePartternItem != null) {
			itemIcon.enabled = false;
			SingletonBehaviour<SoundManager>.Instance.PlaySound (cutinSe);
			return;
		}
		// The sprite loads asynchronously. The callback checks itemIcon because the window may
		// already be gone. The cut-in sound waits for the sprite to arrive.
		SingletonBehaviour<AssetManager>.Instance.Get<Sprite> (path, sprite => {
			if (itemIcon != null) {
				itemIcon.sprite2D = sprite;
			}
			SingletonBehaviour<SoundManager>.Instance.PlaySound (cutinSe);
		});

		// An amount of 0 or 1 shows no number; an amount of 5 shows "5".
		if(reward.amount <= 1) {
			amountLabel.text = string.Empty;
		}
		else {
			amountLabel.text = reward.amount.ToString();
		}
    }
	public override void Close(bool animation)
	{
		// The reward is granted only after the base close runs. Money is added to the user
		// directly here; the other categories go through helpers that return the homing icon.
		base.Close(animation);
		HomingIcon icon = null;
		switch(reward.rewardCategory) {
		case OprLoginBonusReward.Category.Money:
			icon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingMoneyIcon(Vector3.zero, reward.amount);
			Game.User.Money += reward.amount;
			break;
		case OprLoginBonusReward.Category.Crystal:
			icon = IngameController.Instance.ObtainCrystalWithHomingIcon(reward.amount, Vector3.zero);
			break;
		case OprLoginBonusReward.Category.Item:
			var mstItem = Model.MstItem.FindById(reward.mstItemId.Value);   
			if(mstItem.IsCostumePattern) {
				icon = IngameController.Instance.ObtainCostumePatternWithHomingIcon(mstItem, reward.amount, Vector3.zero);
			}
			else {
				icon = IngameController.Instance.ObtainItemWithHomingIcon (mstItem, reward.amount, Vector3.zero);
			}
			break;
		case OprLoginBonusReward.Category.DecorationFacility:
			var mstShop = Model.MstShop.FindByFacilityID(reward.mstDecorationFacilityId.Value);
			icon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingDecorationIcon(Vector3.zero, mstShop.ImagePath, reward.amount);
			SingletonBehaviour<FacilityManager>.Instance.AddPresentDecoration(mstShop.Id, reward.amount);
			ShopStorage.Record (mstShop);
			break;
		case OprLoginBonusReward.Category.Costume:
			var rewardCostume = Game.Mst.Costumes.FetchById(reward.mstCostumeId.Value);
			var mstColor = Game.Mst.CostumeColors.FetchById(reward.mstCostumeColorId.Value);
			icon = IngameController.Instance.ObtainCostumeWithHomingIcon(rewardCostume, mstColor, reward.amount, Vector3.zero);
			break;
		default:
			throw new System.Exception ("Category not found.");
		}
		// Puts the homing icon's facility panel one depth above this window's main panel, so it
		// draws in front.
		if(icon!=null && icon.FacilityPanel!=null) {
			icon.FacilityPanel.depth = mainPanel.depth + 1;
		}
	}

}
