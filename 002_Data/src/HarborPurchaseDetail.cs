/*
 * Shows the detail pane for the costume tile picked in the harbor list: its name, two skill lines,
 * its rarity, and one material row per recipe ingredient with owned versus needed amounts.
 * SelectItem stores the tile and rebuilds everything through CheckItem, which first calls
 * ClearItem so rows from a previous selection are deleted. ClearItem alone resets the pane to the
 * placeholder title with the skill lines hidden. Each label helper looks up the costume and recipe
 * again from the pattern item id.
 */
using UnityEngine;

public class HarborPurchaseDetail : MonoBehaviour
{
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel requirementSkillLabel;
    [SerializeField] private UILabel avatarFamilySkillLabel;
    [SerializeField] private UILabel dressCodeLabel;
    [SerializeField] private UIGrid grid;
    [SerializeField] private Prefab materialPrefab;
    [SerializeField] private GameObject skillLabels;

    private HarborItem harborItem;

    /// <summary>
    /// Reads through the stored tile, so it is valid only after SelectItem.
    /// </summary>
    private CostumePatternLineupModel Model
    {
        get
        {
            return harborItem.Model;
        }
    }
    void Start()
    {
        ClearItem();
    }

    /// <summary>
    /// 外部から選択したアイテム情報を受け取り、表示させる
    /// </summary>
    public void SelectItem(HarborItem harborItem)
    {
        this.harborItem = harborItem;
        CheckItem();
    }

    /// <summary>
    /// アイテムの選択を全て解除し表示を消す
    /// </summary>
    public void ClearItem()
    {
        titleLabel.text = Localization.Get("HarborWindow.Detail.TitleLabel");
        skillLabels.SetActive(false);
        Util.DeleteAllChildren(grid.transform);
    }

    /// <summary>
    /// アイテムが選択された時アイテム詳細欄に情報を表示させる
    /// </summary>
    void CheckItem()
    {
        ClearItem();
        skillLabels.SetActive(true);

        int costumePatternItemId = Model.MstItem.Id;
        SetRequirementSkillLabel(costumePatternItemId);
        SetFamilySkillLabel(costumePatternItemId);
        SetDressCodeLabel(costumePatternItemId);

        titleLabel.text = Model.MstItem.Name;

        MstItemRecipe mstItemRecipe = Model.MstItemRecipe;
        ItemCollection items = Game.User.Items;

        foreach (Model.MstItemRecipeIngredient ingredient in mstItemRecipe.Ingredients)
        {
            MaterialItem materialItem = Util.InstantiateTo<MaterialItem>(grid.gameObject, materialPrefab);
            ItemModel itemModel = items.FindByMstID(ingredient.MstItemId);
            materialItem.Initialize(itemModel.Mst);
            int hasAmout = 0;
            // For this item id, the owned count comes from the user's Crystal value rather than
            // the inventory amount.
            if (itemModel.mstItemId == 10000) //もし所持品がクリスタルだったら
            {
                hasAmout = IngameController.Instance.User.Crystal;
            }
            else
            {
                hasAmout = itemModel.amount;
            }

            string colorCode;
            // NGUI colour tags mark each row: owning 3 of 5 gives "[FF0000]3[-]/5" in red, while
            // owning 5 of 5 gives green; the check mark uses the same comparison.
            if (hasAmout < ingredient.Amount)
            {
                colorCode = "[FF0000]";
            }
            else
            {
                colorCode = "[00FF00]";
            }
            materialItem.SetAmountLabelText(string.Format(colorCode + "{0}[-]/{1}", hasAmout, ingredient.Amount));

            materialItem.SetCheck(hasAmout >= ingredient.Amount);
        }

        grid.Reposition();
    }

    /// <summary>
    /// Writes the recipe's required skill and level to requirementSkillLabel; a required level of 0
    /// shows the "none" skill name, still followed by the level text.
    /// </summary>
    private void SetFamilySkillLabel(int costumePatternItemId)
    {
        Model.MstCostume mstCostume = global::Model.MstCostume.FindByPatternID(costumePatternItemId);
        MstItemRecipe mstItemRecipe = MstItemRecipe.FindByMstCostumeId(mstCostume.Id);
        Skill.Type type = mstItemRecipe.SkillType;

        string levelString = AvatarDecorator.SkillLevelText(mstItemRecipe.RequiredSkillLevel);
        string skillString = (mstItemRecipe.RequiredSkillLevel != 0) ? AvatarDecorator.SkillText(type) : Localization.Get("SkillName.None");

        requirementSkillLabel.text = skillString + levelString;
    }

    /// <summary>
    /// Writes the family's current level in the recipe's skill type, computed by
    /// FamilySkillCalculator over AvatarManager's collection, to avatarFamilySkillLabel. The text
    /// is red when the recipe's isSkillOk check fails for that collection and black otherwise.
    /// </summary>
    private void SetRequirementSkillLabel(int costumePatternItemId)
    {
        Model.MstCostume mstCostume = global::Model.MstCostume.FindByPatternID(costumePatternItemId);
        MstItemRecipe mstItemRecipe = MstItemRecipe.FindByMstCostumeId(mstCostume.Id);
        Skill.Type type = mstItemRecipe.SkillType;

        FamilySkillCalculator calculator = new FamilySkillCalculator(SingletonBehaviour<AvatarManager>.Instance.Collection);
        int levelValue = calculator[type];

        string levelString = AvatarDecorator.SkillLevelText(levelValue);
        string skillString = (levelValue != 0) ? AvatarDecorator.SkillText(type) : Localization.Get("SkillName.None");

        Color fontColor;
        fontColor = mstItemRecipe.isSkillOk(SingletonBehaviour<AvatarManager>.Instance.Collection) ? Color.black : Color.red;

        avatarFamilySkillLabel.text = skillString + levelString;
        avatarFamilySkillLabel.color = fontColor;
    }

    private void SetDressCodeLabel(int costumePatternItemId)
    {
        Model.MstCostume mstCostume = global::Model.MstCostume.FindByPatternID(costumePatternItemId);
        // The rarity is shown through its ToString form.
        dressCodeLabel.text = mstCostume.Rarity.ToString();
    }

}
