/*
 * Shows the details of the costume souvenir currently selected in the shop and reports whether it
 * can be bought. Initialize subscribes to the shared selection. A non-null souvenir fills the
 * title, skill and dress-code labels and the crystal cost line, and null puts back the placeholder
 * state. The panel that owns this widget reads AvailablePurchase to enable its purchase button.
 */
using UniRx;
using System;
using UnityEngine;
using Model;

public class TradeShipSouvenirShopCostumeWidget : MonoBehaviour
{
	[SerializeField] UILabel titleLabel;
	[SerializeField] UILabel requirementSkillLabel;
	[SerializeField] UILabel avatarFamilySkillLabel;
	[SerializeField] UILabel dressCodeLabel;
	[SerializeField] GameObject skillLabels;
	[SerializeField] MaterialItem materialItem;

	private ReactiveProperty<bool> availablePurchase = new ReactiveProperty<bool>();

	public IReadOnlyReactiveProperty<bool> AvailablePurchase {
		get {	return availablePurchase;	}
	}

	/// <summary>
	/// ReactiveProperty-based sources give their current value as soon as they are subscribed, so
	/// the view matches the selection at once. The subscription ends when this component is
	/// destroyed.
	/// </summary>
	public void Initialize(IReadOnlyReactiveProperty<MstCitySouvenir> mstCitySouvenir)
	{
		mstCitySouvenir.Subscribe(mst => {
			if (mst != null) {
				UpdateView(mst);
			} else {
				InitializeView();
			}
		}).AddTo(this);
	}

	/// <summary>
	/// Puts the placeholder view in place, with skills and material hidden and buying disabled,
	/// before any selection arrives.
	/// </summary>
	void Start()
	{
		InitializeView();
	}

	void InitializeView()
	{
		titleLabel.text = Localization.Get("HarborWindow.Detail.TitleLabel");
		skillLabels.SetActive(false);
		materialItem.gameObject.SetActive(false);
		availablePurchase.Value = false;
	}

	/// <summary>
	/// Buying is allowed only while the user's inventory entry for the product item is still
	/// ungained, so a costume that is already owned cannot be bought again.
	/// </summary>
	void UpdateView(MstCitySouvenir souveir)
	{
		MstItem item = Game.Mst.Items.FindById(souveir.ProductId);
		titleLabel.text = item.Name;
		skillLabels.SetActive(true);
		SetRequirementSkillLabel(item.Id);
		SetFamilySkillLabel(item.Id);
		SetDressCodeLabel(item.Id);
		UpdateMaterialCrystalAmountLabel(souveir);
		availablePurchase.Value = souveir != null && Game.User.Items.FindByMstID(item.Id).IsUngained;
	}

	/// <summary>
	/// Loads the master item with the fixed id into the material slot and compares owned crystals
	/// with the price. For example, owning 50 against a price of 120 gives "[FF0000]50[-]/120"
	/// (red) and leaves the check mark off. [-] closes the colour tag.
	/// </summary>
	void UpdateMaterialCrystalAmountLabel(MstCitySouvenir souveir)
	{
		materialItem.gameObject.SetActive(true);
		materialItem.Initialize(Game.Mst.Items.FindById(10000));
		int crystalAmount = souveir.CrystalAmount;
		int ownCrystalAmount = IngameController.Instance.User.Crystal;
		string color = ownCrystalAmount < crystalAmount ? "[FF0000]" : "[00FF00]";
		materialItem.SetAmountLabelText(string.Format(color + "{0}[-]/{1}", ownCrystalAmount, crystalAmount));
		materialItem.SetCheck(ownCrystalAmount >= crystalAmount);
	}

	/// <summary>
	/// Fills requirementSkillLabel with the recipe's skill and required level. A required level of
	/// 0 shows the localized "none" name instead of the skill name.
	/// </summary>
	void SetFamilySkillLabel(int costumePatternItemId)
	{
		MstCostume mstCostume = MstCostume.FindByPatternID(costumePatternItemId);
		MstItemRecipe recipe   = MstItemRecipe.FindByMstCostumeId(mstCostume.Id);
		Skill.Type skillType   = recipe.SkillType;
		string skillLevelText = AvatarDecorator.SkillLevelText(recipe.RequiredSkillLevel);
		string skillText =  (recipe.RequiredSkillLevel == 0) ? Localization.Get("SkillName.None") : AvatarDecorator.SkillText(skillType);
		requirementSkillLabel.text = skillText + skillLevelText;
	}

	/// <summary>
	/// Fills avatarFamilySkillLabel with the family-wide level for the recipe's skill, worked out
	/// from the avatar collection. The text is black when the recipe's skill check passes for that
	/// collection and red when it fails.
	/// </summary>
	void SetRequirementSkillLabel(int costumePatternItemId)
	{
		MstCostume mstCostume = MstCostume.FindByPatternID(costumePatternItemId);
		MstItemRecipe recipe   = MstItemRecipe.FindByMstCostumeId(mstCostume.Id);
		Skill.Type skillType   = recipe.SkillType;
		FamilySkillCalculator familySkillCalculator = new FamilySkillCalculator(SingletonBehaviour<AvatarManager>.Instance.Collection);
		int level              = familySkillCalculator[skillType];
		string skillLevelText = AvatarDecorator.SkillLevelText(level);
		string skillText =  (level == 0) ? Localization.Get("SkillName.None") : AvatarDecorator.SkillText(skillType);
		UnityEngine.Color textColor = recipe.isSkillOk(SingletonBehaviour<AvatarManager>.Instance.Collection) ? UnityEngine.Color.black : UnityEngine.Color.red;
		avatarFamilySkillLabel.text             = skillText + skillLevelText;
		avatarFamilySkillLabel.color = textColor;
	}

	void SetDressCodeLabel(int costumePatternItemId)
	{
		MstCostume mstCostume = MstCostume.FindByPatternID(costumePatternItemId);

		dressCodeLabel.text = mstCostume.Rarity.ToString();
	}
}
