/*
 * Builds and refreshes the condition panel of the detail widget: five condition items for the
 * noble types, one label per ability type and nine skill icons. Initialize must run first. It
 * picks the reception entries for the parade owner's rank category, splits them by noble type, and
 * instantiates the items, labels and icons. SetAvatar then pushes the avatar into every item,
 * label and icon, and the SetCurrent methods highlight the noble or reception that the comparer is
 * focused on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ParadeAssignConditionView : MonoBehaviour
{
	[SerializeField]
	private Prefab paradeAssignConditionItemPrefab;
	[SerializeField]
	private GameObject ministerConditionPos;
	[SerializeField]
	private GameObject princessConditionPos;
	[SerializeField]
	private GameObject princeConditionPos;
	[SerializeField]
	private GameObject prince2ConditionPos;
	[SerializeField]
	private GameObject queenConditionPos;
	[SerializeField]
	private GameObject kingConditionPos;

	[SerializeField]
	private Prefab abilityLabelPrefab;
	[SerializeField]
	private UIGrid abilityGrid;
	private List<AvatarAbilityLabel> abilityLabels = new List<AvatarAbilityLabel>();

	[SerializeField]
	private Prefab skillIconPrefab;
	[SerializeField]
	private UIGrid skillGrid;
	private List<AvatarSkillIcon> skillIcons = new List<AvatarSkillIcon>();

	private ParadeAssignConditionItem ministerCondition;
	private ParadeAssignConditionItem princessCondition;
	/// <summary>
	/// Holds either the Prince or the Prince2 receptions, chosen by isPrince2 in CreateConditions.
	/// </summary>
	private ParadeAssignConditionItem princeCondition;
	private ParadeAssignConditionItem queenCondition;
	private ParadeAssignConditionItem kingCondition;

	private List<EvtParadeReception> ministerReceptions;
	private List<EvtParadeReception> princessReceptions;
	private List<EvtParadeReception> princeReceptions;
	private List<EvtParadeReception> queenReceptions;
	private List<EvtParadeReception> kingReceptions;
	
	private AvatarModel avatar;
	
	/// <summary>
	/// Must run before SetAvatar, because UpdateView dereferences the condition items created here.
	/// </summary>
	public void Initialize(Model.MstRank userMstRank, bool isPrince2)
	{
		CreateConditions(userMstRank, isPrince2);
		CreateAbilityLabels();
		CreateSkillIcons();
	}

	public void SetAvatar(AvatarModel avatar)
	{
		this.avatar = avatar;
		UpdateView();
	}

	public void SetCurrentNoble(EvtParadeReception evtParadeRecption)
	{
		SetCurrentNoble(evtParadeRecption.nobleType);
	}

	public void SetCurrentNoble(ParadeNobleType nobleType)
	{
		// A noble type outside the mapped ones finds no item and is ignored.
		var conditionItem = GetConditionItemAtNobleType(nobleType);
		if (conditionItem != null)
		{
			conditionItem.SetCurrentNobleType();
		}
	}

	public void SetCurrentNobleReception(EvtParadeReception evtParadeRecption)
	{
		var conditionItem = GetConditionItemAtNobleType(evtParadeRecption.nobleType);
		if (conditionItem != null)
		{
			conditionItem.SetCurrentNobleReception(evtParadeRecption);
		}
	}

	public void SetCurrentNobleReception(ParadeNobleType nobleType, EvtParadeReception.ReceptionType receptionType)
	{
		var conditionItem = GetConditionItemAtNobleType(nobleType);
		if (conditionItem != null)
		{
			conditionItem.SetCurrentNobleReception(nobleType, receptionType);
		}
	}

	private ParadeAssignConditionItem GetConditionItemAtNobleType(ParadeNobleType nobleType)
	{
		if (nobleType == ParadeNobleType.Minister)
			return ministerCondition;
		if (nobleType == ParadeNobleType.Princess)
			return princessCondition;
		// Prince2 goes to the same item as Prince, which matches CreateConditions filling that
		// item with one kind or the other.
		if (nobleType == ParadeNobleType.Prince || nobleType == ParadeNobleType.Prince2)
			return princeCondition;
		if (nobleType == ParadeNobleType.Queen)
			return queenCondition;
		if (nobleType == ParadeNobleType.King)
			return kingCondition;

		return null;
	}

	private void UpdateView()
	{
		// Replace stores the avatar and list again and redraws each item; an item given an empty
		// list leaves its labels as they were.
		ministerCondition.Replace(avatar, ministerReceptions);
		princessCondition.Replace(avatar, princessReceptions);
		princeCondition.Replace(avatar, princeReceptions);
		queenCondition.Replace(avatar, queenReceptions);
		kingCondition.Replace(avatar, kingReceptions);

		abilityLabels.ForEach(abilityLabel =>
		{
			abilityLabel.SetAvatar(avatar);
		});

		skillIcons.ForEach(skillIcon =>
		{
			skillIcon.SetAvatar(avatar);
		});
	}

	private void CreateConditions(Model.MstRank userMstRank, bool isPrince2)
	{
		// 身分イベント受付リスト(評議会ランクが同一ランクの受付リストを取得)
		var receptions = EvtParade.Current.receptions.Where(r => r.rankCategory == userMstRank.Category).ToList();
		if (!receptions.Any())
		{
			// 自パレードランクが見つからない場合は最高ランク(所属無し)で取る
			var maxRankCategory = EvtParade.Current.receptions.Select(r => r.rankCategory).Max();
			receptions = EvtParade.Current.receptions.Where(r => r.rankCategory == maxRankCategory).ToList();
		}

		// 接受イベント種別毎の身分イベント受付リストを取得
		ministerReceptions = receptions.FindAll(reception => reception.nobleType == ParadeNobleType.Minister);
		princessReceptions = receptions.FindAll(reception => reception.nobleType == ParadeNobleType.Princess);
		// Only one of the two prince kinds is kept, so the prince item never mixes Prince and
		// Prince2 entries.
		if (isPrince2)
		{
			princeReceptions = receptions.FindAll(reception => reception.nobleType == ParadeNobleType.Prince2);
		}
		else
		{
			princeReceptions = receptions.FindAll(reception => reception.nobleType == ParadeNobleType.Prince);
		}
		queenReceptions = receptions.FindAll(reception => reception.nobleType == ParadeNobleType.Queen);
		kingReceptions = receptions.FindAll(reception => reception.nobleType == ParadeNobleType.King);
		
		ministerCondition = InstantiateToParadeAssignConditionItem(ministerConditionPos.transform);
		princessCondition = InstantiateToParadeAssignConditionItem(princessConditionPos.transform);
		princeCondition = InstantiateToParadeAssignConditionItem(princeConditionPos.transform);
		queenCondition = InstantiateToParadeAssignConditionItem(queenConditionPos.transform);
		kingCondition = InstantiateToParadeAssignConditionItem(kingConditionPos.transform);
	}

	private ParadeAssignConditionItem InstantiateToParadeAssignConditionItem(Transform transform)
	{
		return paradeAssignConditionItemPrefab.InstantiateTo<ParadeAssignConditionItem>(transform);
	}

	private void CreateAbilityLabels()
	{
		// Clears both the list and the grid's children first, so calling this again does not stack
		// duplicate labels.
		abilityLabels.Clear();
		Util.DeleteAllChildren(abilityGrid.transform);

		foreach(AvatarAbilityLabel.AbilityType abilityType in Enum.GetValues(typeof(AvatarAbilityLabel.AbilityType)))
		{
			var label = abilityLabelPrefab.InstantiateTo<AvatarAbilityLabel>(abilityGrid.transform);
			// Names get a four-digit prefix from the enum value; for example, value 3 gives
			// "0003_" followed by the prefab name, so the child names sort in type order.
			label.gameObject.name = string.Format("{0:D4}_{1}", (int)abilityType, label.gameObject.name);
			label.Initialize(abilityType);

			abilityLabels.Add(label);
		}
	}

	private void CreateSkillIcons()
	{
		skillIcons.Clear();
		Util.DeleteAllChildren(skillGrid.transform);

		// Creates nine icons for Skill.Type values 1 through 9 and names them with the same
		// zero-padded prefix.
		for(int type = 1; type <= 9; type++)
		{
			var skillIcon = skillIconPrefab.InstantiateTo<AvatarSkillIcon>(skillGrid.transform);
			skillIcon.gameObject.name = string.Format("{0:D4}_{1}", type, skillIcon.gameObject.name);
			skillIcon.Initialize((Skill.Type)type);

			skillIcons.Add(skillIcon);
		}
	}
}
