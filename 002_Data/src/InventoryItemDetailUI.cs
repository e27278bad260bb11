/*
 * Shows a floating detail panel for an inventory item. Initialize fills the name and description,
 * then looks up the item's recipe and fills the skill, duration, level and facility labels from
 * it. Update then keeps the panel pinned to a target transform every frame. Initialize expects
 * MstItemRecipe.FindByMstItemId to return a recipe for the item.
 */
using Model;
using UnityEngine;

public class InventoryItemDetailUI : BaseUI
{
	[SerializeField] UILabel itemNameLabel;
	[SerializeField] UILabel descriptionLabel;
	[SerializeField] UILabel skillLabel;
	[SerializeField] UILabel produceDurationLabel;
	[SerializeField] UILabel requiredLevelLabel;
  [SerializeField] UILabel facilityNameLabel;

	Transform target;
	Vector3 offset;

	void Update()
	{
		ApplyPosition();
	}

	/// <summary>
	/// Stores target and offset for Update to use. A null target leaves the panel wherever it is.
	/// </summary>
	public void Initialize(MstItem mstItem, Transform target, Vector3 offset)
	{
		this.target = target;
		this.offset = offset;

		itemNameLabel.text = mstItem.Name;
		descriptionLabel.text = mstItem.Description;
		MstItemRecipe recipe = MstItemRecipe.FindByMstItemId(mstItem.Id);
		UpdateRecipeView(recipe);
	}

	void UpdateRecipeView(MstItemRecipe recipe)
	{
		SetRequiredSkillLabel(recipe);
		SetDurationLabel(recipe);
		requiredLevelLabel.text = recipe.RequiredLevel <= 0 ? "-" : recipe.RequiredLevel.ToString();
    SetProductionFacilityLabel(recipe);
  }

	void SetRequiredSkillLabel(MstItemRecipe recipe)
	{
		// A costume pattern takes its skill requirement from the recipe of its costume, not from
		// its own recipe.
		if (recipe.MstItem.IsCostumePattern) {
			var mstCostume = MstCostume.FindByPatternID(recipe.MstItem.Id);
			recipe = MstItemRecipe.FindByMstCostumeId(mstCostume.Id);
		}

		string skillName;
		// Either no skill type or a required level of 0 shows the localized "none" name, but the
		// level text is still appended after it.
		if ((recipe.SkillType == Skill.Type.None) || (recipe.RequiredSkillLevel == 0)) {
			skillName = Localization.Get("SkillName.None");
		} else {
			skillName = AvatarDecorator.SkillText(recipe.SkillType);
		}

		string skillLevel = AvatarDecorator.SkillLevelText(recipe.RequiredSkillLevel);
		skillLabel.text = skillName + skillLevel;

		// Red means the player's avatar collection does not meet the requirement, and black means
		// it does.
		skillLabel.color = recipe.isSkillOk(SingletonBehaviour<AvatarManager>.Instance.Collection) ? Color.black : Color.red;
	}

	void SetDurationLabel(MstItemRecipe recipe)
	{
		if (recipe.MstItem.IsCostumePattern) {
			var mstCostume = MstCostume.FindByPatternID(recipe.MstItem.Id);
			recipe = MstItemRecipe.FindByMstCostumeId(mstCostume.Id);
		}

		// The "-" check reads RequiredDuration, while the time shown comes from CompleteSeconds,
		// truncated to whole seconds.
		produceDurationLabel.text = recipe.RequiredDuration <= 0 ? "-" : GameTimeHelper.GetTimeText((int)recipe.CompleteSeconds(), false, false);
	}

  void SetProductionFacilityLabel(MstItemRecipe recipe)
  {
    // Costume patterns show "-". Otherwise a facility id comes first, then the trade-item flag,
    // then the localized "none" text.
    if (recipe.MstItem.IsCostumePattern)
    {
      facilityNameLabel.text = "-";
      return;
    }

    if (recipe.MstFacilityId != null)
    {
      MstFacility mstFacility = MstFacility.FindByID((int)recipe.MstFacilityId);
      facilityNameLabel.text = mstFacility.Name;
    }
    else if (recipe.MstItem.TradeItem)
    {
      facilityNameLabel.text = Localization.Get("TradeShip.InvevntoryItemDetail.TradeItem");
    }
    else
    {
      facilityNameLabel.text = Localization.Get("InventoryItemDetailUI.ProductionFacility.None");
    }
  }

	void ApplyPosition()
	{
		if (target == null) {
			return;
		}

		// The target's world point is converted into the parent's local space, so offset is in the
		// parent's units. For example, a target at local (100, 50) with offset (0, 40) puts the
		// panel at (100, 90).
		Vector3 pos = this.transform.parent.InverseTransformPoint(target.position);
		pos += offset;
		this.transform.localPosition = pos;
	}
}
