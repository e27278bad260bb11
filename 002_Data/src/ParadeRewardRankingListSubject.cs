/*
 * Builds one block of a parade reward ranking list. It picks which rank header to show, fills a
 * grid with one item per matching reward, and passes item input up to its own delegates.
 * Initialize stores the rank range and category, sets the header, then creates the items, so the
 * range is in place before rewards are filtered by it. A block given no range becomes the
 * catch-all block: it lists every reward of its category under a label one past the highest lower
 * rank. Click events carry this block along with the item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParadeRewardRankingListSubject : MonoBehaviour
{
	private enum RewardRank
	{
		First = 1,
		Second,
		Third,
		AfterForth
	}

	[SerializeField]
	private Prefab itemPrefab;

	[SerializeField]
	private UIGrid grid;

	[SerializeField]
	private GameObject firstRank;

	[SerializeField]
	private GameObject secondRank;

	[SerializeField]
	private GameObject thirdRank;

	[SerializeField]
	private GameObject afterForthRank;

	[SerializeField]
	private UILabel firstRankLabel;

	[SerializeField]
	private UILabel secondRankLabel;

	[SerializeField]
	private UILabel thirdRankLabel;

	[SerializeField]
	private UILabel afterForthRankLabel;

	private EvtParadeReward.Category rankingType;

	private List<GameObject> childItemList = new List<GameObject>();

	private List<ParadeRewardRankingListItem> rankingListItems = new List<ParadeRewardRankingListItem>();

	private List<ParadeRewardRankingListItem> averageTimeRankingListItems = new List<ParadeRewardRankingListItem>();

	public Action<ParadeRewardRankingListSubject, ParadeRewardRankingListItem> onItemClick;

	public Action<ParadeRewardRankingListItem> onItemLongPress;

	public Action onItemPressUp;

	public Action onItemDrag;

	private bool isAfterForthRank;

	/// <summary>
	/// Both bounds start at sentinel values, but Initialize overwrites them. A null bound becomes
	/// 0, so the catch-all block holds 0 and 0.
	/// </summary>
	private int listRankUpper = -1;

	private int listRankLower = 2147483647;

	public void Initialize(EvtParade evtParade, int? rankUpper, int? rankLower, EvtParadeReward.Category rankingType)
	{
		this.listRankUpper = rankUpper.GetValueOrDefault();
		this.listRankLower = rankLower.GetValueOrDefault();
		this.rankingType = rankingType;
		this.SettingRank(evtParade, rankUpper, rankLower);
		this.GenerateItems(evtParade);
	}

	/// <summary>
	/// Lets a caller find the block built for a given range by comparing the stored bounds exactly.
	/// </summary>
	public bool ConfirmMatch(int upper, int lower)
	{
		return this.listRankUpper == upper && this.listRankLower == lower;
	}

	private void SettingRank(EvtParade evtParade, int? rankUpper, int? rankLower)
	{
		if (!rankUpper.HasValue && !rankLower.HasValue)
		{
			// Example: rewards of this category with lower ranks 3 and 10 give highestLower 10 and
			// a label of 11. If no lower rank is above 1, the label is 2.
			int highestLower = 1;
			foreach (EvtParadeReward current in evtParade.rewards)
			{
				if (current.category == this.rankingType && highestLower < current.rankingLower.GetValueOrDefault())
				{
					highestLower = current.rankingLower.GetValueOrDefault();
				}
			}
			this.afterForthRankLabel.text = (highestLower + 1).ToString();
			this.isAfterForthRank = true;
		}
		// A null upper bound reads as 0 here, so the catch-all block falls to the fourth-and-below
		// header.
		this.firstRank.SetActive(rankUpper.GetValueOrDefault() == 1);
		this.secondRank.SetActive(rankUpper.GetValueOrDefault() == 2);
		this.thirdRank.SetActive(rankUpper.GetValueOrDefault() == 3);
		this.afterForthRank.SetActive(rankUpper.GetValueOrDefault() != 1 && rankUpper.GetValueOrDefault() != 2 && rankUpper.GetValueOrDefault() != 3);
		switch (rankUpper.GetValueOrDefault())
		{
		case 1:
			this.firstRankLabel.text = this.SettingRankLabel(rankUpper.Value, rankLower.Value);
			break;
		case 2:
			this.secondRankLabel.text = this.SettingRankLabel(rankUpper.Value, rankLower.Value);
			break;
		case 3:
			this.thirdRankLabel.text = this.SettingRankLabel(rankUpper.Value, rankLower.Value);
			break;
		default:
			// When both bounds are null, this branch leaves the label set above untouched.
			if (rankUpper.HasValue && rankLower.HasValue)
			{
				this.afterForthRankLabel.text = this.SettingRankLabel(rankUpper.Value, rankLower.Value);
			}
			break;
		}
	}

	private string SettingRankLabel(int rankUpper, int rankLower)
	{
		// Equal bounds name a single rank, as 5 to 5. Otherwise the text shows the range, as 4 to
		// 10.
		if (rankUpper == rankLower)
		{
			return Localization.Format("ParadeRewardRankingListItem.SpecificRanking", new object[]
			{
				rankUpper
			});
		}
		return Localization.Format("ParadeRewardRankingListItem.BetweenRanking", new object[]
		{
			rankUpper,
			rankLower
		});
	}

	private void GenerateItems(EvtParade evtParade)
	{
		Util.DeleteAllChildren(this.grid.transform);
		this.rankingListItems.Clear();
		this.averageTimeRankingListItems.Clear();
		// A coroutine runs at once up to its first yield, so all items exist before Reposition
		// lays out the grid on the next line.
		base.StartCoroutine(this.GenerateRewardItems(evtParade));
		this.grid.Reposition();
	}

	private IEnumerator GenerateRewardItems(EvtParade evtParade)
	{
		int countIndex = 0;
		foreach (EvtParadeReward reward in evtParade.rewards)
		{
			if (reward.category == this.rankingType)
			{
				// The catch-all block takes every reward of its category. Other blocks take only
				// rewards whose upper and lower ranks both equal their own.
				if (this.isAfterForthRank)
				{
					this.childItemList.Add(this.InstantiateItem(reward, countIndex));
					countIndex++;
				}
				else if (this.listRankUpper == reward.rankingUpper.GetValueOrDefault() && this.listRankLower == reward.rankingLower.GetValueOrDefault())
				{
					this.childItemList.Add(this.InstantiateItem(reward, countIndex));
					countIndex++;
				}
			}
		}
		yield return null;
		yield break;
	}

	private GameObject InstantiateItem(EvtParadeReward reward, int index)
	{
		ParadeRewardRankingListItem paradeRewardRankingListItem = Util.InstantiateTo<ParadeRewardRankingListItem>(this.grid.gameObject, this.itemPrefab);
		// A four-digit index prefix, as 0007_ for index 7, makes the names sort in creation order.
		paradeRewardRankingListItem.gameObject.name = index.ToString("D4") + "_" + paradeRewardRankingListItem.gameObject.name;
		paradeRewardRankingListItem.Initialize(reward);
		paradeRewardRankingListItem.onItemClick = new Action<ParadeRewardRankingListItem>(this.OnItemClick);
		paradeRewardRankingListItem.onItemLongPress = new Action<ParadeRewardRankingListItem>(this.OnItemLongPress);
		paradeRewardRankingListItem.onItemPressUp = new Action(this.OnItemPressUp);
		paradeRewardRankingListItem.onItemDrag = new Action(this.OnItemDrag);
		// Only the two ranking categories keep a reference here. Items of any other category are
		// never reached by HideSelectIcon.
		EvtParadeReward.Category category = this.rankingType;
		if (category != EvtParadeReward.Category.TotalPointRanking)
		{
			if (category == EvtParadeReward.Category.AverageTimeRanking)
			{
				this.averageTimeRankingListItems.Add(paradeRewardRankingListItem);
			}
		}
		else
		{
			this.rankingListItems.Add(paradeRewardRankingListItem);
		}
		return paradeRewardRankingListItem.gameObject;
	}

	public void HideSelectIcon()
	{
		EvtParadeReward.Category category = this.rankingType;
		if (category != EvtParadeReward.Category.TotalPointRanking)
		{
			if (category == EvtParadeReward.Category.AverageTimeRanking)
			{
				foreach (ParadeRewardRankingListItem item in this.averageTimeRankingListItems)
				{
					item.HideSelectIcon();
				}
			}
		}
		else
		{
			foreach (ParadeRewardRankingListItem item in this.rankingListItems)
			{
				item.HideSelectIcon();
			}
		}
	}

	/// <summary>
	/// Adds this block to the click so a listener knows which range the item belongs to.
	/// </summary>
	private void OnItemClick(ParadeRewardRankingListItem item)
	{
		if (this.onItemClick != null)
		{
			this.onItemClick(this, item);
		}
	}

	private void OnItemPressUp()
	{
		if (this.onItemPressUp != null)
		{
			this.onItemPressUp();
		}
	}

	private void OnItemDrag()
	{
		if (this.onItemDrag != null)
		{
			this.onItemDrag();
		}
	}

	private void OnItemLongPress(ParadeRewardRankingListItem item)
	{
		if (this.onItemLongPress != null)
		{
			this.onItemLongPress(item);
		}
	}
}
