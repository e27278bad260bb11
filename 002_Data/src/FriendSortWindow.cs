/*
 * Lets the player pick a sort key (login, friendly or rank), an order, and the set of ranks 0–9 to
 * show, then hands those choices back through onDeside. Initialize rebuilds the ten rank badges
 * under the grid and syncs every sprite and badge to the passed-in state. The badges report
 * toggles to OnSelectIcon, which keeps the rank list in step. The sort and order buttons only
 * update local state and sprites, so nothing reaches the caller until OnDecideSort.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FriendSortWindow : WindowUI
{

    [SerializeField] private UISprite rankOrderEnable;
    [SerializeField] private UISprite rankOrderDisable;
    [SerializeField] private UISprite loginOrderEnable;
    [SerializeField] private UISprite loginOrderDisable;
    [SerializeField] private UISprite friendlyOrderEnable;
    [SerializeField] private UISprite friendlyOrderDisable;
    [SerializeField] private UISprite ascendingEnable;
    [SerializeField] private UISprite ascendingDisable;
    [SerializeField] private UISprite descendingEnable;
    [SerializeField] private UISprite descendingDisable;
    [SerializeField] private UIGrid rankItemGrid;
    [SerializeField] private UIButton allActiveButton;
    [SerializeField] private Prefab rankItemPrefab;

    const string stateLogin = "login";
    const string stateFriendly = "friendly";
    const string stateRank = "rank";

    string sortState;
    bool isDescend;

    public Action<List<int>, string, bool> onDeside;

    /// <summary>
    /// rankItems is indexed by rank, so the loops over 0..9 rely on CreateRankItems having added
    /// exactly ten badges in order.
    /// </summary>
    List<FriendSortRankItem> rankItems = new List<FriendSortRankItem>();
    List<int> ranks = new List<int>();

    public void Initialize(List<int> ranks, string sortState, bool isDescend)
    {
        // The list is kept by reference, so toggles in OnSelectIcon edit the caller's list
        // directly until OnAllActiveButton replaces it with a new one.
        this.ranks = ranks;
        this.sortState = sortState;
        this.isDescend = isDescend;
        rankItems.Clear();

        CreateRankItems();
        UpdateView();
    }

    void UpdateView()
    {
        SwitchAllActiveButton();
        SetActiveSortButton();
        SetActiveOrderButton();

        for (int i = 0; i < 10; i++)
        {
            rankItems[i].SetActive(ranks.Contains(i));
        }
    }

    /// <summary>
    /// A sortState that matches none of the three constants leaves all three keys shown as
    /// disabled.
    /// </summary>
    void SetActiveSortButton()
    {
        loginOrderEnable.gameObject.SetActive(sortState == stateLogin);
        loginOrderDisable.gameObject.SetActive(sortState != stateLogin);
        friendlyOrderEnable.gameObject.SetActive(sortState == stateFriendly);
        friendlyOrderDisable.gameObject.SetActive(sortState != stateFriendly);
        rankOrderEnable.gameObject.SetActive(sortState == stateRank);
        rankOrderDisable.gameObject.SetActive(sortState != stateRank);
    }

    void SetActiveOrderButton()
    {
        ascendingEnable.gameObject.SetActive(!isDescend);
        ascendingDisable.gameObject.SetActive(isDescend);
        descendingEnable.gameObject.SetActive(isDescend);
        descendingDisable.gameObject.SetActive(!isDescend);
    }

    void CreateRankItems()
    {
        Util.DeleteAllChildren(rankItemGrid.transform);
        for (int i = 0; i < 10; i++)
        {
            var item = rankItemPrefab.InstantiateTo<FriendSortRankItem>(rankItemGrid.transform);
            // The zero-padded prefix, e.g. 0003 for rank 3, gives each badge a name that sorts in
            // rank order.
            item.gameObject.name = i.ToString("D4") + item.gameObject.name;
            rankItems.Add(item);
            item.Initialize(i);
            item.onSelect = OnSelectIcon;
        }
    }

    public void OnRankSortButton()
    {
        sortState = stateRank;
        SetActiveSortButton();
    }

    public void OnFriendlySortButton()
    {
        sortState = stateFriendly;
        SetActiveSortButton();
    }

    public void OnLoginSortButton()
    {
        sortState = stateLogin;
        SetActiveSortButton();
    }

    public void OnAscendOrderButton()
    {
        isDescend = false;
        SetActiveOrderButton();
    }

    public void OnDescendOrderButton()
    {
        isDescend = true;
        SetActiveOrderButton();
    }

    public void OnDecideSort()
    {
        // With no rank selected, the window stays open and shows a notice instead of returning an
        // empty filter.
        if (ranks.Count <= 0)
        {
            ConfirmWindow.GenerateOK(Localization.Get("FriendSortWindow.Confirm.Message.None"));
            return;
        }

        if (onDeside != null)
        {
            onDeside(ranks, sortState, isDescend);
        }

        base.Close();
    }

    /// <summary>
    /// Keeps ranks sorted ascending and free of duplicates: enabling 7 on [2,9] gives [2,7,9], and
    /// disabling a rank that is absent changes nothing.
    /// </summary>
    public void OnSelectIcon(int rank, bool disable)
    {

        if (disable)
        {
            ranks.Remove(rank);
        }
        else
        {
            if (!ranks.Contains(rank))
            {
                ranks.Add(rank);
            }
        }

        ranks.Sort();
        SwitchAllActiveButton();
    }

    public void OnAllActiveButton()
    {
        //アクティブにする
        for (int i = 0; i < 10; i++)
        {
            rankItems[i].SetActive(true);
        }

        // A fresh 0..9 list replaces the stored one, which also ends the link to the list given to
        // Initialize.
        ranks = GetDefaultRanks();
        SwitchAllActiveButton();
    }

    List<int> GetDefaultRanks()
    {
        List<int> intList = new List<int>();

        for (int i = 0; i < 10; i++)
        {
            intList.Add(i);
        }

        return intList;
    }

    void SwitchAllActiveButton()
    {
        // The all-on button can be clicked only while at least one of the ten ranks is off.
        if (ranks.Count >= 10)
        {
            allActiveButton.isEnabled = false;
        }
        else
        {
            allActiveButton.isEnabled = true;
        }
    }
}
