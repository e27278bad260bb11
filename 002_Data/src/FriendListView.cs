/*
 * Drives a paged friend list screen with tabs for friends, sent and received requests, tugutomo,
 * relatives, bookmarks, a matching suggestion and a block list. Selecting a tab goes through
 * ChangeTabType, which either draws the cached list with UpdateView or calls RefreshView, which
 * clears the grid, shows a loading icon and fetches through LoadModels. Each fetch callback stores
 * the entries and total pages per tab and then redraws through UpdateView. The per-tab lists, page
 * dictionaries, search name and sort settings are shared by all handlers. Sort choices are kept in
 * PlayerPrefs between sessions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Model;
using Api;
using UniRx;
using UniPromise;

/// <summary>
/// The list widgets are rebuilt from scratch on every redraw: DeleteContents empties the grid and
/// search slot, then a Set*Contents method instantiates one prefab per entry and wires its
/// callbacks back to the handlers in this class.
/// </summary>
public class FriendListView : BaseUI
{
    // 座標定数
    private const float contentsY = 90.0f;
    /// <summary>
    /// Grid local Y positions: contentsY (90) is the default applied by UpdateView,
    /// contentsYWithButton (30) is used by the Friend and FriendReceived tabs, and
    /// contentsYWithSearchItem (-140) leaves room for the search item above the FriendSent list.
    /// </summary>
    private const float contentsYWithButton = 30.0f;
    private const float contentsYWithSearchItem = -140.0f;
    
    // アタッチ系
    [SerializeField]
    private UIToggle friendToggle = null; // 友達タブ
    [SerializeField]
    private UIToggle tugutomoToggle = null; // つぐともタブ
    [SerializeField]
    private UIToggle relativeToggle = null; // 親族タブ
    [SerializeField]
    private UIToggle bookmarkToggle = null; // ブックマークタブ
    [SerializeField]
    private UIToggle blockListToggle = null; // ブロック一覧タブ
    [SerializeField]
    private UIToggle otherToggle = null; // その他タブ
    [SerializeField]
    private UIScrollView scrollView = null; // スクロールビュー
    [SerializeField]
    private GameObject scrollBar = null; // スクロールバー
    [SerializeField]
    private UIGrid scrollContentsGrid = null; // スクロールビューの中身
    [SerializeField]
    private Prefab friendAvatarItemPrefab = null; // アバターアイテムコンポーネントのプレハブ
    [SerializeField]
    private Prefab friendInventoryItemPrefab = null; // インベントリアイテムコンポーネントのプレハブ
    [SerializeField]
    private Prefab friendOtherItemPrefab = null; // その他アイテムコンポーネントのプレハブ
    [SerializeField]
    private Prefab friendSearchItemPrefab = null; // 友達検索アイテムコンポーネントのプレハブ
    [SerializeField]
    private GameObject loadingIcon = null; // ローディングアイコン
    [SerializeField]
    private FriendTab friendTab = null; // ふれんどタブ
    [SerializeField]
    private Prefab pagerPrefab = null; // ページャ
    [SerializeField]
    private GameObject friendSearchItemPos = null; // 友達検索アイテムのポジション
    [SerializeField]
    private GameObject pagerItemPos = null; // ページャーアイテムのポジション
    [SerializeField]
    private GameObject sortButtonPos = null; // 並び順ボタン
    [SerializeField]
    private UILabel sortButtonLabel = null ; // 並び順ボタンのラベル
    [SerializeField]
    private UIInput nameInput = null;   // 利用名入力欄
    [SerializeField]
    private GameObject filterTab = null; // 絞り込みタブ
    [SerializeField]
    private UISprite areaBackground = null; // エリア背景
    [SerializeField]
    private UISprite scrollBarBack = null; // スクロールバー背景
    [SerializeField]
    private UISprite scrollBarFore = null; // スクロールバー前景
    [SerializeField]
    private GameObject friendRequestCountBadge = null; // 友達申請バッジ
    [SerializeField]
    private UILabel friendRequestCountLabel = null; // 友達申請数
    [SerializeField]
    private GameObject tugutomoRequestCountBadge = null; // つぐとも申請バッジ
    [SerializeField]
    private UILabel tugutomoRequestCountLabel = null; // つぐとも申請数

    // 描画用
    private bool initialized = false;

    // 現在のタブの状態
    private FriendListTabType currentTabType;

    // 検索系
    private string sortState;
    /// <summary>
    /// Sort direction, read from PlayerPrefs and sent with RealUsers and GameUsers requests; true
    /// means descending.
    /// </summary>
    private bool isDescend;
    /// <summary>
    /// Name filter sent with the Friend and Tugutomo fetches; cleared on every tab change and set
    /// from nameInput by SearchUserName.
    /// </summary>
    private string searchName;
    /// <summary>
    /// Set after a name search on the Friend tab so the next switch back to it refetches instead of
    /// showing the filtered cache.
    /// </summary>
    private bool isRealFriendSearched;
    private bool isTuguTomoSearched; // つぐとも検索した場合
    
    // モデル系
    private List<RelationUserModel> relativeModels = new List<RelationUserModel>();
    /// <summary>
    /// Cached entries per tab. ChangeTabType treats an empty list as "not yet loaded" and fetches
    /// again, so clearing a list is how handlers force a reload on the next visit.
    /// </summary>
    private List<FriendModel> realModels = new List<FriendModel>();
    private List<FriendModel> tugutomoModels = new List<FriendModel>();
    private List<FriendModel> bookmarkModels = new List<FriendModel>();
    private List<FriendModel> blockListModels = new List<FriendModel>();
    private List<FriendRequestModel> realSentRequestModels = new List<FriendRequestModel>();
    private List<FriendRequestModel> realReceivedRequestModels = new List<FriendRequestModel>();
    /// <summary>
    /// Current page per tab, starting at 1. Every tab type gets an entry in Initialize, so lookups
    /// here do not miss.
    /// </summary>
    private Dictionary<FriendListTabType, int> tabPages = new Dictionary<FriendListTabType, int>();
    /// <summary>
    /// Total pages per tab as reported by the last fetch; a value of 0 means the server returned no
    /// data.
    /// </summary>
    private Dictionary<FriendListTabType, int> tabTotalPages = new Dictionary<FriendListTabType, int>();

    // ランク
    private const string ranksKey = "Beldatra/littlebigfamily/Friend/Ranks";
    /// <summary>
    /// Rank filter passed to the friend fetches and the sort window; loaded from PlayerPrefs as a
    /// comma separated list of ints.
    /// </summary>
    private List<int> ranks = new List<int>();

    // 並び順Key
    private const string sortStateKey = "Beldatra/littlebigfamily/Friend/SortState";
    private const string descendKey = "Beldatra/littlebigfamily/Friend/Descend";
    private const string stateRank = "rank";
    private const string stateFriendly = "friendly";
    private const string stateLogin = "login";
    
    /// <summary>
    /// Dictionary.Add throws on a key that already exists, so this method can run only once per
    /// instance. The order matters: pages are filled before any fetch reads tabPages, sort settings
    /// load before the label is built, and OpenProccess picks and draws the first tab.
    /// </summary>
    public void Initialize()
    {
        // While this is false, UpdateView only records the tab and returns, so redraws triggered
        // while the opening toggle is being set draw nothing.
        initialized = false;
        foreach (FriendListTabType tabType in Enum.GetValues(typeof(FriendListTabType))) {
            tabPages.Add(tabType, 1);
            tabTotalPages.Add(tabType, 1);
        }
        friendTab.Initialize();
        friendTab.OnTabChanged = ChangeTabType;
        LoadSortSetting();
        SetSortButtonLabel();
        sortButtonPos.SetActive(false);
        areaBackground.gameObject.SetActive(false);
        OpenProccess();
        // Popularity is fetched on its own; its first handler pushes the value to the game
        // controller and the second refreshes the request badges on this screen.
        FriendModel.Popularity()
            .Done(fp =>
            {
                IngameController.Instance.UpdateUserPopularity(fp.popularity);
            })
            .Done(_ =>
            {
                RefreshCountUIBadgeView();
            })
            .AddTo(this);
    }

    // 開き始時の処理
    private void OpenProccess()
    {
        // At home the Friend tab opens. When visiting a neighbor, the tab matches the first
        // relationship found in the order real friend, game friend, relation, bookmark, falling
        // back to Friend.
        var selectTubType = FriendListTabType.Friend;
        if (!SceneContext.IsHome) {
            // Away from home the current user must be a NeighborUserModel; the `as` cast yields
            // null otherwise and the property reads below would throw.
            var neighborUser = IngameController.Instance.User as NeighborUserModel;
            if (neighborUser.IsRealFriend) {
                selectTubType = FriendListTabType.Friend;
            }
            else if (neighborUser.IsGameFriend) {
                selectTubType = FriendListTabType.Tugutomo;
            }
            else if (neighborUser.IsRelation) {
                selectTubType = FriendListTabType.Relative;
            }
            else if (neighborUser.IsBookmark) {
                selectTubType = FriendListTabType.Bookmark;
            }
        }
        // Switching the toggle that matches the chosen tab makes the tab bar agree with the
        // content drawn below; Other and Block both map to the Other toggle.
        switch (selectTubType) {
            case FriendListTabType.Tugutomo:
                tugutomoToggle.value = true;
                break;
            case FriendListTabType.Relative:
                relativeToggle.value = true;
                break;
            case FriendListTabType.Bookmark:
                bookmarkToggle.value = true;
                break;
            case FriendListTabType.Other:
                otherToggle.value = true;
                break;
            case FriendListTabType.Block:
                otherToggle.value = true;
                break;
            default:
                friendToggle.value = true;
                break;
        }

        // Set just before the first RefreshView so the fetch callback's UpdateView draws; anything
        // that ran earlier returned early.
        initialized = true;
        RefreshView(selectTubType);
    }

    // モデルの読み込み
    private void LoadModels(FriendListTabType friendListTab)
    {
        // Each case empties its cache, requests the current page for that tab and stores the
        // entries in the callback. Friend and Tugutomo pass the rank filter, sort order and search
        // name and finish through UpdatePager; the other cases record total pages themselves and
        // call UpdateView. Bookmarks have no paging. Other has no case, so nothing is fetched for
        // it.
        switch (friendListTab) {
            case FriendListTabType.Friend: // 友達
                realModels.Clear();
                FriendModel.RealUsers(tabPages[friendListTab], ranks, sortState, isDescend, searchName)
                    .WithLock()
                    .Done(pager => {
                        // The list is copied from the pager entries so later clears of realModels
                        // do not touch the pager object.
                        realModels = new List<FriendModel>(pager.Entries);
                        UpdatePager(pager, friendListTab);
                    }).AddTo(this);
                break;
            case FriendListTabType.FriendSent: // 友達申請中
                realSentRequestModels.Clear();
                FriendRequestModel.Sent(tabPages[friendListTab])
                    .WithLock()
                    .Done(pager => {
                        tabTotalPages[friendListTab] = pager.TotalPages;
                        realSentRequestModels = pager.Entries;
                        UpdateView(friendListTab);
                    }).AddTo(this);
                break;
            case FriendListTabType.FriendReceived: // 友達申請中からの申請
                realReceivedRequestModels.Clear();
                FriendRequestModel.Received(tabPages[friendListTab])
                    .WithLock()
                    .Done(pager => {
                        tabTotalPages[friendListTab] = pager.TotalPages;
                        realReceivedRequestModels = pager.Entries;
                        UpdateView(friendListTab);
                    }).AddTo(this);
                break;
            case FriendListTabType.Tugutomo: // つぐとも
                tugutomoModels.Clear();
                FriendModel.GameUsers(tabPages[friendListTab], ranks, sortState, isDescend, searchName)
                    .WithLock()
                    .Done(pager => {
                        tugutomoModels = pager.Entries;
                        UpdatePager(pager, friendListTab);
                    }).AddTo(this);
                break;
            case FriendListTabType.Relative: // 親族
                relativeModels.Clear();
                FriendModel.RelationUsers(tabPages[friendListTab])
                    .WithLock()
                    .Done(pager => {
                        tabTotalPages[friendListTab] = pager.TotalPages;
                        relativeModels = pager.Entries;
                        UpdateView(friendListTab);
                    }).AddTo(this);
                break;
            case FriendListTabType.Bookmark: // ブックマーク
                bookmarkModels.Clear();
                FriendModel.Bookmarks()
                    .WithLock()
                    .Done(models => {
                        bookmarkModels = new List<FriendModel>(models);
                        UpdateView(friendListTab);
                    }).AddTo(this);
                break;
            case FriendListTabType.Block: // ブロックリスト
                blockListModels.Clear();
                Api.ProposalBlockUserApi.Index(tabPages[friendListTab])
                    .WithLock()
                    .Done(pager => {
                        tabTotalPages[friendListTab] = pager.TotalPages;
                        blockListModels = pager.Entries;
                        UpdateView(friendListTab);
                    }).AddTo(this);
                break;
        }
    }

    // APIでデータ取得
    private void ChangeTabType(FriendListTabType friendListTab)
    {
        // Selecting the tab that is already current does nothing but re-record it, so a repeat
        // toggle event does not trigger a refetch.
        if (currentTabType != friendListTab) {
            var isFetchModelBeforeUpdateView = false;
            switch (friendListTab) {
            case FriendListTabType.Friend: // 友達
                // Refetch when the cache is empty; a previous name search on this tab also forces
                // one, because the cache holds the filtered result while searchName is cleared
                // just below.
                isFetchModelBeforeUpdateView = realModels.Count <= 0;
                if (isRealFriendSearched) {
                    isFetchModelBeforeUpdateView = true;
                    isRealFriendSearched = false;
                }
                SetSortButtonLabel();
                break;
            case FriendListTabType.FriendSent: // 友達申請中
                isFetchModelBeforeUpdateView = realSentRequestModels.Count <= 0;
                SetSortButtonLabel();
                break;
            case FriendListTabType.FriendReceived: // 友達申請中からの申請
                isFetchModelBeforeUpdateView = realReceivedRequestModels.Count <= 0;
                break;
            case FriendListTabType.Tugutomo: // つぐとも
                isFetchModelBeforeUpdateView = tugutomoModels.Count <= 0;
                if (isTuguTomoSearched) {
                    isFetchModelBeforeUpdateView = true;
                    isTuguTomoSearched = false;
                }
                break;
            case FriendListTabType.Relative:  // 親族
                isFetchModelBeforeUpdateView = relativeModels.Count <= 0;
                break;
            case FriendListTabType.Bookmark: // ブックマーク
                isFetchModelBeforeUpdateView = bookmarkModels.Count <= 0;
                break;
            // The Other tab has no cached list; its content is fetched while it is drawn in
            // SetOtherContents.
            case FriendListTabType.Other:
                isFetchModelBeforeUpdateView = false;
                break;
            case FriendListTabType.Block:  // ブロックリスト
                isFetchModelBeforeUpdateView = blockListModels.Count <= 0;
                break;
            }
            // Each tab switch drops the name filter and empties the input so a search never
            // carries over to another tab.
            searchName = string.Empty;
            nameInput.RemoveFocus();
            nameInput.value = string.Empty;
            if (isFetchModelBeforeUpdateView) {
                RefreshView(friendListTab);
            }
            else {
                UpdateView(friendListTab);
            }
        }
        currentTabType = friendListTab;
    }

    // フレンドリスト情報を再取得してコンテンツを更新
    private void RefreshView(FriendListTabType friendListTab)
    {
        // コンテンツの生成
        DeleteContents();
        // The loading icon shows until the fetch callback reaches UpdateView, which deletes the
        // children of loadingIcon.
        LoadingIcon.InstantiateTo(loadingIcon, false);
        LoadModels(friendListTab);
        // Badges are refreshed on each refetch because accepts, cancels and offers that lead here
        // change the request counts.
        RefreshCountBadgeView();
    }

    // フレンドリスト画面コンテンツの更新(フレンドリスト情報は再取得しない)
    private void UpdateView(FriendListTabType tabType)
    {
        // The tab is recorded before the initialized check; SetFriendContents and SetupPager read
        // currentTabType to decide what to draw.
        currentTabType = tabType;
        // 開いた時点ではsceneContextシーンにいないため描画処理は行わない
        if (!initialized) {
            return;
        }

        // ローディングアイコン削除
        Util.DeleteAllChildren(loadingIcon.transform);
        DeleteContents();
        // Resets the grid to the default Y, the scroll bar and the background on every redraw; the
        // tab methods then move the grid or hide parts as they need.
        SetContentsGridPosition(contentsY);
        scrollView.enabled = true;
        scrollBar.SetActive(true);
        areaBackground.gameObject.SetActive(true);
        pagerItemPos.SetActive(true);

        switch (tabType) {
            case FriendListTabType.Tugutomo: // tsugutomo
                SetTugutomoContents();
                SwitchPager(true);
                break;
            case FriendListTabType.Relative: // 親族
                SetRelativeContents();
                SwitchPager(true);
                break;
            case FriendListTabType.Bookmark: // ブックマーク
                SetBookmarkContents();
                SwitchPager(false);
                break;
            case FriendListTabType.Other: // その他
                SetOtherContents();
                SwitchPager(false);
                break;
            case FriendListTabType.Block: // ブロックリスト
                SetBlockContents();
                SwitchPager(true);
                break;
            // Friend, FriendSent and FriendReceived all land here; SetFriendContents branches on
            // currentTabType among them.
            default: // 友達
                SetFriendContents();
                SwitchPager(true);
                break;
        }
    }

    // ページャーの表示非表示によるサイズの切り替え
    private void SwitchPager(bool isUsePager)
    {
        // With the pager hidden the background and both scroll bar sprites grow by 40 units to use
        // the space it leaves, e.g. the background goes from 460 to 500.
        pagerItemPos.SetActive(isUsePager);
        const int AreaBackgroundHeightOnPager = 460;
        const int AreaBackgroundHeightOffPager = 500;
        const int ScrollBarHeightOnPager = 420;
        const int ScrollBarHeightOffPager = 460;
        if (isUsePager) {
            areaBackground.height = AreaBackgroundHeightOnPager;
            scrollBarBack.height = ScrollBarHeightOnPager;
            scrollBarFore.height = ScrollBarHeightOnPager;
        }
        else {
            areaBackground.height = AreaBackgroundHeightOffPager;
            scrollBarBack.height = ScrollBarHeightOffPager;
            scrollBarFore.height = ScrollBarHeightOffPager;
        }
    }

    // ページャーの生成
    private void SetupPager()
    {
        // ページャーの生成
        var pager = Util.InstantiateTo<PagerItem>(pagerItemPos, pagerPrefab);
        // With no data the pager still appears as page 1 of 1 instead of 1 of 0.
        if (tabTotalPages[currentTabType] == 0) { // データのない場合は１ページ分の状態を描画する
            pager.Initialize(1, 1);
        } 
        else {
            pager.Initialize(tabPages[currentTabType], tabTotalPages[currentTabType]);
        }
        // Both buttons share this handler; it reads currentTabType when fired, stores the new page
        // for that tab and refetches it.
        Action<int> onChangePager = (page) => {
            tabPages[currentTabType] = page;
            RefreshView(currentTabType);
        };
        pager.onNextPage = onChangePager;
        pager.onPrevPage = onChangePager;
        pager.transform.parent = pager.transform.parent;
    }

    // フレンドリクエスト送信、受信のアイテム生成
    private FriendAvatarItem GenerateAvatarItem(RelationUserModel relationUser, int num)
    {
        var item = Util.InstantiateTo<FriendAvatarItem>(scrollContentsGrid.gameObject, friendAvatarItemPrefab);
        // The index is zero padded to four digits so names sort in index order as text, e.g.
        // "0009_" before "0010_"; above 9999 the padding no longer holds.
        item.gameObject.name = num.ToString("D4") + "_" + item.gameObject.name;
        item.ReceiveFriendRequestSettings(relationUser, navigation);
        return item;
    }

    // フレンドリクエスト送信、受信のアイテム生成
    private FriendAvatarItem GenerateAvatarItem(FriendRequestModel friendRequest, int num)
    {
        var item = Util.InstantiateTo<FriendAvatarItem>(scrollContentsGrid.gameObject, friendAvatarItemPrefab);
        item.gameObject.name = num.ToString("D4") + "_" + item.gameObject.name;
        item.ReceiveFriendRequestSettings(friendRequest, navigation);
        return item;
    }
    
    // フレンドアイテム生成
    private FriendAvatarItem GenerateAvatarItem(FriendModel friend, int num, bool isBlock=false)
    {
        // isBlock is passed through to the item so block list entries are set up differently from
        // normal friend entries.
        var item = Util.InstantiateTo<FriendAvatarItem>(scrollContentsGrid.gameObject, friendAvatarItemPrefab);
        item.gameObject.name = num.ToString("D4") + "_" + item.gameObject.name;
        item.ReceiveFriendSettings(friend, isBlock, navigation);
        return item;
    }

    // インベントリーアイテム生成(テキスト)
    private FriendInventoryItem GenerateInventoryItem(string text, int num=0)
    {
        // num defaults to 0, so several message items created without an index share the same
        // "0000_" prefix.
        var item = Util.InstantiateTo<FriendInventoryItem>(scrollContentsGrid.gameObject, friendInventoryItemPrefab);
        item.gameObject.name = num.ToString("D4") + "_" + item.gameObject.name;
        item.ReceiveSettings(text);
        return item;
    }
    
    // インベントリーアイテム生成(画像)
    private FriendInventoryItem GenerateInventoryItem(Model.MstRank.Categories category, int num=0)
    {
        var item = Util.InstantiateTo<FriendInventoryItem>(scrollContentsGrid.gameObject, friendInventoryItemPrefab);
        item.gameObject.name = num.ToString("D4") + "_" + item.gameObject.name;
        item.ReceiveSettings(category);
        return item;
    }

    // 友達タブの描画
    private void SetFriendContents()
    {
        // ページャーの生成
        Util.DeleteAllChildren(pagerItemPos.transform);
        // friendTab, the sub-tab bar for Friend, FriendSent and FriendReceived, and the sort
        // button are shown only for this group of tabs.
        sortButtonPos.SetActive(true);
        friendTab.gameObject.SetActive(true);

        bool isPager = false;
        int listCount = 0;
        switch (currentTabType) {
            // 本当の友達
            case FriendListTabType.Friend: 
            {
                SetContentsGridPosition(contentsYWithButton);
        
                listCount = realModels.Count;
                for (int i = 0; i < listCount; i++) {
                    var item = GenerateAvatarItem(realModels[i], i);
                    item.onGotoOther = OnGotoOther;
                    item.onDelete = OnDelete;
                }
                // isPager decides between a pager and a "no friends" message; see IsDataExists for
                // why an empty page can still count as data.
                isPager = IsDataExists(listCount);
                filterTab.SetActive(true);
                break;
            }
            // 友達申請の送信済み
            case FriendListTabType.FriendSent: 
            {
                SetContentsGridPosition(contentsYWithSearchItem);
                
                // 友達探すボタンの生成
                listCount = realSentRequestModels.Count;
                // The search item sits in its own slot outside the grid and is given the current
                // real friend list; offers made from it go to OnOffer.
                var searchItem = Util.InstantiateTo<FriendSearchItem>(friendSearchItemPos, friendSearchItemPrefab);
                searchItem.FriendList = realModels;
                searchItem.OnFriendRequestListener = OnOffer;
                
                // アバターアイテムの生成
                for (int i = 0; i < listCount; i++) {
                    var item = GenerateAvatarItem(realSentRequestModels[i], i);
                    item.onCancel = OnCancel;
                    item.onCancelBlock = OnCancelBlock;
                }
                isPager = IsDataExists(listCount);
                filterTab.SetActive(false);
                break;
            }
            // 友達申請の受信済み
            case FriendListTabType.FriendReceived: 
            {
                SetContentsGridPosition(contentsYWithButton);
                
                listCount = realReceivedRequestModels.Count;
                for (int i = 0; i < listCount; i++) {
                    var item = GenerateAvatarItem(realReceivedRequestModels[i], i);
                    item.onAccept = OnAccept;
                }
                isPager = IsDataExists(listCount);
                filterTab.SetActive(false);
                break;
            }
        }

        // The pager slot is emptied again before SetupPager so only one pager instance exists
        // under pagerItemPos.
        if (isPager) {
            // ページャーの生成
            Util.DeleteAllChildren(pagerItemPos.transform);
            SetupPager();
        }
        else {
            // インベントリーアイテムの生成
            var message = Localization.Format("FriendList.NotExistFriend");
            GenerateInventoryItem(message);
        }

        // Reposition lays out the new children now, repositionNow asks the grid to do it again on
        // its next update, and ResetPosition scrolls back to the top.
        scrollContentsGrid.Reposition();
        scrollContentsGrid.repositionNow = true;
        scrollView.ResetPosition();
    }
    
    // つぐともタブの描画
    private void SetTugutomoContents()
    {
        Util.DeleteAllChildren(pagerItemPos.transform);
        var listCount = tugutomoModels.Count;
        sortButtonPos.SetActive(true);
        friendTab.gameObject.SetActive(false);

        // Unlike the Friend group, this tab creates a pager even when the "no tugutomo" message is
        // shown.
        if (IsDataExists(listCount)) {
            for (int i = 0; i < listCount; i++) {
                var item = GenerateAvatarItem(tugutomoModels[i], i);
                item.onGotoOther = OnGotoOther;
                item.onDelete = OnDelete;
            }
        }
        else {
            // インベントリーアイテムの生成
            var message = Localization.Format("FriendList.NotExistTugutomo");
            GenerateInventoryItem(message);
        }
        filterTab.SetActive(true);

        SetupPager();

        scrollContentsGrid.Reposition();
        scrollContentsGrid.repositionNow = true;
        scrollView.ResetPosition();
    }

    /// <summary>
    /// Relative entries come as RelationUserModel, so items get offer, accept and cancel handlers
    /// besides the visit handler, letting a relative be asked or answered as a friend from here.
    /// </summary>
    private void SetRelativeContents()
    {
        Util.DeleteAllChildren(pagerItemPos.transform);
        var listCount = relativeModels.Count;
        sortButtonPos.SetActive(false);
        friendTab.gameObject.SetActive(false);

        if (IsDataExists(listCount)) {
            for (int i = 0; i < listCount; i++) {
                var item  = relativeModels[i];
                var friend = GenerateAvatarItem(item, i);
                friend.onGotoOther = OnGotoOther;
                friend.onOffer = OnOffer;
                friend.onAccept = OnAccept;
                friend.onCancel = OnCancel;
            }
        }
        else {
            // インベントリーアイテムの生成
            var message = Localization.Format("FriendList.NotExistRelative");
            GenerateInventoryItem(message);
        }

        SetupPager();

        scrollContentsGrid.Reposition();
        scrollContentsGrid.repositionNow = true;
        scrollView.ResetPosition();
    }

    private void SetBookmarkContents()
    {
        sortButtonPos.SetActive(false);
        friendTab.gameObject.SetActive(false);
        
        // Bookmark slots depend on the user's rank category: filled slots first, then an
        // empty-slot message for each unused slot up to the current category's limit, then a
        // locked slot per remaining index up to BookmarkCountMax.
        var rankCategory = Game.User.Rank.Category;
        for (int i = 0; i < bookmarkModels.Count; i++) {
            var friend = GenerateAvatarItem(bookmarkModels[i], i);
            friend.onGotoOther = OnGotoOther;
            friend.onDelete = OnDelete;
        }

        // 現在のランクで使えるブックマーク以外を「対象ランクの情報」と共に表示する
        for (int i = bookmarkModels.Count; i < FriendModel.BOOKMARK_LIMIT_BY_RANK_CATEGORY[rankCategory]; i++) {
            GenerateInventoryItem(Localization.Get("FriendList.EmptyBookmark"), i);
        }
        // For each locked index i, the category whose limit equals i is found and the category one
        // above it is shown. An index that matches no category's limit gets no item, so the list
        // can have gaps.
        for (int i = FriendModel.BOOKMARK_LIMIT_BY_RANK_CATEGORY[rankCategory]; i < FriendModel.BookmarkCountMax; i++) {
            foreach (var value in FriendModel.BOOKMARK_LIMIT_BY_RANK_CATEGORY) {
                if (value.Value == i) {
                    GenerateInventoryItem((Model.MstRank.Categories)(value.Key + 1), i);
                    break;
                }
            }
        }
        
        scrollContentsGrid.Reposition();
        scrollContentsGrid.repositionNow = true;
        scrollView.ResetPosition();
    }

    // その他
    private void SetOtherContents()
    {
        sortButtonPos.SetActive(false);
        friendTab.gameObject.SetActive(false);
        // This tab shows a single item, so scrolling is switched off and the scroll view is moved
        // back to its local origin.
        scrollBar.SetActive(false);

        var item = Util.InstantiateTo<FriendOtherItem>(scrollContentsGrid.gameObject, friendOtherItemPrefab);

        scrollView.ResetPosition();
        scrollView.transform.localPosition = UnityEngine.Vector3.zero;
        scrollView.enabled = false;

        // マッチングリストの一つを取得し描画する
        NeighborMatchingModel.Search(IngameController.Instance.User).Done(model =>
        {
            item.Initialize(model);
            item.onGotoOther = OnGotoOther;
        }).AddTo(this);
    }

    // ブロックリスト
    private void SetBlockContents()
    {
        Util.DeleteAllChildren(pagerItemPos.transform);
        var listCount = blockListModels.Count;
        sortButtonPos.SetActive(false);
        friendTab.gameObject.SetActive(false);

        if (IsDataExists(listCount)) {
            for (int i = 0; i < listCount; i++) {
                var friend = GenerateAvatarItem(blockListModels[i], i, isBlock: true);
                friend.onCancelBlock = OnCancelBlock;
            }
        }
        else {
            // インベントリーアイテムの生成
            var message = Localization.Format("FriendList.NotExistBlock");
            GenerateInventoryItem(message);
        }
        SetupPager();
        scrollContentsGrid.Reposition();
        scrollContentsGrid.repositionNow = true;
        scrollView.ResetPosition();
    }
    
    // ふあれんどボタン
    public void OnFriendButton()
    {
        // A toggle group fires this for the toggle being switched off as well as the one switched
        // on; only the one that became active continues.
        if (!UIToggle.current.value) {
            return;
        }
        // The Friend toggle reopens whichever sub-tab friendTab last had selected, which may be
        // Friend, FriendSent or FriendReceived.
        ChangeTabType(friendTab.CurrentFriendTabType);
    }

    // つぐともボタン
    public void OnTugutomoButton()
    {
        if (!UIToggle.current.value) {
            return;
        }
        ChangeTabType(FriendListTabType.Tugutomo);
    }
    
    // 親族ボタン
    public void OnRelativeButton()
    {
        if (!UIToggle.current.value) {
            return;
        }
        ChangeTabType(FriendListTabType.Relative);
    }
    
    // ブックマークボタン
    public void OnBookmarkButton()
    {
        if (!UIToggle.current.value) {
            return;
        }
        ChangeTabType(FriendListTabType.Bookmark);
    }
    
    // その他ボタン
    public void OnOtherButton()
    {
        if (!UIToggle.current.value) {
            return;
        }
        ChangeTabType(FriendListTabType.Other);
    }

    // ブロックリストボタン
    public void OnBlockListButton()
    {
        if (!UIToggle.current.value) {
            return;
        }
        ChangeTabType(FriendListTabType.Block);
    }

    // アバター選択ウィンドウを出して他の領地に遷移する
    private void OnGotoOther(int playerId)
    {
        // Only avatars with Workable set count toward the house capacity check.
        int houseSize = Game.User.HouseCapacityWithBonus;
        var workableAvatars = Game.User.Avatars.FindAll(a => a.Workable);
        int have = workableAvatars.Count;        

        // ハウスのアバターが一杯でないと出ない
        bool overHave = (houseSize <= have);
        if(overHave) {
            ButlerMessage(() => {
                SingletonBehaviour<AvatarManager>.Instance.SelectAvatarForOtherTerritory(avatar => {
                    GotoOther(avatar, playerId);
                });
            });
        }
        else {
            SingletonBehaviour<AvatarManager>.Instance.SelectAvatarForOtherTerritory(avatar => {
                GotoOther(avatar, playerId);
            });        
        }        
    }

    /// <summary>
    /// The callback is null checked so a caller may pass null and just show the message.
    /// </summary>
    private void ButlerMessage(Action onDisappeared)
    {
        ButlerMessagePopup.Generate(
            Localization.Get("ButlerMessagePopup.MyHouseInventoryMax"),
            () => { if (onDisappeared != null) { onDisappeared(); } },
            null);
    }

    // 他のところに遷移する
    private void GotoOther(AvatarModel avatar, int toPlayerId)
    {
        // The visit achievement is recorded and this UI is closed before the visit starts.
        IngameController.Instance.Achieve(MstAchievement.Categories.VisitNeighbor);
        navigation.BaseUI.Close();
        IngameController.Instance.VisitFriend(avatar, toPlayerId);
    }

    // ふれんど削除
    private void OnDelete(FriendUserModel friendUser, FriendModel friend)
    {
        // Runs only after the server confirms the deletion. For a bookmark entry the user's
        // friendCount drops by one and relativeModels is emptied so that tab refetches on its next
        // visit, then the current tab reloads.
        FriendModel.Delete(friend.Id)
            .Done(_ =>
            {
                if (friend.Category == FriendCategory.bookmark) {
                    var user = Game.User;
                    user.popularity.friendCount -= 1;
                    relativeModels.Clear();
                }
                RefreshView(currentTabType);
            }).AddTo(this);
    }

    // フレンド申請
    private void OnOffer(FriendUserModel friendUser, FriendCategory category)
    {        
        // 通信中にクリックができないように
        SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Normal);

        FriendRequestModel.Create(friendUser, category,
            // 正常のdoneの処理
            () =>
            {
                // AlreadyDestroyed guards the callbacks that touch this view, since the request
                // can finish after the screen has closed; the lock is still released.
                if (!AlreadyDestroyed()) {
                    RefreshView(currentTabType);
                }

                // ロック解除
                SingletonBehaviour<UIManager>.Instance.Unlock();
            },
            // 作られたFriendRequestModelにすでに友達かつぐともリクエストがきている場合備resolveに送られる
            () =>
            {
                if (AlreadyDestroyed()) {
                    SingletonBehaviour<UIManager>.Instance.Unlock();
                    return;
                }
                // The users are now friends, so the real friend and received request caches are
                // emptied so those tabs reload too.
                realModels.Clear();
                realReceivedRequestModels.Clear();
                RefreshView(currentTabType);

                var message = string.Empty;
                // Real and relation requests show the real friend message; any other category
                // shows the tugutomo message.
                if (category == FriendCategory.real || category == FriendCategory.relation) {
                    message = Localization.Format("FriendList.BecomeRealFriend");
                }
                else {
                    message = Localization.Format("FriendList.BecomeTugutome");
                }

                // ロック解除
                SingletonBehaviour<UIManager>.Instance.Unlock();

                ConfirmWindow.Generate(message, Localization.Format("FriendList.Ok"), null, null);
            },
            // フレンドリクエストのステータスがすでに承認済み、または拒否済みだった場合
            () =>
            {
                if (AlreadyDestroyed()) {
                    SingletonBehaviour<UIManager>.Instance.Unlock();
                    return;
                }
                // This path only redraws from the cache without a refetch before telling the user
                // the request was already made.
                UpdateView(currentTabType);

                var message = Localization.Format("FriendList.AlreadyOffered");
                // ロック解除
                SingletonBehaviour<UIManager>.Instance.Unlock();
                ConfirmWindow.Generate(message, Localization.Format("FriendList.Ok"), null, null);
            }
        ).Conflict(
            // 失敗
            (msg) =>
            {
                SingletonBehaviour<UIManager>.Instance.Unlock();
                ConfirmWindow.GenerateOK(msg);
            }
        ).AddTo(this);
    }

    // フレンド申請の承諾
    private void OnAccept(FriendUserModel friendUser, FriendRequestModel request)
    {
        // On success the accepted kind decides which cache is cleared and which received request
        // counter goes down; a game friend accept also adds one to friendCount.
        request.Accept().Done(friend =>
        {
            if (request.IsForReal) {
                // 本当の友達処理
                realModels.Clear();
                Game.User.popularity.DecrementRealFriendRequestCount();
            }
            else if (request.IsForGame) {
                // ゲーム友達
                tugutomoModels.Clear();
                Game.User.popularity.DecrementGameFriendRequestCount();
                Game.User.popularity.friendCount += 1;
            }
            RefreshView(currentTabType);
        }).Conflict(msg =>
        {
            var errorWindow = ConfirmWindow.Generate(msg, Localization.Get("FriendList.Ok"), null, null);
            // After a conflict the error is shown, and once OK is pressed the request counter is
            // still decremented and the list reloaded.
            errorWindow.onOK = (_) =>
            {
                if (request.IsForReal) {
                    // 本当の友達処理
                    realModels.Clear();
                    Game.User.popularity.DecrementRealFriendRequestCount();
                }
                else if (request.IsForGame) {
                    // ゲーム友達
                    tugutomoModels.Clear();
                    Game.User.popularity.DecrementGameFriendRequestCount();
                }
                RefreshView(currentTabType);
            };
        }).AddTo(this);
    }

    // フレンド申請キャンセル
    private void OnCancel(FriendUserModel friendUser, FriendRequestModel request)
    {
        // Success and failure both end in a refetch; on failure it waits until the error window is
        // dismissed.
        request.Cancel().WithLock().Done(_ =>
        {
            RefreshView(currentTabType);
        }).Conflict(errorString => 
        {
            var errorWindow = ConfirmWindow.Generate(errorString, Localization.Get("FriendList.Ok"), null, null);
            errorWindow.onOK = (_) =>
            {
                RefreshView(currentTabType);
            };
        }).AddTo(this);
    }
    
    // OnCancelBlock ブロック解除
    private void OnCancelBlock(FriendUserModel friendUser, FriendModel friend)
    {
        var message = Localization.Format("FriendList.ConfirmCancelBlock", friend.User.Nickname);
        var confirmWindow = ColorMessageConfirmWindow.GenerateYesNo(message);
        // Unblocking happens only when the yes button is chosen; the list reloads after the server
        // answers.
        confirmWindow.onOK = (_) =>
        {
            ProposalBlockUserApi.UnBlock(friend.User.Id).Done(u =>
            {
                RefreshView(currentTabType);
            }).AddTo(this);
        };
    }

    // 該当するデータが存在してるか
    private bool IsDataExists(int listCount)
    {
        // True when this page has entries or when paging exists at all. Example: page 2 of 2
        // returning no entries still gives true because tabPages is 2, so the pager stays and the
        // user can go back.
        return 0 < listCount || 1 < tabTotalPages[currentTabType] || 1 < tabPages[currentTabType] ;
    }

    #region CountBadge

    /// <summary>
    /// Updates this screen's badges and also pushes the received request total to the in-game UI
    /// root.
    /// </summary>
    private void RefreshCountBadgeView()
    {
        RefreshCountUIBadgeView();
        var p = Game.User.popularity;
        IngameController.Instance.IngameUIRoot.RefreshReceivedFriendRequestCount(p.ReceivedFriendRequestCount);
    }

    /// <summary>
    /// A badge is shown with its number only for a count above zero; zero or less hides it.
    /// </summary>
    private void RefreshCountUIBadgeView()
    {
        var p = Game.User.popularity;
        
        // 次グ友
        if (0 < p.receivedGameFriendRequestCount) {
            tugutomoRequestCountBadge.SetActive(true);
            tugutomoRequestCountLabel.text = p.receivedGameFriendRequestCount.ToString();
        }
        else {
            tugutomoRequestCountBadge.SetActive(false);
        }
        
        // 本当の友達
        if (0 < p.receivedRealFriendRequestCount) {
            friendRequestCountBadge.SetActive(true);
            friendRequestCountLabel.text = p.receivedRealFriendRequestCount.ToString();
        }
        else {
            friendRequestCountBadge.SetActive(false);
        }
    }

    #endregion

    /// <summary>
    /// Only Y is replaced, so the grid keeps its X and Z.
    /// </summary>
    private void SetContentsGridPosition(float posY)
    {
        var pos = scrollContentsGrid.transform.localPosition;
        pos.y = posY;
        scrollContentsGrid.transform.localPosition = pos;
    }

    // ふれんどコンテンツの削除
    private void DeleteContents()
    {
        // The search item lives outside the grid, so it is removed separately; otherwise it would
        // stay visible on tabs other than FriendSent.
        Util.DeleteAllChildren(scrollContentsGrid.transform);
        Util.DeleteAllChildren(friendSearchItemPos.transform);
    }

    // 並び順ボタンのタップ
    public void OnSortButton()
    {
        // A copy of ranks is passed so changes made in the window do not touch the field until
        // OnDesideSorting runs.
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<FriendSortWindow>();
        window.Initialize(new List<int>(ranks), sortState, isDescend);
        window.onDeside = OnDesideSorting;
    }
    
    // 並び順ボタンのラベルにテキストを設定する
    private void SetSortButtonLabel()
    {
        // An unknown sortState leaves the state text empty, so the label shows only the direction.
        string order = !isDescend ? Localization.Get("FriendListView.Order.Ascend") : Localization.Get("FriendListView.Order.Descend"); // 昇順、降順
        string state = string.Empty;
        if (sortState == stateRank) {
            state = Localization.Get("FriendSortWindow.SortState.Rank"); // ランク
        }
        else if (sortState == stateFriendly) {
            state = Localization.Get("FriendSortWindow.SortState.Friendly"); // 仲良し度
        }
        else if (sortState == stateLogin) {
            state = Localization.Get("FriendSortWindow.SortState.Login"); // ログイン順
        }
        sortButtonLabel.text = state + order;
    }

    // 並び順の設定後
    private void OnDesideSorting(List<int> ranks, string sortState, bool isDescend)
    {
        // 並び順の情報の更新
        this.ranks = ranks;
        this.sortState = sortState;
        this.isDescend = isDescend;
        SaveSortSetting(); // 並び順設定をローカルに保存する

        // 描画に使われるモデルの削除
        realModels.Clear();
        tugutomoModels.Clear();
        // The current tab, if it is Friend or Tugutomo, returns to page 1 and reloads right away;
        // other tabs ignore sorting.
        switch (currentTabType) {
            case FriendListTabType.Friend:
                tabPages[currentTabType] = 1;
                FriendModel.RealUsers(tabPages[currentTabType], ranks, sortState, isDescend, searchName)
                           .Done(pager => {
                    realModels = new List<FriendModel>(pager.Entries);
                    UpdatePager(pager, currentTabType);
                }).AddTo(this);
                break;
            case FriendListTabType.Tugutomo:
                tabPages[currentTabType] =1 ;
                FriendModel.GameUsers(tabPages[currentTabType], ranks, sortState, isDescend, searchName)
                           .Done(pager => {
                    tugutomoModels = pager.Entries;
                    UpdatePager(pager, currentTabType);
                }).AddTo(this);
                break;
        }
    }

    // ページャの更新
    private void UpdatePager(FriendPagerModel pager, FriendListTabType type)
    {
        tabTotalPages[type] = pager.TotalPages;
        // The sort label is shown only on these two tabs, so it is refreshed only for them before
        // the redraw.
        if (type == FriendListTabType.Friend || type == FriendListTabType.Tugutomo) {
            SetSortButtonLabel(); // 友達とfriendtabでのみラベルが表示されているため
        }
        UpdateView(type);
    }

    #region 並び順設定の保存・読み込み

    // 並び順の設定データをローカルに保存する
    private void SaveSortSetting()
    {
        // Ranks are stored as a comma separated string, e.g. [0, 3, 5] becomes "0,3,5".
        PlayerPrefs.SetString(ranksKey, ListToString(this.ranks));
        PlayerPrefs.SetString(sortStateKey, this.sortState);
        PlayerPrefs.SetInt(descendKey, this.isDescend ? 1 : 0);
        PlayerPrefs.Save();
    }

    // 並び順の設定データをローカルから読み込む
    private void LoadSortSetting()
    {
        // Defaults when no saved value exists: sort by rank, descending (stored as 1), and ranks 0
        // through 9.
        sortState = PlayerPrefs.GetString(sortStateKey, stateRank);
        isDescend = PlayerPrefs.GetInt(descendKey, 1) == 0 ? false : true;
        // デフォルトの値を作成する
        string defaultRanksString = ListToString(GetDefaultRanks());
        // 指定したKeyで値が見つからなかったらdefaultの値を返す
        string ranksString = PlayerPrefs.GetString(ranksKey, defaultRanksString);
        ranks = StringToList(ranksString);
    }

    // デフォルトのランクの設定リストを作る
    private List<int> GetDefaultRanks()
    {
        var list = new List<int>();
        // Ten ranks, 0 through 9, are selected by default.
        for (int i = 0; i < 10; i++) {
            list.Add(i);
        }
        return list;
    }

    /// <summary>
    /// An empty list gives an empty string; there is no trailing comma, e.g. [1, 2] gives "1,2".
    /// </summary>
    private string ListToString(List<int> ranks)
    {
        string ranksString = string.Empty;
        for (int i = 0; i < ranks.Count; i++) {
            if (i != 0) {
                ranksString += ",";
            }
            ranksString += ranks[i].ToString();
        }
        return ranksString;
    }

    private List<int> StringToList(string ranksString)
    {
        // Empty entries are dropped, so "" yields an empty list and "1,,2" yields [1, 2]; a
        // non-numeric entry makes Convert.ToInt32 throw a FormatException.
        var items = ranksString.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
        var list = new List<int>();
        foreach (var item in items) {
            list.Add(Convert.ToInt32(item));
        }
        return list;
    }

    #endregion

    #region 検索関連

    // キーボードのGoボタンのタップ
    public void OnSubmit()
    {
        SearchUserName();
    }

    // 利用者名の検索
    private void SearchUserName()
    {
        // The placeholder text counts as no input, so this clears the search and reloads page 1 of
        // the current tab.
        if(nameInput.value == nameInput.defaultText || nameInput.value == string.Empty) {
            tabPages[currentTabType] = 1;
            searchName = string.Empty;
            RefreshView(currentTabType);
        }
        else {
            tabPages[currentTabType] = 1;
            // The search always restarts at page 1. Only the Friend and Tugutomo fetches send
            // searchName, so on other tabs this just reloads the current page.
            searchName = nameInput.value;
            RefreshView(currentTabType);
            // Marks the searched tab so ChangeTabType refetches it unfiltered on the next visit.
            switch (currentTabType) {
                // 本当の友達
                case FriendListTabType.Friend: 
                    isRealFriendSearched = true;
                    break;
                case FriendListTabType.Tugutomo: 
                    isTuguTomoSearched = true;
                    break;
            }
        }
    }

    #endregion
}
