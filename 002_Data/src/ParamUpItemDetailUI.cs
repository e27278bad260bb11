/*
 * Floating detail panel for a parameter-raising item. It shows the name, the description, which
 * gender may use the item, and its effect and limit, and it follows a target transform each frame.
 */
using Model;
using UnityEngine;

public class ParamUpItemDetailUI : BaseUI
{
	[SerializeField] UILabel itemNameLabel;
	[SerializeField] UILabel descriptionLabel;
	[SerializeField] UILabel paramPowerLabel;
	[SerializeField] UILabel limitValueLabel;
	[SerializeField] UISprite maleIconSprite;
	[SerializeField] UISprite femaleIconSprite;

	Transform target;
	Vector3 offset;

	void Update()
	{
		ApplyPosition();
	}

	public void Initialize(MstItem mstItem, Transform target, Vector3 offset)
	{
		this.target = target;
		this.offset = offset;

		itemNameLabel.text = mstItem.Name;
		descriptionLabel.text = mstItem.Description;
		SetGenderIcon(mstItem);
		UpdateEffectivenessView(mstItem);
	}

	void SetGenderIcon(MstItem mstItem)
	{
		// Both icons stay hidden for items usable by either gender.
		maleIconSprite.gameObject.SetActive(mstItem.IsUsableOnlyMale);
		femaleIconSprite.gameObject.SetActive(mstItem.IsUsableOnlyFemale);
	}

	void UpdateEffectivenessView(MstItem mstItem)
	{
		string paramName = string.Empty;
		// The format always prints a sign: 5 gives +5, -3 gives -3 and 0 gives +0.
		string power = mstItem.Power.ToString("+0;-0");
		string limitValue = Localization.Format("ParamUpItemDetailUI.Effective.Limit", mstItem.LimitValue);

		// Items that are neither ability nor skill items get no name prefix, so the labels show
		// only the values.
		if (mstItem.IsAbilityItem) {
			paramName = ItemDecorator.AbilityText(mstItem);
		} else if (mstItem.IsSkillItem) {
			paramName = Localization.Format("Common.Avatar.Skill.Level", ItemDecorator.SkillText(mstItem));
		}

		paramPowerLabel.text = paramName + power;
		limitValueLabel.text = paramName + limitValue;
	}

	void ApplyPosition()
	{
		if (target == null) {
			return;
		}

		Vector3 pos = this.transform.parent.InverseTransformPoint(target.position);
		pos += offset;
		this.transform.localPosition = pos;
	}
}
