/*
 * One ranking band of the reward screen: a header with the band's rank range and a grid of child
 * reward items. Initialize stores the band's bounds, lets SetRank choose and fill the header, then
 * rebuilds the grid from the event's Ranking rewards. When both bounds are null, the band takes
 * all remaining ranks: SetRank sets isAfter, and every Ranking reward is listed. Otherwise, only
 * rewards whose bounds match exactly are listed. Child clicks, long presses, drags and releases
 * are forwarded, and the band tracks which child is selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バルーンガチャの報酬仕分け画面の報酬ランキング別の獲得リストクラス
/// </summary>
public class BalloonRewardRankingListItem : MonoBehaviour
{
    /// <summary>
    /// Values start at 1 so they equal rank numbers; RankAfter4 is 4.
    /// </summary>
    enum RewardRank {
        Rank1 = 1,
        Rank2,
        Rank3,
        RankAfter4
    }

    #region UnityField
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

    #endregion

    public Action<BalloonRewardItemBase> onItemClick;
    public Action<BalloonRewardItemBase> onItemLongPress;
    public Action onItemPressUp;
    public Action onItemDrag;

    BalloonRewardItemBase currentChildItem;
    List<GameObject> childItemList = new List<GameObject>();
    List<BalloonRewardRankingChildListItem> childListItems = new List<BalloonRewardRankingChildListItem>();


    /// <summary>
    /// Band bounds set in Initialize, with null stored as 0, and compared in isMatch and
    /// GenerateRewardItems.
    /// </summary>
    int listRankUpper = -1;
    int listRankLower = int.MaxValue;
    /// <summary>
    /// Set only by SetRank's both-null branch; makes GenerateRewardItems list every Ranking reward.
    /// </summary>
    bool isAfter = false;

    public void Initialize(EvtBalloon evt, int? rankUpper, int? rankLower)
    {
        // Bounds are stored with null as 0, but SetRank receives the original nullable values, so
        // its both-null test still sees null.
        listRankUpper = rankUpper ?? 0;
        listRankLower = rankLower ?? 0;
        SetRank(evt, rankUpper, rankLower);

        GenerateChildItems(evt);
    }

    private void GenerateChildItems(EvtBalloon evt)
    {
        // 子供を全て消す
        Util.DeleteAllChildren(grid.transform);

        // 保持しておいたクラスを削除
        childListItems.Clear();

        // Unity runs a coroutine straight through to its first yield, and GenerateRewardItems
        // yields only after its loop, so every child exists before the grid is repositioned below.
        StartCoroutine(GenerateRewardItems(evt));

        grid.Reposition();
        grid.repositionNow = true;
    }

    /// <summary>
    /// Creates a child under the grid, names it e.g. childItem003 for index 3, initialises it with
    /// the reward and routes its callbacks through this band.
    /// </summary>
    GameObject InstantiateChildItem(EvtBalloonReward reward, int index)
    {
        var currentItem = Util.InstantiateTo<BalloonRewardRankingChildListItem>(grid.gameObject, itemPrefab);

        currentItem.name = string.Format("childItem{0:000}", index);

        currentItem.Initialize(reward);

        currentItem.onItemClick = this.OnItemClick;
        currentItem.onItemLongPress = this.OnItemLongPress;
        currentItem.onItemPressUp = this.OnItemPressUp;
        currentItem.onItemDrag = this.OnItemDrag;

        childListItems.Add(currentItem);

        return currentItem.gameObject;
    }

    void SetRank(EvtBalloon evt, int? rankUpper, int? rankLower)
    {
        // 残り全部の場合は最後から順位を割り出す
        if (rankUpper == null
            && rankLower == null)
        {
            // Starts at rank 1 and keeps the largest rankingLower among Ranking rewards; a null
            // lower bound compares false and is skipped. E.g. lower bounds 1, 3 and 10 give 10, so
            // the label shows 11 followed by rankAfterRewardText.
            int rank = (int)RewardRank.Rank1;
            foreach (var item in evt.rewards)
            {
                if (item.category == EvtBalloonReward.Category.Ranking
                    && rank < item.rankingLower)
                {
                    rank = item.rankingLower ?? 0;
                }
            }
            var text = (rank + 1).ToString() + rankAfterRewardText;
            rankAfter4Label.text = text;
            isAfter = true;
            return;
        }

        // The rank 1 to 3 header objects show only for an upper bound of 1, 2 or 3; any other
        // upper bound shows rankAfter4.
        rank1.SetActive(rankUpper == (int)RewardRank.Rank1);
        rank2.SetActive(rankUpper == (int)RewardRank.Rank2);
        rank3.SetActive(rankUpper == (int)RewardRank.Rank3);
        rankAfter4.SetActive(rankUpper != (int)RewardRank.Rank1 && rankUpper != (int)RewardRank.Rank2 && rankUpper != (int)RewardRank.Rank3);
        string baseRankText;

        // True only when both bounds are set and equal, which gives a single rank: e.g. 2 and 2
        // give 2, unit and reward text, while 4 and 10 give 4, unit, divider, 10, unit and reward
        // text.
        if (rankUpper == rankLower && rankUpper != null == (rankLower != null))
        {
            baseRankText = rankUpper + rankUnitText + rewardText;
        }
        else
        {
            baseRankText = rankUpper + rankUnitText + rankDivText + rankLower + rankUnitText + rewardText;
        }
        // The same text goes to all four labels, whichever header is active.
        rank1Label.text = baseRankText;
        rank2Label.text = baseRankText;
        rank3Label.text = baseRankText;
        rankAfter4Label.text = baseRankText;
    }

    /// <summary>
    /// True when this band was initialised with exactly these bounds, with nulls stored as 0.
    /// </summary>
    public bool isMatch(int upper, int lower)
    {
        return (listRankUpper == upper && listRankLower == lower);
    }

    IEnumerator GenerateRewardItems(EvtBalloon evt)
    {
        int countIndex = 0;
        foreach (var reward in evt.rewards)
        {
            // Missing bounds become 0, matching how Initialize stored this band's bounds.
            int rankingUpper = reward.rankingUpper.GetValueOrDefault();
            int rankingLower = reward.rankingLower.GetValueOrDefault();
            if (reward.category == EvtBalloonReward.Category.Ranking)
            {
                if (isAfter)
                {
                    childItemList.Add(InstantiateChildItem(reward, countIndex));
                    countIndex++;
                }
                else
                {
                    if (listRankUpper == rankingUpper
                    && listRankLower == rankingLower)
                    {
                        childItemList.Add(InstantiateChildItem(reward, countIndex));
                        countIndex++;
                    }
                }
            }
        }
        yield return null;
    }

    void OnItemPressUp()
    {
        if (onItemPressUp != null)
        {
            onItemPressUp.Invoke();
        }
    }

    void OnItemDrag()
    {
        if (onItemDrag != null)
        {
            onItemDrag.Invoke();
        }
    }

    void OnItemClick(BalloonRewardItemBase item)
    {
        CheckIsSelect(item);
        if (onItemClick != null)
        {
            onItemClick.Invoke(item);
        }
    }

    void OnItemLongPress(BalloonRewardItemBase item)
    {
        if (onItemLongPress != null)
        {
            onItemLongPress.Invoke(item);
        }
    }

    /// <summary>
    /// Hides the previously selected child's icon even when the same child is clicked again, then
    /// records the new child.
    /// </summary>
    void CheckIsSelect(BalloonRewardItemBase childItem)
    {
        if (currentChildItem != null)
        {
            if (currentChildItem != null)
            {
                currentChildItem.HideSelectIcon();
            }
        }
        currentChildItem = childItem;
    }

}
