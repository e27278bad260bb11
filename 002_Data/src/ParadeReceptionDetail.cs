/*
 * Fills the reception summary panel from one EvtParadeReception: the noble face icon, the title
 * and the description, then one requirement row per requirement range, each created under the
 * grid.
 */
using UnityEngine;

// productionCode

/// <summary>
/// 貴族レセプション詳細
/// </summary>
public class ParadeReceptionDetail : MonoBehaviour
{
	[SerializeField]
	UILabel titleLabel;

	[SerializeField]
	UILabel descriptionLabel;

	[SerializeField]
	ParadeFaceIcon faceIcon;

	[SerializeField]
	Prefab requirementPrefab;

	[SerializeField]
	UIGrid requirementGrid;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="evtReception">レセプションイベントモデル</param>
	public void Initialize(EvtParadeReception evtReception)
	{
		faceIcon.Initialize(evtReception.nobleType);
		titleLabel.text = evtReception.name;
		descriptionLabel.text = evtReception.description;

		foreach (EvtParadeReception.RequirementRange requirementRange in evtReception.RequirementRanges)
		{
			var requirement = requirementPrefab.InstantiateTo<ParadeReceptionRequirement>(requirementGrid.transform);
			requirement.Initialize(requirementRange);
		}

		// Reposition runs after the loop so the grid lays out every new row in one pass.
		requirementGrid.Reposition();
	}
}
