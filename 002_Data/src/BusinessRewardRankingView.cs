/*
 * Shows the ranking rewards of a business event, one scroll row per rank band, together with the
 * player's current ranking. GenerateItems keeps the first reward of each distinct (upper, lower)
 * band. The scroll view then calls the onUpdateItem callback to set up a row for a band index, and
 * a row is initialized only if no earlier row holds the same band. Row taps and presses, and
 * presses on the detectors, are forwarded through the public callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BusinessRewardRankingView : BaseUI
{
	private const int DisplayCount = 8;
	[SerializeField]
	private Prefab itemPrefab;
	[SerializeField]
	private UIMultiColumnRollScrollView scrollView;
	[SerializeField]
	private UILabel ranking;
	[SerializeField]
	private ApparelPressDetector[] pressDetectors;

	private List<BusinessRewardRankingListItem> rankItems = new List<BusinessRewardRankingListItem>();
	public Action<BusinessRewardItemBase> onItemClick;
	public Action<BusinessRewardItemBase> onItemLongPress;
	public Action onItemPressUp;
	public Action onItemDrag;
	public Action<ApparelPressDetector, bool> onPressOther;
	private List<EvtBusinessReward> rankingRewards = new List<EvtBusinessReward>();
	private EvtBusiness evt;

	// 初期化
	public void InitializeView(EvtBusiness evt, List<int> itemIndex, BusinessRewardModel.CurrentState currentState)
	{
		this.evt = evt;
		SetNowRanking(currentState.currentRanking);
		GenerateItems();

		foreach (var detector in pressDetectors)
		{
			detector.onPressed = OnPressOther;
		}
	}

	/** 現在のランキングを表示する */
	private void SetNowRanking(int? nowRanking)
	{
		// A null ranking is shown as a dash inside the localized text.
		string nowRankString = nowRanking == null ? "-" : nowRanking.ToString();
		ranking.text = Localization.Format("BusinessRewardRankingView.Ranking", nowRankString);
	}

	// アイテム生成
	private void GenerateItems()
	{
		rankItems.Clear();
		rankingRewards.Clear();
		foreach (var reward in evt.rewards)
		{
			if (reward.category == EvtBusinessReward.Category.Ranking)
			{
				// Keeps one reward per band: rewards with bands (1,1), (1,1) and (2,3) leave two
				// entries, the first (1,1) and the (2,3).
				var sameLowerMemberReward = rankingRewards.Find(rankingReward =>
				{
					return rankingReward.rankingLower == reward.rankingLower
					&& rankingReward.rankingUpper == reward.rankingUpper;
				});

				if (sameLowerMemberReward == null)
				{
					rankingRewards.Add(reward);
				}
			}
		}
		SetupScrollView();
	}

	/** ScrollViewをセットアップ */
	private void SetupScrollView()
	{
		Action<int, BusinessRewardRankingListItem> onUpdateItem = ((index, listItem) =>
		{
			var reward = rankingRewards[index];
			if (reward.category == EvtBusinessReward.Category.Ranking)
			{
				bool duplicate = false;
				// Bounds become 0 when null, as the row stores them, so isMatch compares like with
				// like.
				var rankUpper = reward.rankingUpper ?? 0;
				var rankLower = reward.rankingLower ?? 0;
				// Stops at the first row that holds this band; if one is found, the passed row is
				// left untouched.
				foreach (BusinessRewardRankingListItem item in rankItems)
				{
					duplicate = item.isMatch(rankUpper, rankLower);
					if (duplicate)
					{
						break;
					}
				}

				if (!duplicate)
				{
					listItem.gameObject.name = $"item{index:000}";
					listItem.Initialize(evt, rankUpper, rankLower, EvtBusinessReward.Category.Ranking);
					listItem.onItemClick = OnItemClick;
					listItem.onItemLongPress = OnItemLongPress;
					listItem.onItemPressUp = OnItemPressUp;
					listItem.onItemDrag = OnItemDrag;
					rankItems.Add(listItem);
				}
			}
		});

		// The row count is the number of distinct bands, not the number of ranking rewards.
		scrollView.Initialize(rankingRewards.Count, itemPrefab.gameObject, DisplayCount, onUpdateItem);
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
	private void OnItemClick(BusinessRewardRankingListItem listItem, BusinessRewardItemBase item)
	{
		// The row argument is dropped; listeners get only the tapped reward item.
		if (onItemClick != null)
		{
			onItemClick(item);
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

	public void OnPressOther(ApparelPressDetector detector, bool isPressed)
	{
		if (onPressOther != null)
		{
			onPressOther(detector, isPressed);
		}
	}
}
