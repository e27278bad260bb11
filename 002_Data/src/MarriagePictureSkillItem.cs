/*
 * Shows one skill row: its localized name and three pips lit by level. Level 2 lights the first
 * two pips, 0 lights none and anything above 3 lights all three.
 */
using UnityEngine;

public class MarriagePictureSkillItem : MonoBehaviour {
	[SerializeField] UILabel nameLabel;
	[SerializeField] MarriagePictureSkillIcon icon1;
	[SerializeField] MarriagePictureSkillIcon icon2;
	[SerializeField] MarriagePictureSkillIcon icon3;

	public void Initialize(Skill.Type type, int level)
	{
	    nameLabel.text = AvatarDecorator.SkillText(type);
		icon1.Set(level >= 1);
		icon2.Set(level >= 2);
		icon3.Set(level >= 3);
	}
}
