/*
 * Shows one requirement of a business request as a row: a category title plus either a value text
 * or a star rating. Initialize stores the condition, picks the title by requirement and hands off
 * to one of three views. The four abilities and age get a localized value text. Skill requirements
 * get stars. Gender and marriage get a fixed text chosen from the value. When a paired condition
 * is passed in, ability and age rows show both values in one text.
 */
using System;
using static EvtBusiness;
using UniRx;
using UnityEngine;

public class BusinessConditionContent : MonoBehaviour
{
    [SerializeField] UILabel categoryLabel = default;
	[SerializeField] UILabel limitValueLabel = default;

	[SerializeField] LevelStars stars = default;
	[SerializeField] GameObject starObj = default;

	/// <summary>
	/// Kept so a caller can read it back through Condition, for example to find an existing row
	/// with the same requirement to merge into.
	/// </summary>
	private EvtBusinessRequest.Condition condition;
	public EvtBusinessRequest.Condition Condition { get { return condition; } }

	/// <summary>
	/// Can be called again on the same row, and each call overwrites the texts it touches.
	/// minCondition is read only for the four abilities and age; skill, gender and marriage rows
	/// ignore it. A requirement outside the switch stores the condition but leaves every label as
	/// it was.
	/// </summary>
	public void Initialize(EvtBusinessRequest.Condition condition, EvtBusinessRequest.Condition? minCondition = null)
	{
		this.condition = condition;
		switch (condition.requirement)
		{
			case EvtBusinessRequest.Condition.Requirement.Vitality:
				if (minCondition.HasValue)
				{
					// The text takes this condition's value first and the paired value minus one
					// second. For example, value 50 with a paired value of 20 gives "50" and "19".
					SetBetweenAbilityView(condition.value.ToString(), (minCondition.Value.value - 1).ToString());
				}
				else
				{
					SetAbilityView(condition.value.ToString(), condition.IsUpper);
				}
				categoryLabel.text = Localization.Get("Common.Avatar.Ability.Vitality");
				break;
			case EvtBusinessRequest.Condition.Requirement.Intelligence:
				if (minCondition.HasValue)
				{
					SetBetweenAbilityView(condition.value.ToString(), (minCondition.Value.value - 1).ToString());
				}
				else
				{
					SetAbilityView(condition.value.ToString(), condition.IsUpper);
				}
				categoryLabel.text = Localization.Get("Common.Avatar.Ability.Intelligence");
			break;
			case EvtBusinessRequest.Condition.Requirement.Charm:
				if (minCondition.HasValue)
				{
					SetBetweenAbilityView(condition.value.ToString(), (minCondition.Value.value - 1).ToString());
				}
				else
				{
					SetAbilityView(condition.value.ToString(), condition.IsUpper);
				}
				categoryLabel.text = Localization.Get("Common.Avatar.Ability.Charm");
			break;
			case EvtBusinessRequest.Condition.Requirement.Personality:
				if (minCondition.HasValue)
				{
					SetBetweenAbilityView(condition.value.ToString(), (minCondition.Value.value - 1).ToString());
				}
				else
				{
					SetAbilityView(condition.value.ToString(), condition.IsUpper);
				}
				categoryLabel.text = Localization.Get("Common.Avatar.Ability.Personality");
			break;
			case EvtBusinessRequest.Condition.Requirement.Farming:
				SetSkillView(condition.value);
				categoryLabel.text = AvatarDecorator.SkillText(Skill.Type.Farming);
			break;
			case EvtBusinessRequest.Condition.Requirement.Fishing:
				SetSkillView(condition.value);
				categoryLabel.text = AvatarDecorator.SkillText(Skill.Type.Fishing);
			break;
			case EvtBusinessRequest.Condition.Requirement.Hunting:
				SetSkillView(condition.value);
				categoryLabel.text = AvatarDecorator.SkillText(Skill.Type.Hunting);
			break;
			case EvtBusinessRequest.Condition.Requirement.Mining:
				SetSkillView(condition.value);
				categoryLabel.text = AvatarDecorator.SkillText(Skill.Type.Mining);
			break;
			case EvtBusinessRequest.Condition.Requirement.Smithing:
				SetSkillView(condition.value);
				categoryLabel.text = AvatarDecorator.SkillText(Skill.Type.Smithing);
			break;
			case EvtBusinessRequest.Condition.Requirement.Cooking:
				SetSkillView(condition.value);
				categoryLabel.text = AvatarDecorator.SkillText(Skill.Type.Cooking);
			break;
			case EvtBusinessRequest.Condition.Requirement.Tailoring:
				SetSkillView(condition.value);
				categoryLabel.text = AvatarDecorator.SkillText(Skill.Type.Tailoring);
			break;
			case EvtBusinessRequest.Condition.Requirement.Talking:
				SetSkillView(condition.value);
				categoryLabel.text = AvatarDecorator.SkillText(Skill.Type.Talking);
			break;
			case EvtBusinessRequest.Condition.Requirement.Voyaging:
				SetSkillView(condition.value);
				categoryLabel.text = AvatarDecorator.SkillText(Skill.Type.Voyaging);
				break;
			case EvtBusinessRequest.Condition.Requirement.Age:
				if (minCondition.HasValue)
				{
					SetBetweenAbilityView(condition.value.ToString(), (minCondition.Value.value - 1).ToString());
				}
				else
				{
					// With a single bound, the age number is first wrapped in its own age format.
					// The two-value case above passes raw numbers instead.
					SetAbilityView(Localization.Format("Common.Avatar.AgeText", condition.value), condition.IsUpper);
				}
				categoryLabel.text = Localization.Get("Common.AgeLabel.Text");
			break;
			case EvtBusinessRequest.Condition.Requirement.Gender:
				// Value 0 selects the male text; any other value selects the female text.
				limitValueLabel.text = condition.value == 0 ? Localization.Get("BusinessConditionContent.Gender.Male") : Localization.Get("BusinessConditionContent.Gender.Female");
				categoryLabel.text = Localization.Get("BusinessConditionContent.Gender.Title");
				starObj.SetActive(false);
			break;
			case EvtBusinessRequest.Condition.Requirement.Marry:
				// Value 0 selects the not-married text; any other value selects the married text.
				limitValueLabel.text = condition.value == 0  ? Localization.Get("BusinessConditionContent.Marry.NotMarry") : Localization.Get("BusinessConditionContent.Marry.Married");
				categoryLabel.text = Localization.Get("BusinessConditionContent.Marry.Title");
				starObj.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// The key is built from the bound side: isUpper true reads RequireValue.Upper and false reads
	/// RequireValue.Lower, with valueText as the single format argument.
	/// </summary>
	private void SetAbilityView(string valueText, bool isUpper)
	{
		var upperValue = isUpper ? "Upper" : "Lower";
		limitValueLabel.text = Localization.Format("BusinessConditionContent.RequireValue." + upperValue, valueText);
		starObj.SetActive(false);
	}

	private void SetBetweenAbilityView(string maxValueText, string minValueText)
	{
		limitValueLabel.text = Localization.Format("BusinessConditionContent.RequireValue.Bitween", maxValueText, minValueText);
		starObj.SetActive(false);
	}

	/// <summary>
	/// Only this view shows stars; it hides the value label, while the text views hide starObj
	/// instead. No view turns the other's element back on.
	/// </summary>
	private void SetSkillView(int skillLevel)
	{
		limitValueLabel.enabled = false;
		stars.SetSprites(skillLevel);
	}
}
