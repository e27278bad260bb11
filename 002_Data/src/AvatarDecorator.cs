/*
 * Turns avatar data into localized display strings: age, ability rank labels, ability and skill
 * names, skill star labels, and the family relation one avatar has to another. Every method is
 * static, keeps no state and reads only the models passed in, returning text from Localization.Get
 * or Localization.Format. The ability labels sort a raw score into rank keys by fixed thresholds.
 * The relation text tests candidate relations in a fixed order and returns the first match.
 */
using UnityEngine;

public static class AvatarDecorator {

	/// <summary>
	/// Extension method. A retired avatar, or an age outside 0–99, shows the unknown-age text
	/// instead of a number. With postFix the chosen text is then filled into the age template, so
	/// an age of 42 becomes the AgeText format filled with "42".
	/// </summary>
	public static string AgeText(this AvatarModel avatar, bool postFix = true) {
		string str = avatar.retired || avatar.Age < 0 || avatar.Age >= 100 ? Localization.Get("Common.Avatar.UnknownAgeText") : avatar.Age.ToString();
		return !postFix ? str : Localization.Format("Common.Avatar.AgeText", str);
	}

	public static string VitalityText(AvatarModel avatar) {
		int vitality = avatar.ability.vitality;
		// Nine ranks: below 1 is Rank1, 1–19 Rank2, 20–49 Rank3, 50–79 Rank4, 80–109 Rank5,
		// 110–139 Rank6, 140–169 Rank7, 170–199 Rank8, and 200 or more Rank9. For example, 75
		// passes the 80 test, fails the 50 test and gives Rank4.
		return vitality < 200 ? (vitality < 170 ? (vitality < 140 ? (vitality < 110 ? (vitality < 80 ? (vitality < 50 ? (vitality < 20 ? (vitality < 1 ? Localization.Get("Common.Avatar.Ability.Vitality.Rank1") : Localization.Get("Common.Avatar.Ability.Vitality.Rank2")) : Localization.Get("Common.Avatar.Ability.Vitality.Rank3")) : Localization.Get("Common.Avatar.Ability.Vitality.Rank4")) : Localization.Get("Common.Avatar.Ability.Vitality.Rank5")) : Localization.Get("Common.Avatar.Ability.Vitality.Rank6")) : Localization.Get("Common.Avatar.Ability.Vitality.Rank7")) : Localization.Get("Common.Avatar.Ability.Vitality.Rank8")) : Localization.Get("Common.Avatar.Ability.Vitality.Rank9");
	}

	public static string IntelligenceText(AvatarModel avatar) {
		int intelligence = avatar.ability.intelligence;
		// Uses the same nine thresholds as vitality, so an intelligence of 140 gives Rank7 and 199
		// gives Rank8.
		return intelligence < 200 ? (intelligence < 170 ? (intelligence < 140 ? (intelligence < 110 ? (intelligence < 80 ? (intelligence < 50 ? (intelligence < 20 ? (intelligence < 1 ? Localization.Get("Common.Avatar.Ability.Intelligence.Rank1") : Localization.Get("Common.Avatar.Ability.Intelligence.Rank2")) : Localization.Get("Common.Avatar.Ability.Intelligence.Rank3")) : Localization.Get("Common.Avatar.Ability.Intelligence.Rank4")) : Localization.Get("Common.Avatar.Ability.Intelligence.Rank5")) : Localization.Get("Common.Avatar.Ability.Intelligence.Rank6")) : Localization.Get("Common.Avatar.Ability.Intelligence.Rank7")) : Localization.Get("Common.Avatar.Ability.Intelligence.Rank8")) : Localization.Get("Common.Avatar.Ability.Intelligence.Rank9");
	}

	public static string CharmText(AvatarModel avatar) {
		int charm = avatar.ability.charm;
		// Same thresholds again; a negative charm falls into Rank1.
		return charm < 200 ? (charm < 170 ? (charm < 140 ? (charm < 110 ? (charm < 80 ? (charm < 50 ? (charm < 20 ? (charm < 1 ? Localization.Get("Common.Avatar.Ability.Charm.Rank1") : Localization.Get("Common.Avatar.Ability.Charm.Rank2")) : Localization.Get("Common.Avatar.Ability.Charm.Rank3")) : Localization.Get("Common.Avatar.Ability.Charm.Rank4")) : Localization.Get("Common.Avatar.Ability.Charm.Rank5")) : Localization.Get("Common.Avatar.Ability.Charm.Rank6")) : Localization.Get("Common.Avatar.Ability.Charm.Rank7")) : Localization.Get("Common.Avatar.Ability.Charm.Rank8")) : Localization.Get("Common.Avatar.Ability.Charm.Rank9");
	}

	public static string PersonalityText(AvatarModel avatar) {
		int personality = avatar.ability.personality;
		// Personality has six ranks on its own scale: below 1 Rank1, 1–29 Rank2, 30–59 Rank3,
		// 60–89 Rank4, 90–99 Rank5, and 100 or more Rank6. So 95 gives Rank5.
		return personality < 100 ? (personality < 90 ? (personality < 60 ? (personality < 30 ? (personality < 1 ? Localization.Get("Common.Avatar.Ability.Personality.Rank1") : Localization.Get("Common.Avatar.Ability.Personality.Rank2")) : Localization.Get("Common.Avatar.Ability.Personality.Rank3")) : Localization.Get("Common.Avatar.Ability.Personality.Rank4")) : Localization.Get("Common.Avatar.Ability.Personality.Rank5")) : Localization.Get("Common.Avatar.Ability.Personality.Rank6");
	}

	/// <summary>
	/// These four return only the ability names and need no avatar; EvtParadeReceptionDecorator
	/// reuses them as requirement labels.
	/// </summary>
	public static string AbilityVitalityText() {
		return Localization.Get("Common.Avatar.Ability.Vitality");
	}

	public static string AbilityIntelligenceText() {
		return Localization.Get("Common.Avatar.Ability.Intelligence");
	}

	public static string AbilityCharmText() {
		return Localization.Get("Common.Avatar.Ability.Charm");
	}

	public static string AbilityPersonalityText() {
		return Localization.Get("Common.Avatar.Ability.Personality");
	}

	/// <summary>
	/// Extension on Skill.Type. A value outside the nine listed cases returns an empty string
	/// rather than an error.
	/// </summary>
	public static string SkillText(this Skill.Type type) {
		switch (type) {
		case Skill.Type.Farming:
			return Localization.Get("Common.Avatar.Skill.Farming");
		case Skill.Type.Fishing:
			return Localization.Get("Common.Avatar.Skill.Fishing");
		case Skill.Type.Hunting:
			return Localization.Get("Common.Avatar.Skill.Hunting");
		case Skill.Type.Mining:
			return Localization.Get("Common.Avatar.Skill.Mining");
		case Skill.Type.Smithing:
			return Localization.Get("Common.Avatar.Skill.Smithing");
		case Skill.Type.Cooking:
			return Localization.Get("Common.Avatar.Skill.Cooking");
		case Skill.Type.Tailoring:
			return Localization.Get("Common.Avatar.Skill.Tailoring");
		case Skill.Type.Talking:
			return Localization.Get("Common.Avatar.Skill.Talking");
		case Skill.Type.Voyaging:
			return Localization.Get("Common.Avatar.Skill.Voyaging");
		}
		return string.Empty;
	}

	/// <summary>
	/// Level 0 returns empty with no warning. Only levels 1 to 3 have star keys; any other level,
	/// negative ones included, logs a warning and returns empty.
	/// </summary>
	public static string SkillLevelText(int skillLevel) {
		switch (skillLevel) {
		case 0:
			return string.Empty;
		case 1:
			return Localization.Get("Common.Avatar.Skill.Star1");
		case 2:
			return Localization.Get("Common.Avatar.Skill.Star2");
		case 3:
			return Localization.Get("Common.Avatar.Skill.Star3");
		default:
			Debug.LogWarning("Skill Level Max Over!!!");
			return string.Empty;
		}
	}

	/// <summary>
	/// Returns null when the perspective avatar has no id, or when no relation is found. Checks run
	/// in the order self, father, mother, spouse, child, sibling, and the first match wins.
	/// </summary>
	public static string FamilyRelationBetweenText(AvatarModel perspective, AvatarModel target) {
		int? id = perspective.id;
		if (id == null) {
			return null;
		}
		int? num = perspective.id;
		int? id2 = target.id;
		// Two nullable ids count as equal when they hold the same value or are both null. The
		// father and mother checks repeat this form.
		if (num.GetValueOrDefault() == id2.GetValueOrDefault() && num.HasValue == id2.HasValue) {
			return Localization.Get("Common.Avatar.Relation.Myself");
		}
		int? fatherId = perspective.fatherId;
		int? id3 = target.id;
		if (fatherId.GetValueOrDefault() == id3.GetValueOrDefault() && fatherId.HasValue == id3.HasValue) {
			return Localization.Get("Common.Avatar.Relation.Father");
		}
		int? motherId = perspective.motherId;
		int? id4 = target.id;
		if (motherId.GetValueOrDefault() == id4.GetValueOrDefault() && motherId.HasValue == id4.HasValue) {
			return Localization.Get("Common.Avatar.Relation.Mother");
		}
		if (perspective.IsSpouseOf(target)) {
			return target.IsMale ? Localization.Get("Common.Avatar.Relation.Husband") : Localization.Get("Common.Avatar.Relation.Wife");
		}
		if (target.IsChildOf(perspective)) {
			return target.IsMale ? Localization.Get("Common.Avatar.Relation.Son") : Localization.Get("Common.Avatar.Relation.Daughter");
		}
		if (target.IsSiblingOf(perspective)) {
			// The target is the older sibling when the perspective avatar's birthday is later. On
			// equal birthdays the target is older when its id is larger: with ids 3 and 5, avatar
			// 3 sees avatar 5 as older. Both ids must be set on a tie, since Value throws on a
			// null id.
			return perspective.birthday > target.birthday || target.birthday == perspective.birthday && target.id.Value > perspective.id.Value ? (target.IsMale ? Localization.Get("Common.Avatar.Relation.OlderBrother") : Localization.Get("Common.Avatar.Relation.OlderSister")) : (target.IsMale ? Localization.Get("Common.Avatar.Relation.YoungerBrother") : Localization.Get("Common.Avatar.Relation.YoungerSister"));
		}
		return null;
	}
}
