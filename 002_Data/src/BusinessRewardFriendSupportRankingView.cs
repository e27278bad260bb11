/*
 * Lists the friend-support ranking rewards of a business event in a recycled multi-column scroll
 * view, with the player's current support points and rank shown above. GenerateItems picks the
 * ranking reward entries. SetupScrollView lets the scroll view call back for each row index to
 * fill that row. Clicks, long presses, press-ups and drags from rows are forwarded to the public
 * actions. A press elsewhere, reported by a press detector, hides every selection icon and closes
 * the parent BusinessRewardView's color picker.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BusinessRewardFriendSupportRankingView : BaseUI
{
	/// <summary>
	/// Passed to the scroll view as its display count.
	/// </summary>
	private const int DisplayCount = 8;

	[SerializeField] private Prefab itemPrefab;
	[SerializeField] private UIMultiColumnRollScrollView scrollView;
	[SerializeField] private UILabel rankingValueLabel;
	[SerializeField] private UILabel pointValueLabel;

	[SerializeField] private ApparelPressDetector[] pressDetectors;

	public Action<BusinessRewardItemBase> onItemClick;
	public Action<BusinessRewardItemBase> onItemLongPress;
	public Action onItemPressUp;
	public Action onItemDrag;
	public Action<ApparelPressDetector, bool> onPressOther;

	private BusinessRewardRankingListItem currentRankItem;
	private BusinessRewardItemBase currentItem;
	private EvtBusiness evt;
	private List<BusinessRewardRankingListItem> rankItems = new List<BusinessRewardRankingListItem>();
	private List<EvtBusinessReward> rankingRewards = new List<EvtBusinessReward>();

	public void InitializeView(EvtBusiness evt, List<int> itemIndex, BusinessRewardModel.CurrentState currentState)
	{
		this.evt = evt;
		pointValueLabel.text = currentState.friendSupportPoint.ToString();
		SetRankingLabel(currentState.currentFriendSupportRanking);

		GenerateItems();
		foreach (var detector in pressDetectors)
		{
			detector.onPressed = OnPressOther;
		}
	}

	private void SetRankingLabel(int? rankingValue)
	{
		// A null rank shows "-" inside the localized text.
		var label = rankingValue == null ? "-" : rankingValue.ToString();
		rankingValueLabel.text = Localization.Format("BusinessRewardFriendSupportRankingView.Ranking", label);
	}

	private void GenerateItems()
	{
		rankItems.Clear();
		rankingRewards.Clear();

		foreach (var reward in evt.rewards)
		{
			if (reward.category == EvtBusinessReward.Category.FriendSupportRanking)
			{
				// A reward is kept only if no reward kept earlier shares its lower bound or its
				// upper bound. For example, once 1–3 is kept, both 1–5 and 2–3 are skipped.
				var checkReward = rankingRewards.Find(rankingReward =>
					rankingReward.rankingLower == reward.rankingLower || rankingReward.rankingUpper == reward.rankingUpper);
				if (checkReward == null)
				{
					rankingRewards.Add(reward);
				}
			}
		}

		SetupScrollView();
	}

	private void SetupScrollView()
	{
		Action<int, BusinessRewardRankingListItem> initCallback = (index, listItem) =>
		{
			var reward = rankingRewards[index];
			if (reward.category == EvtBusinessReward.Category.FriendSupportRanking)
			{
				var isDoubling = false;
				// Missing bounds become 0.
				var upper = reward.rankingUpper.GetValueOrDefault();
				var lower = reward.rankingLower.GetValueOrDefault();

				// The row is filled only if no row filled earlier reports a match through isMatch.
				// Otherwise it is left as the scroll view produced it.
				foreach (var item in rankItems)
				{
					isDoubling = item.isMatch(upper, lower);
					if (isDoubling) break;
				}

				if (!isDoubling)
				{
					listItem.gameObject.name = string.Format("item{0:000}", index);
					listItem.Initialize(evt, upper, lower, EvtBusinessReward.Category.FriendSupportRanking);
					listItem.onItemClick = OnItemClick;
					listItem.onItemLongPress = OnItemLongPress;
					listItem.onItemPressUp = OnItemPressUp;
					listItem.onItemDrag = OnItemDrag;

					rankItems.Add(listItem);
				}
			}
		};

		scrollView.Initialize(rankingRewards.Count, itemPrefab.gameObject, DisplayCount, initCallback);
	}

	private void OnItemPressUp()
	{
		if (onItemPressUp != null)
		{
			onItemPressUp();
		}
	}

	private void OnItemDrag()
	{
		if (onItemDrag != null)
		{
			onItemDrag();
		}
	}

	private void OnItemClick(BusinessRewardRankingListItem listItem, BusinessRewardItemBase item)
	{
		// Selecting a different row closes the color picker. Selecting a different item clears the
		// previous item's selection icon before the new item is stored and forwarded.
		if (currentRankItem != null && currentRankItem != listItem)
		{
			GetComponentInParent<BusinessRewardView>().CloseColorPicker();
		}

		currentRankItem = listItem;
		if (currentItem != null && currentItem != item)
		{
			currentItem.HideSelectIcon();
		}

		currentItem = item;

		if (onItemClick != null)
		{
			onItemClick(item);
		}
	}

	private void OnItemLongPress(BusinessRewardItemBase item)
	{
		if (onItemLongPress != null)
		{
			onItemLongPress(item);
		}
	}

	public void HideSelectIcon()
	{
		foreach (var listItem in rankItems)
		{
			listItem.HideSelectIcon();
		}
	}

	/// <summary>
	/// Both arguments are ignored, so any press report triggers the reset.
	/// </summary>
	public void OnPressOther(ApparelPressDetector detector, bool isPressed)
	{
		HideSelectIcon();
		GetComponentInParent<BusinessRewardView>().CloseColorPicker();
	}
}
