/*
 * Shows a skill's name and an avatar's level in that skill on a LevelIcon. Initialize fixes the
 * skill and resets the level to 0, which is what SetAvatar does for a null avatar.
 */
using System;
using UnityEngine;

public class AvatarSkillIcon : MonoBehaviour {

	private Skill.Type skillType;
	[SerializeField] private UILabel skillName;
	[SerializeField] private LevelIcon icon;

	public void Initialize (Skill.Type type) {
		skillType = type;
		skillName.text = AvatarDecorator.SkillText(type);
		SetAvatar(null);
	}

	public void SetAvatar (AvatarModel avatar) {
		if(avatar == null) {
			icon.Level = 0;
			return;
		}

		icon.Level = avatar.skill.GetSkillLevelInType(skillType);
	}
}
