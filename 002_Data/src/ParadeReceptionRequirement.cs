/*
 * Renders one requirement row: the factor name as its category, then either a level icon for skill
 * requirements or a text value built from the range, with SwitchType showing exactly one of the
 * two.
 */
using UnityEngine;

// productionCode

/// <summary>
/// 貴族レセプション要求事項
/// </summary>
public class ParadeReceptionRequirement : MonoBehaviour
{
	[SerializeField]
	UILabel categoryLabel;

	[SerializeField]
	UILabel conditionLabel;

	[SerializeField]
	LevelIcon levelIcon;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="requirementRange"></param>
	public void Initialize(EvtParadeReception.RequirementRange requirementRange)
	{
		categoryLabel.text = EvtParadeReceptionDecorator.Factor(requirementRange.Representative.factor);

		// A skill shows the representative's value as a level, while other factors show text
		// derived from the whole range.
		if (requirementRange.Representative.IsSkill)
		{
			SwitchType(isLevelIconType: true);
			levelIcon.Level = requirementRange.Representative.value;
		}
		else
		{
			SwitchType(isLevelIconType: false);
			conditionLabel.text = EvtParadeReceptionDecorator.RequirementValue(requirementRange);
		}
	}

	// タイプを切り替えて表示
	void SwitchType(bool isLevelIconType)
	{
		conditionLabel.gameObject.SetActive(!isLevelIconType);
		levelIcon.gameObject.SetActive(isLevelIconType);
	}
}
