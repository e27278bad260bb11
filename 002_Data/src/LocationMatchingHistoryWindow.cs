/*
 * Shows a paged list of nicknames from the location matching marriage history, plus a "current /
 * limit" ticket count. Initialize resets to page 1 and calls UpdateView. UpdateView requests one
 * page, and when the reply arrives it overwrites currentPage, totalPage and perPage with the
 * server's values, rebuilds the pager and creates one row per entry. The pager's next and previous
 * callbacks go through ChangePage, which refetches only the list; the ticket count is fetched only
 * from UpdateView.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocationMatchingHistoryWindow : WindowUI
{
    /// <summary>
    /// Page size for the first request only; each reply replaces perPage with the server's value.
    /// </summary>
    private const int PerPage = 10;

    [SerializeField]
    private UIGrid grid;
    [SerializeField]
    private UILabel ticketAmountLabel;
    [SerializeField]
    private GameObject pagerPosition;
    [SerializeField]
    private GameObject loadingIconPosition;
    [SerializeField]
    private GameObject nobodyLabelObject;
    [SerializeField]
    private Prefab pagerPrefab;
    [SerializeField]
    private Prefab itemPrefab;
    [SerializeField]
    private UIScrollView scrollView;

    private int currentPage;
    private int totalPage;
    /// <summary>
    /// Sent with the next request, so after the first reply the server decides the page size.
    /// </summary>
    private int perPage;

    private List<Data.FriendUser> friendUsers = new List<Data.FriendUser>();

    public void Initialize()
    {
        currentPage = 1;
        totalPage = 1;
        perPage = PerPage;

        SetupPager();

        UpdateView();
    }

    private void UpdateView()
    {
        UpdateContentsView();
        UpdateTicketAmountView();
    }

    private void UpdateContentsView()
    {
        // Rows and pager are both removed before the request, so an old page is never shown with
        // the new pager; SetupPager creates a fresh pager once the reply is in.
        Util.DeleteAllChildren(grid.transform);
        Util.DeleteAllChildren(pagerPosition.transform);

        var loadingIcon = LoadingIcon.InstantiateTo(loadingIconPosition, false, LoadingIcon.Type.Default);

        Api.LocationMatchingApi.MarriageHistory(currentPage, perPage)
            .Done(pager =>
            {
                loadingIcon.Destroy();

                // The server's paging values win over the requested ones, e.g. asking for page 5
                // of 3 shows whatever page the reply names.
                currentPage = pager.currentPage;
                totalPage = pager.totalPages;
                perPage = pager.perPage;

                // A new list holds only this page's entries; earlier pages are not kept.
                friendUsers = new List<Data.FriendUser>(pager.entries);

                SetupPager();
                GenerateListItem();

                grid.repositionNow = true;
                grid.Reposition();

                scrollView.ResetPosition(); // もし画面回転でレイアウトが変わっていた場合に備えて元の位置に戻しておく
            })
            .AddTo(this);
    }

    private void GenerateListItem()
    {
        // An empty page shows the nobody label and creates no rows.
        if (friendUsers.Count == 0)
        {
            nobodyLabelObject.SetActive(true);
            return;
        }

        var i = 0;
        foreach (var pair in friendUsers)
        {
            var item = itemPrefab.InstantiateTo<LocationMatchingHistoryListItem>(grid.transform);
            // A zero-padded index prefix keeps text order equal to list order, e.g. "0009_" sorts
            // before "0010_", which unpadded "9_" and "10_" would not.
            item.gameObject.name = i.ToString("D4") + "_" + item.gameObject.name;
            item.Initialize(pair.nickname);
            i++;
        }
    }

    private void UpdateTicketAmountView()
    {
        Api.LocationMatchingApi.TicketAmount()
            .Done(amount =>
            {
                ticketAmountLabel.text = string.Format("{0} / {1}", amount.current, amount.limit);
            });
    }

    private void SetupPager()
    {
        var pagerItem = Util.InstantiateTo<PagerItem>(pagerPosition, pagerPrefab);

        // totalPage is 0 when there are no entries, so the pager shows 1 / 1 rather than 1 / 0.
        if (totalPage == 0)
        {
            // アイテムがない場合は1ページしかないのに等しい
            pagerItem.Initialize(1, 1);
        }
        else
        {
            pagerItem.Initialize(currentPage, totalPage);
        }

        // Next and previous share ChangePage, so the pager must pass the target page number
        // itself.
        pagerItem.onNextPage = ChangePage;
        pagerItem.onPrevPage = ChangePage;
        pagerItem.transform.parent = pagerItem.transform.parent; // NOTE: これやらないとGridの再配置で表示位置がユルユルになる
    }

    private void ChangePage(int page)
    {
        // Only the list is refreshed on a page change; the ticket label keeps its last value.
        currentPage = page;
        UpdateContentsView();
    }
}
