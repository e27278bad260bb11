/*
 * Renders one login-bonus reward as an icon with an amount, as an enabled variant and an optional
 * disabled variant. Initialize picks a setter by reward category. The setter resolves the sprite
 * path and the display name; then the variants are toggled and the amount is written. Sprites load
 * asynchronously through AssetManager. Costume-pattern items instead spawn InventoryCostumeItem
 * icons under each variant's sprite. These are kept in patternIconList, so SetItemActive toggles
 * them together with the variant objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoginBonusRewardItem : MonoBehaviour
{
    [SerializeField]
    private GameObject enableItem;
    [SerializeField]
    private GameObject disableItem;
    [SerializeField]
    private UI2DSprite itemIcon;
    [SerializeField]
    private UILabel amountlabel;
    [SerializeField]
    private UI2DSprite disableItemIcon;
    [SerializeField]
    private UILabel disableAmountlabel;
    [SerializeField]
    private Prefab patternIconPrefab;

    private const string AssetCoinPath = "Icons/Item/Coin_0000";
    private const string AssetCrystalPath = "Icons/Item/Crystal_0000";
    /// <summary>
    /// Depths for spawned pattern icons, with the gender icon drawn below the main icon.
    /// </summary>
    private const int IconDepth = 630;
    private const int GenderIconDepth = 620;

    /// <summary>
    /// The enabled-side pattern icon is added to patternIconList first. The disabled-side icon is
    /// added second, and only when disableItemIcon exists.
    /// </summary>
    private const int EnablePatternIconIndex = 0;
    private const int DisablePatternIconIndex = 1;

    /// <summary>
    /// Null until a category setter runs; an unknown category leaves it unchanged.
    /// </summary>
    private string itemName;

    private List<InventoryCostumeItem> patternIconList = new List<InventoryCostumeItem>();

    //-----------------------------------------------------------------------------
    // Properties

    public string ItemName { get { return itemName; } }

    //-----------------------------------------------------------------------------
    // Methods

    public void Initialize(Model.LoginBonusRewardBase rwd, bool isActive = true)
    {
        // With the default isActive of true, the enabled variant is shown.
        Initialize(rwd.RewardCategory, rwd.RewardId, rwd.RewardSubId, rwd.Amount, isActive);
    }

    private void Initialize(Model.LoginBonusRewardCategory category, int? rewardId, int? rewardSubId, int amount, bool isActive)
    {
        switch (category)
        {
            case Model.LoginBonusRewardCategory.Money:
                SetMoneyIcon();
                break;
            case Model.LoginBonusRewardCategory.Crystal:
                SetCrystalIcon();
                break;
            case Model.LoginBonusRewardCategory.Item:
                // Item, Facility and Costume need rewardId to hold a value. Costume also reads
                // rewardSubId as the color id.
                SetItemIcon(rewardId.Value);
                break;
            case Model.LoginBonusRewardCategory.Facility:
                SetDecorationIcon(rewardId.Value);
                break;
            case Model.LoginBonusRewardCategory.Costume:
                var mstCostume = Game.Mst.Costumes.FetchById(rewardId.Value);
                var mstColor = Game.Mst.CostumeColors.FetchById(rewardSubId.Value);
                SetCostumeItem(mstCostume, mstColor);
                break;
            default:
                // An unknown category only logs. The active state and amount are still applied,
                // leaving the icon empty.
                Debug.Log("Category not found.");
                break;
        }

        SetItemActive(isActive);

        // Pattern items write the amount as well, but SetPatternSprite has already hidden these
        // labels.
        amountlabel.text = amount.ToString();
        if (disableAmountlabel != null)
        {
            disableAmountlabel.text = amount.ToString();
        }
    }

    public void SetItemActive(bool isActive)
    {
        // Pattern icons follow the variant objects. For example, isActive false shows the index 1
        // icon and hides the index 0 icon, when both exist.
        if(patternIconList.Count > 0) {
            patternIconList[EnablePatternIconIndex].gameObject.SetActive(isActive);
            if(patternIconList.Count > DisablePatternIconIndex) {
                patternIconList[DisablePatternIconIndex].gameObject.SetActive(!isActive);
            }
        }

        enableItem.SetActive(isActive);
        // The disabled variant is optional; without it, only the enabled object is toggled.
        if (disableItem != null)
        {
            disableItem.SetActive(!isActive);
        }
    }

    private void SetMoneyIcon()
    {
        SetItemSprite(AssetCoinPath);
        itemName = Localization.Get("LoginBonusRewardItem.ItemName.Coin");
    }

    private void SetCrystalIcon()
    {
        SetItemSprite(AssetCrystalPath);
        itemName = Localization.Get("LoginBonusRewardItem.ItemName.Crystal");
    }

    private void SetItemIcon(int mstItemId)
    {
        var mstItem = Model.MstItem.FindById(mstItemId);
        if(mstItem.IsCostumePattern) {
            SetPatternSprite(mstItem.Id);
        }
        else {
            SetItemSprite(mstItem.ImagePath);
        }
        itemName = mstItem.Name;
    }

    private void SetDecorationIcon(int mstDecorationFacilityId)
    {
        var mstShop = Model.MstShop.FindByFacilityID(mstDecorationFacilityId);
        SetItemSprite(mstShop.ImagePath);
        itemName = mstShop.Name;
    }

    private void SetCostumeItem(Model.MstCostume mstCostume, Model.MstCostumeColor mstColor)
    {
        var path = mstCostume.ThumbnailPath(mstColor); 
        SetItemSprite(path);
        itemName = mstCostume.Name;
    }

    private void SetItemSprite(string path)
    {
        // The loaded sprite goes to both variants, so they always show the same image.
        SingletonBehaviour<AssetManager>.Instance.Get<UnityEngine.Sprite>(path
                , sprite =>
                {
                    itemIcon.sprite2D = sprite;
                    if (disableItemIcon != null)
                    {
                        disableItemIcon.sprite2D = sprite;
                    }
                });
    }

    private void SetPatternSprite(int costumePatternId) {
        // The spawned icon replaces both the sprite and the amount label on this variant.
        itemIcon.sprite2D = null;
        amountlabel.gameObject.SetActive(false);

        List<GameObject> patternList = new List<GameObject>();
        var enableItemModel = Util.InstantiateTo<InventoryCostumeItem>(itemIcon.gameObject, patternIconPrefab);
        enableItemModel.IconColor = itemIcon.color;
        enableItemModel.GenderIconColor = itemIcon.color;
        patternList.Add(enableItemModel.gameObject);

        if (disableItemIcon != null)
        {
            disableItemIcon.sprite2D = null;
            disableAmountlabel.gameObject.SetActive(false);
            var disableItemModel = Util.InstantiateTo<InventoryCostumeItem>(disableItemIcon.gameObject, patternIconPrefab);
            disableItemModel.IconColor = disableItemIcon.color;
            disableItemModel.GenderIconColor = disableItemIcon.color;
            patternList.Add(disableItemModel.gameObject);
        }

        // Both icons show the master costume found by pattern id, with their own amount labels
        // turned off.
        var mstCostume = Model.MstCostume.FindByPatternID(costumePatternId);
        foreach(var obj in patternList) {
            InventoryCostumeItem item = obj.GetComponent<InventoryCostumeItem>();
            item.Initialize(new CostumeItemModel(mstCostume));
            item.IconDepth = IconDepth;
            item.GenderIconDepth = GenderIconDepth;
            item.EnabledAmountLabel = false;

            // Appending in creation order gives the enabled icon index 0 and the disabled icon
            // index 1.
            patternIconList.Add(item);
        }
    }
}
