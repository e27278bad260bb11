/*
 * Converts parade-reception data into display text and avatar animations. Requirement factors map
 * to ability or skill names by reusing AvatarDecorator. Requirement ranges are dispatched on their
 * representative requirement to gender, marriage or numeric-range text. Aptitude grades map to
 * marks, recommendation labels and animation requests; ReceptionAnimation builds on
 * AptitudeAnimation, which ParadeAssignDecorator also calls.
 */
using System;
using UnityEngine;

public class EvtParadeReceptionDecorator
{
	public EvtParadeReceptionDecorator()
	{
	}

	/// <summary>
	/// Ability and skill factors reuse the avatar labels, so both places show the same words. Age,
	/// gender and marriage have their own keys, and an unlisted factor returns an empty string.
	/// </summary>
	public static string Factor(EvtParadeReception.Requirement.Factor factor)
	{
		switch (factor)
		{
			case EvtParadeReception.Requirement.Factor.Vitality:
			{
				return AvatarDecorator.AbilityVitalityText();
			}
			case EvtParadeReception.Requirement.Factor.Intelligence:
			{
				return AvatarDecorator.AbilityIntelligenceText();
			}
			case EvtParadeReception.Requirement.Factor.Charm:
			{
				return AvatarDecorator.AbilityCharmText();
			}
			case EvtParadeReception.Requirement.Factor.Personality:
			{
				return AvatarDecorator.AbilityPersonalityText();
			}
			case EvtParadeReception.Requirement.Factor.Farming:
			{
				return AvatarDecorator.SkillText(Skill.Type.Farming);
			}
			case EvtParadeReception.Requirement.Factor.Fishing:
			{
				return AvatarDecorator.SkillText(Skill.Type.Fishing);
			}
			case EvtParadeReception.Requirement.Factor.Hunting:
			{
				return AvatarDecorator.SkillText(Skill.Type.Hunting);
			}
			case EvtParadeReception.Requirement.Factor.Mining:
			{
				return AvatarDecorator.SkillText(Skill.Type.Mining);
			}
			case EvtParadeReception.Requirement.Factor.Smithing:
			{
				return AvatarDecorator.SkillText(Skill.Type.Smithing);
			}
			case EvtParadeReception.Requirement.Factor.Cooking:
			{
				return AvatarDecorator.SkillText(Skill.Type.Cooking);
			}
			case EvtParadeReception.Requirement.Factor.Tailoring:
			{
				return AvatarDecorator.SkillText(Skill.Type.Tailoring);
			}
			case EvtParadeReception.Requirement.Factor.Talking:
			{
				return AvatarDecorator.SkillText(Skill.Type.Talking);
			}
			case EvtParadeReception.Requirement.Factor.Voyaging:
			{
				return AvatarDecorator.SkillText(Skill.Type.Voyaging);
			}
			case EvtParadeReception.Requirement.Factor.Age:
			{
				return Localization.Get("Common.AgeLabel.Text");
			}
			case EvtParadeReception.Requirement.Factor.Gender:
			{
				return Localization.Get("Common.Gender");
			}
			case EvtParadeReception.Requirement.Factor.Marry:
			{
				return Localization.Get("Common.Marry");
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Applies an optional template. With a null template the value passes through unchanged;
	/// otherwise it fills slot {0}, so an age template and "20" give the template text containing
	/// 20.
	/// </summary>
	private static string Format(string template, string value)
	{
		if (template == null)
		{
			return value;
		}
		return string.Format(template, value);
	}

	/// <summary>
	/// Gender and marriage are tested before the numeric path, so a representative flagged as
	/// gender never reaches the range formatting.
	/// </summary>
	public static string RequirementValue(EvtParadeReception.RequirementRange range)
	{
		if (range.Representative.IsGender)
		{
			return EvtParadeReceptionDecorator.RequirementValueAsGender(range);
		}
		if (range.Representative.IsMarry)
		{
			return EvtParadeReceptionDecorator.RequirementValueAsMarry(range);
		}
		return EvtParadeReceptionDecorator.RequirementValueAsRange(range);
	}

	private static string RequirementValueAsGender(EvtParadeReception.RequirementRange range)
	{
		// Any non-zero value reads as female; only zero reads as male.
		if (range.Representative.value != 0)
		{
			return Localization.Get("Common.Gender.Female");
		}
		return Localization.Get("Common.Gender.Male");
	}

	private static string RequirementValueAsMarry(EvtParadeReception.RequirementRange range)
	{
		if (!range.Representative.IsTrueValue)
		{
			return Localization.Get("Common.Marry.NotMarry");
		}
		return Localization.Get("Common.Marry.Married");
	}

	private static string RequirementValueAsRange(EvtParadeReception.RequirementRange range)
	{
		// Stays null for non-age factors, which makes Format pass the bare number through.
		string str = null;
		if (range.Representative.IsAge)
		{
			str = Localization.Get("Common.Avatar.AgeText");
		}
		if (range.grater != null && range.less != null)
		{
			// With both bounds, the lower is inclusive and the upper exclusive, so the shown
			// maximum is less minus one: grater 20 and less 30 display as 20 and 29. This branch
			// passes the raw numbers and does not use the age template.
			return Localization.Format("ParadeReception.Requirement.GraterThanEqualAndLessThan", range.grater.value, range.less.value - 1);
		}
		// Lower bound only: the number, wrapped in the age template for age factors, fills the
		// greater-or-equal message.
		if (range.grater != null)
		{
			return Localization.Format("ParadeReception.Requirement.GraterThanEqual", new object[] { EvtParadeReceptionDecorator.Format(str, range.grater.value.ToString()) });
		}
		// No bound on either side gives empty text.
		if (range.less == null)
		{
			return string.Empty;
		}
		// Upper bound only: the less value is shown as it is, not reduced by one, and fills the
		// less-than message.
		return Localization.Format("ParadeReception.Requirement.LessThan", new object[] { EvtParadeReceptionDecorator.Format(str, range.less.value.ToString()) });
	}

	public static string AptitudeMark(EvtParadeReception reception, AvatarModel avatar)
	{
		return EvtParadeReceptionDecorator.AptitudeMark(reception.GetAptitudeGrade(avatar));
	}

	/// <summary>
	/// A grade outside the four listed falls back to the Bad mark; RecommendLabel below does the
	/// same.
	/// </summary>
	public static string AptitudeMark(EvtParadeReception.AptitudeGrade grade)
	{
		string empty = string.Empty;
		switch (grade)
		{
			case EvtParadeReception.AptitudeGrade.Best:
			{
				empty = Localization.Get("ParadeReception.AptitudeMark.Best");
				break;
			}
			case EvtParadeReception.AptitudeGrade.Better:
			{
				empty = Localization.Get("ParadeReception.AptitudeMark.Better");
				break;
			}
			case EvtParadeReception.AptitudeGrade.Good:
			{
				empty = Localization.Get("ParadeReception.AptitudeMark.Good");
				break;
			}
			case EvtParadeReception.AptitudeGrade.Bad:
			{
				empty = Localization.Get("ParadeReception.AptitudeMark.Bad");
				break;
			}
			default:
			{
				empty = Localization.Get("ParadeReception.AptitudeMark.Bad");
				break;
			}
		}
		return empty;
	}

	public static string RecommendLabel(EvtParadeReception.AptitudeGrade grade)
	{
		string empty = string.Empty;
		switch (grade)
		{
			case EvtParadeReception.AptitudeGrade.Best:
			{
				empty = Localization.Get("ParadeReception.RecommendLabel.Best");
				break;
			}
			case EvtParadeReception.AptitudeGrade.Better:
			{
				empty = Localization.Get("ParadeReception.RecommendLabel.Better");
				break;
			}
			case EvtParadeReception.AptitudeGrade.Good:
			{
				empty = Localization.Get("ParadeReception.RecommendLabel.Good");
				break;
			}
			case EvtParadeReception.AptitudeGrade.Bad:
			{
				empty = Localization.Get("ParadeReception.RecommendLabel.Bad");
				break;
			}
			default:
			{
				empty = Localization.Get("ParadeReception.RecommendLabel.Bad");
				break;
			}
		}
		return empty;
	}

	/// <summary>
	/// Best plays the skillful clip, Better and any unlisted grade play idle, Good plays unskillful
	/// and Bad plays very unskillful.
	/// </summary>
	public static AnimationRequest AptitudeAnimation(EvtParadeReception.AptitudeGrade grade)
	{
		switch (grade)
		{
			case EvtParadeReception.AptitudeGrade.Best:
			{
				return AnimationRequest.Avatar.Skillful(null);
			}
			case EvtParadeReception.AptitudeGrade.Better:
			{
				return AnimationRequest.Avatar.Idle(null);
			}
			case EvtParadeReception.AptitudeGrade.Good:
			{
				return AnimationRequest.Avatar.Unskillful(null);
			}
			case EvtParadeReception.AptitudeGrade.Bad:
			{
				return AnimationRequest.Avatar.VeryUnskillful(null);
			}
		}
		return AnimationRequest.Avatar.Idle(null);
	}

	public static AnimationRequest ReceptionAnimation(EvtParadeReception.AptitudeGrade grade, ParadeMemberModel member)
	{
		AnimationRequest animationRequest;
		// A member flagged IsManneri gets the tired animation whatever the grade.
		animationRequest = (!member.IsManneri ? EvtParadeReceptionDecorator.AptitudeAnimation(grade) : AnimationRequest.Avatar.Tired(null));
		// Sets the override name on the request just built: FriendParade for foreign members,
		// Parade otherwise.
		if (!member.IsForeign)
		{
			animationRequest.overrideName = "Parade";
		}
		else
		{
			animationRequest.overrideName = "FriendParade";
		}
		return animationRequest;
	}
}
