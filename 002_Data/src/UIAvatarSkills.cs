/*
 * Builds the skill table for one avatar. ReceiveSettings stores the family list and the selected
 * avatar and must be called before SetView. SetView picks the titles and legend stars by whether
 * the family and the avatar belong to another player. It then rebuilds the grid with one
 * UIAvatarSkillItem for each skill type from 1 to 9, using family levels from
 * FamilySkillCalculator and personal levels from the avatar.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAvatarSkills : MonoBehaviour
{
	private AvatarModel avatarModel;
	private List<AvatarModel> familyModels = new List<AvatarModel>();

	[SerializeField]
	private UILabel personalTitleLabel;
	[SerializeField]
	private UILabel familyTitleLabel;
	[SerializeField]
	private GameObject familyStar;
	[SerializeField]
	private GameObject familyOtherStar;
	[SerializeField]
	private GameObject personalStar;
	[SerializeField]
	private GameObject personalOtherStar;
	[SerializeField]
	private Prefab skillItemPrefab;
	[SerializeField]
	private UIGrid skillGrid;

	public void ReceiveSettings( List<AvatarModel> family, AvatarModel selectAvatar )
	{
		familyModels = family;
		avatarModel = selectAvatar;
	}

	public void SetView( bool otherFamily, bool other )
	{
		personalTitleLabel.text = other ? Localization.Get("UIAvatarSkills.Other") : Localization.Get("UIAvatarSkills.My");
		familyTitleLabel.text = otherFamily ? Localization.Get("UIAvatarSkills.OtherFamily") : Localization.Get("UIAvatarSkills.MyFamily");

		familyStar.SetActive( !otherFamily );
		familyOtherStar.SetActive( otherFamily );
		personalStar.SetActive( !other );
		personalOtherStar.SetActive( other );

		SetSkillStars( otherFamily, other );
	}

	private void SetSkillStars( bool otherFamily, bool other )
	{
		// Old rows are removed first, so calling SetView again replaces the grid's rows.
		Util.DeleteAllChildren(skillGrid.transform);
		FamilySkillCalculator calc = new FamilySkillCalculator( familyModels );

		// Index 0 is a placeholder so that indexes 1 to 9 line up with the Skill.Type values and
		// calc[i] used in the loop.
		var personalLevels = new int[] 
		{ 
			0,
			this.avatarModel.skill.FarmingLevel,
			this.avatarModel.skill.FishingLevel,
			this.avatarModel.skill.HuntingLevel,
			this.avatarModel.skill.MiningLevel,
			this.avatarModel.skill.SmithingLevel,
			this.avatarModel.skill.CookingLevel,
			this.avatarModel.skill.TailoringLevel,
			this.avatarModel.skill.TalkingLevel,
			this.avatarModel.skill.VoyagingLevel,
		};

		for ( int i=1; i<=9; i++ )
		{
			UIAvatarSkillItem item = Util.InstantiateTo<UIAvatarSkillItem>(skillGrid.gameObject, skillItemPrefab);
			// A zero-padded prefix, for example 3 becomes "0003_", makes the names sort in skill
			// order.
			item.gameObject.name = i.ToString("D4") + "_" + item.gameObject.name;
			item.ReceiveSettings( (Skill.Type)i, calc[i], otherFamily, personalLevels[i], other );
		}

		// Asks the UIGrid to lay out the newly added rows.
		skillGrid.repositionNow = true;
	}
}
