/*
 * Fills one skill row: the label is taken from the skill type, and each ReceiveSettings call
 * creates another SkillStars under skillPos and passes it the levels.
 */
using UnityEngine;

public class UIAvatarSkillItem : MonoBehaviour
{
	[SerializeField]
	private UILabel label;
	[SerializeField]
	private GameObject skillPos;

	public void ReceiveSettings( Skill.Type type, int familyLevel, bool otherFamily, int personalLevel, bool other )
	{
		label.text = AvatarDecorator.SkillText( type );
		SkillStars stars = GenerateStars( skillPos );
		stars.ReceiveSettings( familyLevel, otherFamily, personalLevel, other );
	}

	private SkillStars GenerateStars( GameObject posObj )
	{
		return Util.InstantiateTo<SkillStars>( posObj, SharedPrefab.Find("SkillStars") );
	}
}
