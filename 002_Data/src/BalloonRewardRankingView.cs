/*
 * Lists the balloon event's ranking reward bands in a recycling scroll view and shows the player's
 * current rank. InitializeView stores the event, writes the rank label and collects one Ranking
 * reward for each distinct upper and lower pair. It then passes their count to the scroll view,
 * whose per-row callback initialises a BalloonRewardRankingListItem for each band. Callbacks from
 * the bands and presses on other detectors are forwarded unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バルーンガチャの報酬仕分け画面のランキングリストUIクラス
/// </summary>
public class BalloonRewardRankingView : BaseUI
{
    const int DisplayCount = 8;
    /// <summary>
    /// Shown in place of a number when there is no current ranking.
    /// </summary>
    const string RankingNone = "-";

    [SerializeField]
    private Prefab itemPrefab;
    [SerializeField]
    private UIMultiColumnRollScrollView scrollView;
    [SerializeField]
    private UILabel ranking;
    [SerializeField]
    private string rankingUnit;
    [SerializeField]
    private ApparelPressDetector[] pressDetectors;

    public Action<BalloonRewardItemBase> onItemClick;
    public Action<BalloonRewardItemBase> onItemLongPress;
    public Action onItemPressUp;
    public Action onItemDrag;
    public Action<ApparelPressDetector, bool> onPressOther;


    EvtBalloon evt;
    List<BalloonRewardRankingListItem> rankItems = new List<BalloonRewardRankingListItem>();
    List<EvtBalloonReward> rankingRewards = new List<EvtBalloonReward>();

    public void InitializeView(EvtBalloon evt, List<int> itemIndex, BalloonRewardModel.CurrentState currentState)
    {
        this.evt = evt;

        // 現在のランキングを反映する
        SetNowRanking(currentState.currentRanking);

        GenerateItems();

        foreach(var pressDetector in pressDetectors) {
            pressDetector.onPressed = OnPressOther;
        }
    }

    /// <summary>
    /// nowRankingが無い場合はハイフンを表示する
    /// </summary>
    /// <param name="nowRanking"></param>
    void SetNowRanking(int? nowRanking)
    {
        // E.g. 12 shows 12 followed by rankingUnit, and null shows the hyphen followed by
        // rankingUnit.
        string rankString = (nowRanking == null) ? RankingNone : nowRanking.ToString();
        ranking.text = rankString + rankingUnit;
    }


    private void GenerateItems()
    {
        // 前回の残りを消去
        rankItems.Clear();
        rankingRewards.Clear();

        foreach (EvtBalloonReward eBR in evt.rewards)
        {
            if (eBR.category == EvtBalloonReward.Category.Ranking)
            {
                // Keeps only the first Ranking reward for each lower and upper pair; the band item
                // collects all rewards of its band itself. Two null bounds compare equal here.
                EvtBalloonReward existReward = rankingRewards.Find(
                    rankingReward => rankingReward.rankingLower == eBR.rankingLower
                    && rankingReward.rankingUpper == eBR.rankingUpper
                );
                if (existReward == null)
                {
                    rankingRewards.Add(eBR);
                }
            }
        }

        SetupScrollView();
    }

    private void SetupScrollView()
    {
        // The scroll view calls this with a data index and the row component to fill.
        Action<int, BalloonRewardRankingListItem> onUpdateItem = (index,listItem) =>
        {
            var reward = rankingRewards[index];
            if (reward.category == EvtBalloonReward.Category.Ranking)
            {
                // 重複するランキングrankをはじく
                bool isSameRank = false;
                // Null bounds become 0 before the comparison and before Initialize, so this
                // callback passes 0 rather than null.
                int rankingUpper = reward.rankingUpper.GetValueOrDefault();
                int rankingLower = reward.rankingLower.GetValueOrDefault();
                // If any row already set up holds the same bounds, this call leaves the row
                // untouched.
                foreach (var item in rankItems)
                {
                    isSameRank = item.isMatch(rankingUpper, rankingLower);
                    if (isSameRank) { break; }
                }

                if (!isSameRank)
                {
                    listItem.name = string.Format("item{0:000}", index);

                    listItem.Initialize(evt, rankingUpper, rankingLower);

                    listItem.onItemClick = this.OnItemClick;
                    listItem.onItemLongPress = this.OnItemLongPress;
                    listItem.onItemPressUp = this.OnItemPressUp;
                    listItem.onItemDrag = this.OnItemDrag;
                    rankItems.Add(listItem);
                }
            }
        };

        // The prefab is the row template, and DisplayCount is the number of rows displayed.
        scrollView.Initialize<BalloonRewardRankingListItem>(rankingRewards.Count, itemPrefab.gameObject, DisplayCount, onUpdateItem);
    }

    void OnItemPressUp()
    {
        if(onItemPressUp != null) {
            onItemPressUp.Invoke();
        }
    }

    void OnItemDrag()
    {
        if(onItemDrag != null) {
            onItemDrag.Invoke();
        }
    }

    /// <summary>
    /// No selection is tracked at this level; each band item tracks its own selected child.
    /// </summary>
    void OnItemClick(BalloonRewardItemBase item)
    {
        if(onItemClick != null) {
            onItemClick.Invoke(item);
        }
    }

    void OnItemLongPress(BalloonRewardItemBase item)
    {
        if(onItemLongPress != null) {
            onItemLongPress.Invoke(item);
        }
    }

    /// <summary>
    /// Only forwards the press; selection icons are not cleared here.
    /// </summary>
    public void OnPressOther(ApparelPressDetector detector, bool isPressed)
    {
        if(onPressOther != null) {
            onPressOther.Invoke(detector, isPressed);
        }
    }
}
