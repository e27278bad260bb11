/*
 * Shows one of four avatar abilities as a caption plus a value label. Initialize fixes which
 * ability this instance shows and resets the value to a placeholder. SetAvatar then fills the
 * value with the raw number when the avatar is clarified, and with graded text from
 * AvatarDecorator otherwise. The parameterless InitializeAs methods each pass one enum value, so
 * they can be called without an argument.
 */
using UnityEngine;

public class AvatarAbilityLabel : MonoBehaviour {
	public enum AbilityType {
		Vitality,
		Intelligence,
		Charm,
		Personality,
	}

	[SerializeField] private UILabel abilityName;
	[SerializeField] private UILabel label;

	private AbilityType abilityType;

	/// <summary>
	/// Must run before SetAvatar, because ValueString and GradeString switch on the stored
	/// abilityType; until then it holds the enum default, Vitality.
	/// </summary>
	public void Initialize (AbilityType type) {
		abilityType = type;
		abilityName.text = TypeToName(type);
		SetAvatar(null);
	}

	public void InitializeAsVitality() {
		Initialize(AbilityType.Vitality);
	}

	public void InitializeAsIntelligence() {
		Initialize(AbilityType.Intelligence);
	}

	public void InitializeAsCharm() {
		Initialize(AbilityType.Charm);
	}

	public void InitializeAsPersonality() {
		Initialize(AbilityType.Personality);
	}

	private static string TypeToName(AbilityType type) {
		switch (type) {
			case AbilityType.Vitality:
				return AvatarDecorator.AbilityVitalityText();
			case AbilityType.Intelligence:
				return AvatarDecorator.AbilityIntelligenceText();
			case AbilityType.Charm:
				return AvatarDecorator.AbilityCharmText();
			case AbilityType.Personality:
				return AvatarDecorator.AbilityPersonalityText();
		}

		// Only reached for a value outside the four cases, such as an integer cast to AbilityType,
		// which leaves the caption blank.
		return string.Empty;
	}

	public void SetAvatar (AvatarModel avatar) {
		// A null avatar shows "---", which is also how Initialize clears the value.
		if(avatar == null) {
			label.text = "---";
			return;
		}

		if(avatar.IsClarified) {
			label.text = ValueString(avatar);
		} else {
			label.text = GradeString(avatar);
		}
	}

	private string ValueString (AvatarModel avatar) {
		switch (abilityType) {
			case AbilityType.Vitality:
				return avatar.ability.vitality.ToString();
			case AbilityType.Intelligence:
				return avatar.ability.intelligence.ToString();
			case AbilityType.Charm:
				return avatar.ability.charm.ToString();
			case AbilityType.Personality:
				return avatar.ability.personality.ToString();
		}

		return null;
	}

	private string GradeString (AvatarModel avatar) {
		switch (abilityType) {
			case AbilityType.Vitality:
				return AvatarDecorator.VitalityText (avatar);
			case AbilityType.Intelligence:
				return AvatarDecorator.IntelligenceText (avatar);
			case AbilityType.Charm:
				return AvatarDecorator.CharmText (avatar);
			case AbilityType.Personality:
				return AvatarDecorator.PersonalityText (avatar);
		}
		return null;
	}
}
