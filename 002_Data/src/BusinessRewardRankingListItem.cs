/*
 * Builds one row of the ranking reward list for a single rank band, showing the band's badge and
 * label and creating a child cell for each reward in that band. Initialize stores the band with
 * null bounds turned into 0. SetRank then picks the badge and text and sets isAfter for the
 * out-of-rank row. Only after that does GenerateChildItems build the children, because
 * GenerateRewardItems reads both the band and isAfter. Child taps and presses are forwarded
 * through the public callbacks, and clicks also pass this row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BusinessRewardRankingListItem : MonoBehaviour
{
	/// <summary>
	/// Values start at 1, so Rank1 to Rank3 equal ranks 1 to 3 and compare directly with rankUpper.
	/// </summary>
	enum RewardRank
	{
		Rank1 = 1,
		Rank2,
		Rank3,
		RankAfter4,
	}

	[SerializeField]
	private Prefab itemPrefab;
	[SerializeField]
	private UIGrid grid;

	[SerializeField]
	private GameObject rank1;
	[SerializeField]
	private GameObject rank2;
	[SerializeField]
	private GameObject rank3;
	[SerializeField]
	private GameObject rankAfter4;

	[SerializeField]
	private UILabel rank1Label;
	[SerializeField]
	private UILabel rank2Label;
	[SerializeField]
	private UILabel rank3Label;
	[SerializeField]
	private UILabel rankAfter4Label;

	[SerializeField]
	private string rankUnitText;
	[SerializeField]
	private string rankDivText;
	[SerializeField]
	private string rewardText;
	[SerializeField]
	private string rankAfterRewardText;

	public Action<BusinessRewardRankingListItem, BusinessRewardItemBase> onItemClick;
	public Action<BusinessRewardItemBase> onItemLongPress;
	public Action onItemPressUp;
	public Action onItemDrag;

	private List<GameObject> childItemList = new List<GameObject>();
	private List<BusinessRewardRankingChildListItem> rankingListItems = new List<BusinessRewardRankingChildListItem>();
	private BusinessRewardItemBase currentListItem;
	private EvtBusinessReward.Category rankingType;
	/// <summary>
	/// True for the out-of-rank row, whose rewards have neither bound set.
	/// </summary>
	private bool isAfter = false;

	/// <summary>
	/// Band bounds set in Initialize and compared by isMatch and GenerateRewardItems; a null bound
	/// is stored as 0.
	/// </summary>
	private int listRankUpper = -1;
	private int listRankLower = int.MaxValue;

	// 初期化
	public void Initialize(EvtBusiness evt, int? rankUpper, int? rankLower, EvtBusinessReward.Category rankingType)
	{
		listRankUpper = rankUpper ?? 0;
		listRankLower = rankLower ?? 0;
		this.rankingType = rankingType;

		SetRank(evt, rankUpper, rankLower);
		GenerateChildItems(evt);
	}

	/** ランキングアイテムの子アイテムを生成する */
	private void GenerateChildItems(EvtBusiness evt)
	{
		Util.DeleteAllChildren(grid.transform);
		rankingListItems.Clear();
		// Unity runs a coroutine's body up to its first yield inside StartCoroutine. This one
		// yields only after its loop, so every child exists before the grid is repositioned.
		StartCoroutine(GenerateRewardItems(evt));
		grid.Reposition();
		grid.repositionNow = true;
	}

	// アイテムを生成して返す
	private GameObject InstantiateChildItem(EvtBusinessReward reward, int index)
	{
		var listItem = Util.InstantiateTo<BusinessRewardRankingChildListItem>(grid.gameObject, itemPrefab);

		listItem.gameObject.name = $"childItem{index:000}";
		listItem.Initialize(reward);
		listItem.onItemClick = OnItemClick;
		listItem.onItemLongPress = OnItemLongPress;
		listItem.onItemPressUp = OnItemPressUp;
		listItem.onItemDrag = OnItemDrag;

		rankingListItems.Add(listItem);
		return listItem.gameObject;
	}

	/** ランクを表示する */
	private void SetRank(EvtBusiness evt, int? rankUpper, int? rankLower)
	{
		// Both bounds null marks the row for players ranked below every band.
		if (rankUpper == null && rankLower == null)
		{
			// ランク外報酬
			int rankMaxValue = 1;
			// The out-of-rank label starts one past the largest lower bound among rewards of this
			// ranking type. With lower bounds 1, 3 and 10, it reads 11 followed by
			// rankAfterRewardText. A null lower bound is skipped because the lifted comparison is
			// false.
			foreach (var reward in evt.rewards)
			{
				if (reward.category == rankingType)
				{
					if (rankMaxValue < reward.rankingLower)
					{
						rankMaxValue = reward.rankingLower.Value;
					}
				}
			}
			var afterRankText = (rankMaxValue + 1).ToString() + rankAfterRewardText;
			rankAfter4Label.text = afterRankText;
			isAfter = true;
			// Returns before the badge toggles, so the badge objects keep whatever active state
			// they already have.
			return;
		}

		// 順位で処理分け
		rank1.SetActive(rankUpper == (int)RewardRank.Rank1);
		rank2.SetActive(rankUpper == (int)RewardRank.Rank2);
		rank3.SetActive(rankUpper == (int)RewardRank.Rank3);
		rankAfter4.SetActive(rankUpper != (int)RewardRank.Rank1 && rankUpper != (int)RewardRank.Rank2 && rankUpper != (int)RewardRank.Rank3);

		// ex) 1位報酬
		// ex) 4～5位報酬
		string rankText = rankUpper == rankLower && rankUpper.HasValue == rankLower.HasValue
		? rankUpper + rankUnitText + rewardText
		: rankUpper + rankUnitText + rankDivText + rankLower + rankUnitText + rewardText;

		// All four labels get the same text, since only the active badge is seen.
		rank1Label.text = rankText;
		rank2Label.text = rankText;
		rank3Label.text = rankText;
		rankAfter4Label.text = rankText;
	}

	/// <summary>
	/// Lets the ranking view tell whether a row already holds a band; bounds are compared after
	/// null-to-0 conversion.
	/// </summary>
	public bool isMatch(int upper, int lower)
	{
		return listRankUpper == upper && listRankLower == lower;
	}

	// 報酬アイテム生成
	private IEnumerator GenerateRewardItems(EvtBusiness evt)
	{
		int countIndex = 0;
		foreach (var reward in evt.rewards)
		{
			// Null bounds become 0 to match how Initialize stored the row's band.
			var rankUpper = reward.rankingUpper ?? 0;
			var rankLower = reward.rankingLower ?? 0;
			if (reward.category == rankingType)
			{
				// ランク外の報酬
				if (isAfter && reward.rankingUpper == null && reward.rankingLower == null)
				{
					// countIndex counts only the children actually added, giving the names
					// childItem000, childItem001 and so on.
					childItemList.Add(InstantiateChildItem(reward, countIndex));
					countIndex++;
					continue;
				}
				// 通常の報酬
				else if (listRankUpper == rankUpper && listRankLower == rankLower)
				{
					childItemList.Add(InstantiateChildItem(reward, countIndex));
					countIndex++;
					continue;
				}
			}
		}
		yield return null;
	}

	/** Itemを押して離した時の処理 */
	private void OnItemPressUp()
	{
		if (onItemPressUp != null)
		{
			onItemPressUp();
		}
	}

	/** Itemをドラッグの処理 */
	private void OnItemDrag()
	{
		if (onItemDrag != null)
		{
			onItemDrag();
		}
	}

	/** Minitemをタップ*/
	private void OnItemClick(BusinessRewardItemBase item)
	{
		if (currentListItem != null && currentListItem != item)
		{
			currentListItem.HideSelectIcon();
		}

		currentListItem = item;

		if (onItemClick != null)
		{
			// Passes this row along so the listener can tell which band the tapped child belongs
			// to.
			onItemClick(this, item);
		}
	}

	/** ItemLongタップ*/
	private void OnItemLongPress(BusinessRewardItemBase item)
	{
		if (onItemLongPress != null)
		{
			onItemLongPress(item);
		}
	}

	/// <summary>
	/// Clears selection marks on this row's children only.
	/// </summary>
	public void HideSelectIcon()
	{
		foreach (var rankingListItem in rankingListItems)
		{
			rankingListItem.HideSelectIcon();
		}
	}
}
