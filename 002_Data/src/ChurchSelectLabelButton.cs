/*
 * Sets its one label to an age range, rank category or skill text, using the same helpers as the
 * search criteria.
 */
using Model;
using UnityEngine;

public class ChurchSelectLabelButton : MonoBehaviour
{
	[SerializeField]
	private UILabel label;

	public void Initialize(int min, int max)
	{
		label.text = ChurchSearchParameter.AgeRangeText(min, max);
	}

	public void Initialize(MstRank.Categories category)
	{
		label.text = MstRankDecorator.CategoryName(category);
	}

	public void Initialize(Skill.Type type, int level)
	{
		label.text = ChurchSearchParameter.SkillText(type, level);
	}
}
