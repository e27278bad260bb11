/*
 * Shows the parade event's reward screen, which has four tabs: total-point rewards, pass-count
 * rewards, total-point ranking rewards and average-time ranking rewards. Every tab change goes
 * through UpdateView. It refreshes the banner, tab sprites, button locks and header labels, then
 * rebuilds the reward lists from EvtParade.Current.rewards and fills either the shared receive
 * scroll view or the ranking scroll view. Receiving a reward sends a request through
 * Game.User.ParadeBundle; only after it succeeds is the gain applied locally and a homing icon
 * launched. Clicking a costume reward opens a color picker and long-pressing it opens a recipe
 * detail panel; fields track both so that press-up, drag or an outside press can close them.
 */
using System;
using System.Collections.Generic;
using Model;
using UniRx;
using UnityEngine;

/// <summary>
/// Initialize must run before any tab handler. Until then currentTabType holds the enum default,
/// Point, and no list has been built.
/// </summary>
public class ParadeRewardView : NavigationUI
{
    /// <summary>
    /// Panel depth assigned to the FacilityPanel of every homing icon launched by the Gain methods.
    /// </summary>
    private const int FacilityReapUIPanelDepth = 580;
    /// <summary>
    /// Passed as the display count to both scroll views' Initialize. For the point and pass tabs,
    /// the number of list item prefabs created up front is bounded by the slot count the scroll
    /// view returns.
    /// </summary>
    private const int DisplayCount = 8;

    /// <summary>
    /// One button per tab. SwitchLockButtons disables the button of the tab already shown, so it
    /// cannot be pressed again.
    /// </summary>
    [Serializable]
    private struct TabButtons
    {
        public UIButton point;
        public UIButton pass;
        public UIButton ranking;
        public UIButton averageTimeRanking;
    }

	/// <summary>
	/// A pair of sprites for one tab. SwitchButtonIcons keeps exactly one of the pair active: busy
	/// for the current tab, idle for the others.
	/// </summary>
	[Serializable]
    private struct TabSprites
    {
        public UISprite busy;
        public UISprite idle;
    }

    /// <summary>
    /// Stored in currentTabType. It chooses which reward list, scroll view, selection field and
    /// tracked item list are in use.
    /// </summary>
    private enum TabType
    {
        Point,
        Pass,
        Ranking,
        AverageTimeRanking
    }

    [SerializeField] private TabSprites pointTabSprites;
    [SerializeField] private TabSprites passTabSprites;
    [SerializeField] private TabSprites rankingTabSprites;
	[SerializeField] private TabSprites averageTimeRankingTabSprites;
    [SerializeField] private TabButtons tabButtons;
    [SerializeField] private Prefab listItemPrefab;
    [SerializeField] private Prefab subjectPrefab;
    [SerializeField] private Prefab detailUIPrefab;

    [SerializeField] private UILabel menuTitleLabel;
    [SerializeField] private UILabel countLabel;
    [SerializeField] private UILabel descriptionLabel;

    [SerializeField] private UIGrid listItemGrid;
    [SerializeField] private UIMultiColumnRollScrollView receiveScrollView;
    [SerializeField] private UIMultiColumnRollScrollView rankingScrollView;

    [SerializeField] private GameObject eventBanner;
    [SerializeField] private GameObject detailUIPosition;

    /// <summary>
    /// Name of the sound played when a costume reward is clicked. Null or empty plays nothing.
    /// </summary>
    [SerializeField] private string itemClickSe;

    /// <summary>
    /// Initialize routes every detector to OnPressOther, so a press on any of them clears the
    /// select icons and closes the color picker.
    /// </summary>
    [SerializeField] private ApparelPressDetector[] pressDetectors;

    /// <summary>
    /// Rebuilt from scratch by CreateListItems on each UpdateView, in the order of
    /// EvtParade.Current.rewards. The two ranking lists hold at most one reward per (rankingLower,
    /// rankingUpper) band.
    /// </summary>
    private List<EvtParadeReward> pointRewards = new List<EvtParadeReward>();
    private List<EvtParadeReward> passCountRewards = new List<EvtParadeReward>();
    private List<EvtParadeReward> rankingRewards = new List<EvtParadeReward>();
    private List<EvtParadeReward> averageTimeRankingRewards = new List<EvtParadeReward>();

    /// <summary>
    /// Items shown for the current tab, kept so OnPressOther can hide their select icons. They are
    /// cleared on every rebuild. The point and pass scroll callbacks append on each update, so the
    /// same item can appear more than once.
    /// </summary>
    private List<ParadeRewardListItem> totalPointListItems = new List<ParadeRewardListItem>();
    private List<ParadeRewardListItem> passCountListItems = new List<ParadeRewardListItem>();
    private List<ParadeRewardRankingListSubject> rankingListSubjects = new List<ParadeRewardRankingListSubject>();
    private List<ParadeRewardRankingListSubject> averageTimeRankingListSubjects = new List<ParadeRewardRankingListSubject>();

    private TabType currentTabType;
    /// <summary>
    /// Last clicked item per tab. When a different item is clicked on that tab, the previous item's
    /// select icon is hidden.
    /// </summary>
    private ParadeRewardListItem currentPointListItem;
    private ParadeRewardListItem currentPassCountListItem;
    private ParadeRewardRankingListItem currentRankingListItem;
    private ParadeRewardRankingListItem currentAverageTimeRankingListItem;
    /// <summary>
    /// Row of the last ranking click. Clicking inside a different row closes the color picker
    /// before anything else happens.
    /// </summary>
    private ParadeRewardRankingListSubject currentRankingSubject;
    /// <summary>
    /// Set by OpenColorPicker. CloseColorPicker closes it but does not reset this reference.
    /// </summary>
    private CostumeColorPicker colorPicker;
    /// <summary>
    /// Costume the picker was opened for. OnItemClick compares against it, so a second click on the
    /// same costume toggles the picker closed.
    /// </summary>
    private MstCostume selectCostume;
    /// <summary>
    /// Last color chosen in the picker. Choosing the same color again hides the mannequin panel.
    /// </summary>
    private MstCostumeColor selectCostumeColor;
    /// <summary>
    /// Non-null while a long-press detail panel is shown. It blocks opening another panel until
    /// CloseCostumeDetailView clears it.
    /// </summary>
    private ProduceDetailUI detailUI;

    /// <summary>
    /// Opens on the Pass tab and builds it before wiring the press detectors.
    /// </summary>
    public void Initialize()
    {
        currentTabType = TabType.Pass;
        UpdateView();
        foreach (var detector in pressDetectors)
        {
            detector.onPressed = OnPressOther;
        }
    }

    /// <summary>
    /// Labels and buttons are switched before CreateListItems runs. CreateListItems clears every
    /// per-tab list, so items from the previous tab stop being tracked.
    /// </summary>
    private void UpdateView()
    {
        SettingEventBanner();
        SwitchButtonIcons();
        SwitchLockButtons();
        SwitchMenuLabels();
        CreateListItems();
    }

    /// <summary>
    /// The local named start holds endAt. The banner is therefore shown only strictly after the
    /// event ends and before displayUntil; exactly at either bound it is hidden.
    /// </summary>
    private void SettingEventBanner()
    {
        var start = EvtParade.Current.endAt;
        var end = EvtParade.Current.displayUntil;
        var currentTime = GameTime.Now;
        eventBanner.SetActive(start < currentTime && currentTime < end);
    }

    /// <summary>
    /// Only the current tab's button is disabled; all other tab buttons stay enabled.
    /// </summary>
    private void SwitchLockButtons()
    {
        tabButtons.point.isEnabled = currentTabType != TabType.Point;
        tabButtons.pass.isEnabled = currentTabType != TabType.Pass;
        tabButtons.ranking.isEnabled = currentTabType != TabType.Ranking;
        tabButtons.averageTimeRanking.isEnabled = currentTabType != TabType.AverageTimeRanking;
    }

    private void SwitchButtonIcons()
    {
        pointTabSprites.busy.gameObject.SetActive(currentTabType == TabType.Point);
        pointTabSprites.idle.gameObject.SetActive(currentTabType != TabType.Point);
        passTabSprites.busy.gameObject.SetActive(currentTabType == TabType.Pass);
        passTabSprites.idle.gameObject.SetActive(currentTabType != TabType.Pass);
        rankingTabSprites.busy.gameObject.SetActive(currentTabType == TabType.Ranking);
        rankingTabSprites.idle.gameObject.SetActive(currentTabType != TabType.Ranking);
        averageTimeRankingTabSprites.busy.gameObject.SetActive(currentTabType == TabType.AverageTimeRanking);
        averageTimeRankingTabSprites.idle.gameObject.SetActive(currentTabType != TabType.AverageTimeRanking);
    }

    /// <summary>
    /// The description label appears only on the two ranking tabs. Ranking numbers arrive
    /// asynchronously from ParadeCurrentRankingModel.Current(). Until the request completes,
    /// countLabel keeps the text of the previous tab. AddTo(this) ties the subscription to this
    /// component's lifetime.
    /// </summary>
    private void SwitchMenuLabels()
    {
        descriptionLabel.gameObject.SetActive(currentTabType == TabType.Ranking ||
                                              currentTabType == TabType.AverageTimeRanking);
        switch (currentTabType)
        {
            case TabType.Point:
                menuTitleLabel.text = Localization.Get("ParadeRewardView.MenuTitle.Point");
                countLabel.text = Game.User.ParadeBundle.Summary.TotalPoint.ToString();
                break;
            case TabType.Pass:
                menuTitleLabel.text = Localization.Get("ParadeRewardView.MenuTitle.Pass");
                countLabel.text = Localization.Format("ParadeRewardView.PassCount",
                    Game.User.ParadeBundle.Summary.NobleFinishedCount);
                break;
            case TabType.Ranking:
                menuTitleLabel.text = Localization.Get("ParadeRewardView.MenuTitle.Ranking");
                // Both ranking tabs share the same menu title key; only the count text differs.
                ParadeCurrentRankingModel.Current()
                    .Done(model =>
                    {
                        countLabel.text =
                            Localization.Format("ParadeRewardView.RankingCount", model.CurrentTotalPointRanking);
                    })
                    .AddTo(this);
                break;
            case TabType.AverageTimeRanking:
                menuTitleLabel.text = Localization.Get("ParadeRewardView.MenuTitle.Ranking");
                ParadeCurrentRankingModel.Current()
                    .Done(model =>
                    {
                        // An average-time ranking of 0 is displayed as "-" instead of a number.
                        if (model.CurrentAverageTimeRanking == 0)
                        {
                            countLabel.text = Localization.Format("ParadeRewardView.RankingCount", "-");
                        }
                        else
                        {
                            countLabel.text =
                                Localization.Format("ParadeRewardView.RankingCount",
                                    model.CurrentAverageTimeRanking);
                        }
                    })
                    .AddTo(this);
                break;
        }
    }

    /// <summary>
    /// Sorts the event's rewards into four lists by category and ignores any other category. It
    /// then shows only the scroll view that matches the current tab and builds that one list.
    /// </summary>
    private void CreateListItems()
    {
        pointRewards.Clear();
        passCountRewards.Clear();
        rankingRewards.Clear();
        averageTimeRankingRewards.Clear();
        totalPointListItems.Clear();
        passCountListItems.Clear();
        rankingListSubjects.Clear();
        averageTimeRankingListSubjects.Clear();
        receiveScrollView.gameObject.SetActive(currentTabType == TabType.Point ||
                                               currentTabType == TabType.Pass);
        rankingScrollView.gameObject.SetActive(currentTabType == TabType.Ranking ||
                                               currentTabType == TabType.AverageTimeRanking);
        foreach (var reward in EvtParade.Current.rewards)
        {
            switch (reward.category)
            {
                case EvtParadeReward.Category.TotalPoint:
                    pointRewards.Add(reward);
                    break;
                case EvtParadeReward.Category.NobleFinishedCount:
                    passCountRewards.Add(reward);
                    break;
                // For ranking categories, only the first reward of each (rankingLower,
                // rankingUpper) band is kept. For example, three rewards all banded 1 to 10 become
                // one row. Nullable bounds compare equal when both are null.
                case EvtParadeReward.Category.TotalPointRanking:
                    var susumReward = rankingRewards.Find(rankingReward =>
                        rankingReward.rankingLower == reward.rankingLower &&
                        rankingReward.rankingUpper == reward.rankingUpper);
                    if (susumReward == null)
                    {
                        rankingRewards.Add(reward);
                    }

                    break;
                case EvtParadeReward.Category.AverageTimeRanking:
                    var averageTimeReward = averageTimeRankingRewards.Find(averageTimeRankingReward =>
                        averageTimeRankingReward.rankingLower == reward.rankingLower &&
                        averageTimeRankingReward.rankingUpper == reward.rankingUpper);
                    if (averageTimeReward == null)
                    {
                        averageTimeRankingRewards.Add(reward);
                    }

                    break;
            }
        }

        switch (currentTabType)
        {
            case TabType.Point:
                SetupPointScrollView();
                break;
            case TabType.Pass:
                SetupPassCountScrollView();
                break;
            case TabType.Ranking:
                SetupRankingScrollView();
                break;
            case TabType.AverageTimeRanking:
                SetupAverageTimeRankingScrollView();
                break;
        }
    }

    /// <summary>
    /// The scroll view receives a throwaway GameObject as its slot template, which is destroyed
    /// right after. A list item prefab is then instantiated under each returned slot. The loop
    /// stops at the smaller of reward count and slot count. Rows beyond the first slots are bound
    /// later through onUpdateItem.
    /// </summary>
    private void SetupPointScrollView()
    {
        var dummyPanel = new GameObject();
        var items = receiveScrollView.Initialize(pointRewards.Count, dummyPanel,
            DisplayCount);
        Destroy(dummyPanel);
        for (var i = 0; i < Mathf.Min(pointRewards.Count, items.Count); i++)
        {
            var reward = pointRewards[i];
            var item = listItemPrefab.InstantiateTo<ParadeRewardListItem>(items[i].transform);
            if (reward.category == EvtParadeReward.Category.TotalPoint)
            {
                InitializeListItem(reward, item, i);
                totalPointListItems.Add(item);
            }
        }

        // The grid is laid out and the scroll snapped back to its start before the update callback
        // is attached. The receive scroll view is shared, so this assignment replaces the pass
        // tab's callback.
        listItemGrid.Reposition();
        listItemGrid.repositionNow = true;
        receiveScrollView.ResetPosition();
        receiveScrollView.onUpdateItem = InitForPointListItemAtIndex;
    }

    /// <summary>
    /// Same flow as SetupPointScrollView for pass-count rewards. Attaching
    /// InitForPassCountListItemAtIndex at the end replaces the point tab's callback on the shared
    /// receive scroll view.
    /// </summary>
    private void SetupPassCountScrollView()
    {
        var dummyPanel = new GameObject();
        var items = receiveScrollView.Initialize(passCountRewards.Count, dummyPanel,
            DisplayCount);
        Destroy(dummyPanel);
        for (var i = 0; i < Mathf.Min(passCountRewards.Count, items.Count); i++)
        {
            var reward = passCountRewards[i];
            var item = listItemPrefab.InstantiateTo<ParadeRewardListItem>(items[i].transform);
            if (reward.category == EvtParadeReward.Category.NobleFinishedCount)
            {
                InitializeListItem(reward, item, i);
                passCountListItems.Add(item);
            }
        }

        listItemGrid.Reposition();
        listItemGrid.repositionNow = true;
        receiveScrollView.ResetPosition();
        receiveScrollView.onUpdateItem = InitForPassCountListItemAtIndex;
    }

    /// <summary>
    /// Binds one reward to a list item. The received flag comes from ParadeBundle, and claimability
    /// from reward.CanReceive against the user's summary. The name is zero-padded, so index 7 gives
    /// "item007". Press-up and drag both close the picker and the detail panel and hide this item's
    /// select icon.
    /// </summary>
    private void InitializeListItem(EvtParadeReward reward,
        ParadeRewardListItem listItem, int index)
    {
        var isReceive = Game.User.ParadeBundle.IsRewardReceived(reward);
        var canComplete = reward.CanReceive(Game.User.ParadeBundle.Summary);
        listItem.gameObject.name = string.Format("item{0:000}", index);
        listItem.Initialize(reward);
        listItem.onItemClick = OnRewardItemClick;
        listItem.onItemLongPress = OnRewardItemLongPress;
        listItem.onItemPressUp = () =>
        {
            CloseColorPicker();
            CloseCostumeDetailView();
            listItem.HideSelectIcon();
        };
        listItem.onItemDrag = () =>
        {
            CloseColorPicker();
            CloseCostumeDetailView();
            listItem.HideSelectIcon();
        };
        listItem.onReceive = OnReceive;
        listItem.IsReceive = isReceive;
        listItem.ConfirmComplete(canComplete);
    }

    /// <summary>
    /// Called by the receive scroll view with the data index of its first slot; slot i shows reward
    /// index + i. For example, with index 5, 8 slots and 10 rewards, slots 0 to 4 show rewards 5 to
    /// 9 and slots 5 to 7 are deactivated. A slot without a child list item is also deactivated.
    /// Handlers are assigned, not added, so rebinding replaces the previous reward's callbacks.
    /// </summary>
    private void InitForPointListItemAtIndex(int index, List<Transform> transforms)
    {
        for (var i = 0; i < transforms.Count; i++)
        {
            var dataIndex = index + i;
            var items = transforms[i].GetComponentsInChildren<ParadeRewardListItem>(true);
            if (dataIndex < pointRewards.Count && items.Length > 0)
            {
                var reward = pointRewards[dataIndex];
                var isReceive = Game.User.ParadeBundle.IsRewardReceived(reward);
                var canComplete = reward.CanReceive(Game.User.ParadeBundle.Summary);
                transforms[i].gameObject.SetActive(true);
                var listItem = items[0];
                listItem.gameObject.name = string.Format("item{0:000}", dataIndex);
                listItem.Initialize(reward);
                listItem.onItemClick = OnRewardItemClick;
                listItem.onItemLongPress = OnRewardItemLongPress;
                listItem.onItemPressUp = () =>
                {
                    CloseColorPicker();
                    CloseCostumeDetailView();
                    listItem.HideSelectIcon();
                };
                listItem.onItemDrag = () =>
                {
                    CloseColorPicker();
                    CloseCostumeDetailView();
                    listItem.HideSelectIcon();
                };
                listItem.onReceive = OnReceive;
                listItem.IsReceive = isReceive;
                listItem.ConfirmComplete(canComplete);
                totalPointListItems.Add(listItem);
            }
            else
            {
                transforms[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Pass-count counterpart of InitForPointListItemAtIndex. It reads passCountRewards and appends
    /// to passCountListItems, with the same slot-to-index mapping and the same hiding of empty
    /// slots.
    /// </summary>
    private void InitForPassCountListItemAtIndex(int index, List<Transform> transforms)
    {
        for (var i = 0; i < transforms.Count; i++)
        {
            var dataIndex = index + i;
            var items = transforms[i].GetComponentsInChildren<ParadeRewardListItem>(true);
            if (dataIndex < passCountRewards.Count && items.Length > 0)
            {
                var reward = passCountRewards[dataIndex];
                var isReceive = Game.User.ParadeBundle.IsRewardReceived(reward);
                var canComplete = reward.CanReceive(Game.User.ParadeBundle.Summary);
                transforms[i].gameObject.SetActive(true);
                var listItem = items[0];
                listItem.gameObject.name = string.Format("item{0:000}", dataIndex);
                listItem.Initialize(reward);
                listItem.onItemClick = OnRewardItemClick;
                listItem.onItemLongPress = OnRewardItemLongPress;
                listItem.onItemPressUp = () =>
                {
                    CloseColorPicker();
                    CloseCostumeDetailView();
                    listItem.HideSelectIcon();
                };
                listItem.onItemDrag = () =>
                {
                    CloseColorPicker();
                    CloseCostumeDetailView();
                    listItem.HideSelectIcon();
                };
                listItem.onReceive = OnReceive;
                listItem.IsReceive = isReceive;
                listItem.ConfirmComplete(canComplete);
                passCountListItems.Add(listItem);
            }
            else
            {
                transforms[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The ranking scroll view instantiates subjectPrefab for each row and calls generateItem with
    /// the row index and that subject. Null band bounds become 0 before matching and initialising.
    /// A subject is set up only if no subject already in rankingListSubjects matches the band. That
    /// list was cleared by CreateListItems, so matching covers only this build.
    /// </summary>
    private void SetupRankingScrollView()
    {
        Action<int, ParadeRewardRankingListSubject> generateItem = (index, listItem) =>
        {
            var reward = rankingRewards[index];
            if (reward.category == EvtParadeReward.Category.TotalPointRanking)
            {
                var hasItem = false;
                // 既に生成されている場合は生成しない
                var rankingUpper = reward.rankingUpper ?? 0;
                var rankingLower = reward.rankingLower ?? 0;
                foreach (var item in rankingListSubjects)
                {
                    if (item.ConfirmMatch(rankingUpper, rankingLower))
                    {
                        hasItem = true;
                        break;
                    }
                }

                if (!hasItem)
                {
                    listItem.gameObject.name = string.Format("item{0:000}", index);
                    listItem.Initialize(Game.Evt.parade, rankingUpper, rankingLower, reward.category);
                    listItem.onItemClick = OnRankingItemClick;
                    listItem.onItemLongPress = OnRankingItemLongPress;
                    listItem.onItemPressUp = () =>
                    {
                        CloseColorPicker();
                        CloseCostumeDetailView();
                        listItem.HideSelectIcon();
                    };
                    listItem.onItemDrag = () =>
                    {
                        CloseColorPicker();
                        CloseCostumeDetailView();
                        listItem.HideSelectIcon();
                    };
                    rankingListSubjects.Add(listItem);
                }
            }
        };
        // One row per distinct band, since duplicates were filtered out in CreateListItems.
        rankingScrollView.Initialize(rankingRewards.Count, subjectPrefab.gameObject,
            DisplayCount, generateItem);
        rankingScrollView.ResetPosition();
    }

    /// <summary>
    /// Average-time counterpart of SetupRankingScrollView. It draws from averageTimeRankingRewards,
    /// tracks subjects in averageTimeRankingListSubjects, and reuses the same rankingScrollView and
    /// subject prefab.
    /// </summary>
    private void SetupAverageTimeRankingScrollView()
    {
        Action<int, ParadeRewardRankingListSubject> generateItem = (index, listItem) =>
        {
            var reward = averageTimeRankingRewards[index];
            if (reward.category == EvtParadeReward.Category.AverageTimeRanking)
            {
                var hasItem = false;
                // 既に生成されている場合は生成しない
                var rankingUpper = reward.rankingUpper ?? 0;
                var rankingLower = reward.rankingLower ?? 0;
                foreach (var item in averageTimeRankingListSubjects)
                {
                    if (item.ConfirmMatch(rankingUpper, rankingLower))
                    {
                        hasItem = true;
                        break;
                    }
                }

                if (!hasItem)
                {
                    listItem.gameObject.name = string.Format("item{0:000}", index);
                    listItem.Initialize(Game.Evt.parade, rankingUpper, rankingLower, reward.category);
                    listItem.onItemClick = OnRankingItemClick;
                    listItem.onItemLongPress = OnRankingItemLongPress;
                    listItem.onItemPressUp = () =>
                    {
                        CloseColorPicker();
                        CloseCostumeDetailView();
                        listItem.HideSelectIcon();
                    };
                    listItem.onItemDrag = () =>
                    {
                        CloseColorPicker();
                        CloseCostumeDetailView();
                        listItem.HideSelectIcon();
                    };
                    averageTimeRankingListSubjects.Add(listItem);
                }
            }
        };
        rankingScrollView.Initialize(averageTimeRankingRewards.Count, subjectPrefab.gameObject,
            DisplayCount, generateItem);
        rankingScrollView.ResetPosition();
    }

    /// <summary>
    /// Returns true while ParadeManager.CheckVisible holds. Otherwise it closes the navigation's
    /// base UI and returns false, and every caller then returns without acting.
    /// </summary>
    private bool CheckEventEnd()
    {
        if (ParadeManager.CheckVisible() == false)
        {
            navigation.BaseUI.Close();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Each tab handler checks visibility first, then rebuilds the whole view for the new tab,
    /// including a fresh ranking request on ranking tabs.
    /// </summary>
    public void OnPointButtonClicked()
    {
        if (CheckEventEnd() == false)
            return;
        currentTabType = TabType.Point;
        UpdateView();
    }

    public void OnPassButtonClicked()
    {
        if (CheckEventEnd() == false)
            return;
        currentTabType = TabType.Pass;
        UpdateView();
    }

    public void OnRankingButtonClicked()
    {
        if (CheckEventEnd() == false)
            return;
        currentTabType = TabType.Ranking;
        UpdateView();
    }

    public void OnAverageTimeRankingButtonClicked()
    {
        if (CheckEventEnd() == false)
            return;
        currentTabType = TabType.AverageTimeRanking;
        UpdateView();
    }

    /// <summary>
    /// Sends the receive request while the UI is locked with a transparent lock. The reward is
    /// applied locally only in Done. On a conflict, the server message is shown in an OK dialog and
    /// the list item is left unchanged.
    /// </summary>
    private void OnReceive(ParadeRewardListItem listItem)
    {
        if (CheckEventEnd() == false)
            return;
        Game.User.ParadeBundle.ReceivedReward(listItem.EvtParadeReward)
            .WithLock(UIManager.LockType.Transparent)
            .Done(_ => { ReceiveReward(listItem); })
            .Conflict(msg => ConfirmWindow.GenerateOK(msg))
            .AddTo(this);
    }

    private void ReceiveReward(ParadeRewardListItem listItem)
    {
        GainReward(listItem, listItem.EvtParadeReward);
    }

    /// <summary>
    /// Only the first non-null of decoration, item, money and crystal is granted, checked in that
    /// order. For example, a reward carrying both mstItemId and money grants only the item. A
    /// reward with none of the four is not marked received here.
    /// </summary>
    private void GainReward(ParadeRewardListItem listItem, EvtParadeReward reward)
    {
        if (reward.mstDecorationFacilityId != null)
        {
            GainDecoration(listItem, reward);
        }
        else if (reward.mstItemId != null)
        {
            GainItem(listItem, reward);
        }
        else if (reward.money != null)
        {
            GainMoney(listItem, reward);
        }
        else if (reward.crystal != null)
        {
            GainCrystal(listItem, reward);
        }
    }

    /// <summary>
    /// A null amount or id becomes 0. The decoration is added to the facility's present stock, the
    /// shop entry is recorded and the shop menu refreshed. The icon is launched from Vector3.zero.
    /// The item is then marked received and ConfirmComplete(false) drops its claimable state.
    /// </summary>
    private void GainDecoration(ParadeRewardListItem listItem, EvtParadeReward reward)
    {
        Vector3 viewPosition = Vector3.zero;
        var amount = reward.amount ?? 0;
        var mstDecorationFacilityId = reward.mstDecorationFacilityId ?? 0;

        FacilityManager.Instance.AddPresentDecoration(mstDecorationFacilityId, amount);
        var mstShop = MstShop.FindByFacilityID(mstDecorationFacilityId);
        HomingIcon icon = IconLauncher.Instance.CreateHomingDecorationIcon(
            viewPosition, mstShop.ImagePath, amount);
        icon.FacilityPanel.depth = FacilityReapUIPanelDepth;

        ShopStorage.Record(mstShop);
        IngameController.Instance.IngameUIRoot.Shop.UpdateMenuItem();
        listItem.IsReceive = true;
        listItem.ConfirmComplete(false);
    }

    /// <summary>
    /// Costume pattern items launch an apparel icon and all other items a product icon. Afterwards
    /// the item is added to the user's inventory and the row is marked received.
    /// </summary>
    private void GainItem(ParadeRewardListItem listItem, EvtParadeReward reward)
    {
        Vector3 viewPosition = Vector3.zero;
        var amount = reward.amount ?? 0;
        var mstItemId = reward.mstItemId ?? 0;
        MstItem item = MstItem.FindById(mstItemId);
        HomingIcon icon;
        if (item.IsCostumePattern)
        {
            icon = IconLauncher.Instance.CreateHomingApparelIcon(
                viewPosition, MstItem.FindById(mstItemId), amount);
        }
        else
        {
            icon = IconLauncher.Instance.CreateHomingProductIcon(
                viewPosition, MstItem.FindById(mstItemId), amount);
        }

        icon.FacilityPanel.depth = FacilityReapUIPanelDepth;
        Game.User.Items.ObtainItem(mstItemId, amount);
        listItem.IsReceive = true;
        listItem.ConfirmComplete(false);
    }

    /// <summary>
    /// Adds the money straight to Game.User.Money; a null amount adds 0.
    /// </summary>
    private void GainMoney(ParadeRewardListItem listItem, EvtParadeReward reward)
    {
        Vector3 viewPosition = Vector3.zero;
        var money = reward.money ?? 0;
        Game.User.Money += money;
        HomingIcon icon = IconLauncher.Instance.CreateHomingMoneyIcon(
            viewPosition, money);
        icon.FacilityPanel.depth = FacilityReapUIPanelDepth;
        listItem.IsReceive = true;
        listItem.ConfirmComplete(false);
    }

    /// <summary>
    /// Adds the crystals straight to Game.User.Crystal; a null amount adds 0.
    /// </summary>
    private void GainCrystal(ParadeRewardListItem listItem, EvtParadeReward reward)
    {
        Vector3 viewPosition = Vector3.zero;
        var crystal = reward.crystal ?? 0;
        Game.User.Crystal += crystal;
        HomingIcon icon = IconLauncher.Instance.CreateHomingCrystalIcon(
            viewPosition, crystal);
        icon.FacilityPanel.depth = FacilityReapUIPanelDepth;
        listItem.IsReceive = true;
        listItem.ConfirmComplete(false);
    }

    /// <summary>
    /// Tracks the selection per tab and hides the previous item's select icon; clicking the same
    /// item again keeps its icon. Only rewards whose mstItemId resolves to a costume pattern open
    /// the picker; any other click closes it.
    /// </summary>
    private void OnRewardItemClick(ParadeRewardListItem item)
    {
        switch (currentTabType)
        {
            case TabType.Point:
                if (currentPointListItem != null && currentPointListItem != item)
                {
                    currentPointListItem.HideSelectIcon();
                }

                currentPointListItem = item;
                break;
            case TabType.Pass:
                if (currentPassCountListItem != null && currentPassCountListItem != item)
                {
                    currentPassCountListItem.HideSelectIcon();
                }

                currentPassCountListItem = item;
                break;
        }

        MstCostume mstCostume = null;
        if (item != null && item.EvtParadeReward != null && item.EvtParadeReward.mstItemId != null)
        {
            mstCostume = MstCostume.FindByPatternID(item.EvtParadeReward.mstItemId.Value);
        }

        if (mstCostume == null)
        {
            CloseColorPicker();
            return;
        }

        OnItemClick(item, mstCostume);
    }

    /// <summary>
    /// subject is the ranking row and item the entry clicked inside it. Moving to a different row
    /// closes the picker before the per-tab selection is updated.
    /// </summary>
    private void OnRankingItemClick(ParadeRewardRankingListSubject subject, ParadeRewardRankingListItem item)
    {
        if (currentRankingSubject != null && currentRankingSubject != subject)
        {
            CloseColorPicker();
        }

        currentRankingSubject = subject;
        switch (currentTabType)
        {
            case TabType.Ranking:
                if (currentRankingListItem != null && currentRankingListItem != item)
                {
                    currentRankingListItem.HideSelectIcon();
                }

                currentRankingListItem = item;
                break;
            case TabType.AverageTimeRanking:
                if (currentAverageTimeRankingListItem != null && currentAverageTimeRankingListItem != item)
                {
                    currentAverageTimeRankingListItem.HideSelectIcon();
                }

                currentAverageTimeRankingListItem = item;
                break;
        }

        MstCostume mstCostume = null;
        if (item != null && item.EvtParadeReward != null && item.EvtParadeReward.mstItemId != null)
        {
            mstCostume = MstCostume.FindByPatternID(item.EvtParadeReward.mstItemId.Value);
        }

        if (mstCostume == null)
        {
            CloseColorPicker();
            return;
        }

        OnItemClick(item, mstCostume);
    }

    /// <summary>
    /// Toggles the picker. Clicking the costume it is already showing closes it. Any other costume
    /// closes the current picker and opens a new one; CloseColorPicker clears selectCostume, so
    /// that is assigned afterwards.
    /// </summary>
    private void OnItemClick(Component viewItem, MstCostume mstCostume)
    {
        if (!string.IsNullOrEmpty(itemClickSe))
        {
            SoundManager.Instance.PlaySound(itemClickSe);
        }

        if (selectCostume == mstCostume && colorPicker != null)
        {
            CloseColorPicker();
        }
        else
        {
            CloseColorPicker();
            selectCostume = mstCostume;
            OpenColorPicker(viewItem, selectCostume);
        }
    }

    /// <summary>
    /// Hides the select icons of every tracked item on the current tab, then closes the picker.
    /// </summary>
    public void OnPressOther(ApparelPressDetector detector, bool isPressed)
    {
        switch (currentTabType)
        {
            case TabType.Point:
                foreach (var item in totalPointListItems)
                {
                    item.HideSelectIcon();
                }

                break;
            case TabType.Pass:
                foreach (var item in passCountListItems)
                {
                    item.HideSelectIcon();
                }

                break;
            case TabType.Ranking:
                foreach (var item in rankingListSubjects)
                {
                    item.HideSelectIcon();
                }

                break;
            case TabType.AverageTimeRanking:
                foreach (var item in averageTimeRankingListSubjects)
                {
                    item.HideSelectIcon();
                }

                break;
        }

        CloseColorPicker();
    }

    /// <summary>
    /// Finds the user's model for this costume and generates a new picker through UIManager on
    /// every open. The picker is anchored to the clicked item, offset 60 units upward. Its color
    /// selection is reset before Open, so no color starts selected.
    /// </summary>
    private void OpenColorPicker(Component viewItem, MstCostume mstCostume)
    {
        var costumes = Game.User.Costumes;
        var costumeItemModel = costumes.FindByMstCostume(mstCostume);
        colorPicker = SingletonBehaviour<UIManager>.Instance.GenerateUI<CostumeColorPicker>();
        colorPicker.Initialize(costumeItemModel, viewItem);
        colorPicker.offset = new Vector2(0, 60);
        colorPicker.OnColorSelected = OnSelectCostumeColor;
        colorPicker.ResetSelectColor();
        colorPicker.Open();
    }

    /// <summary>
    /// Both selections are cleared even when no picker exists.
    /// </summary>
    private void CloseColorPicker()
    {
        if (colorPicker != null)
        {
            colorPicker.Close();
        }

        selectCostume = null;
        selectCostumeColor = null;
    }

    /// <summary>
    /// Choosing the color that is already selected hides the mannequin panel and resets the
    /// picker's selection. A different color opens the mannequin for that costume and color.
    /// </summary>
    private void OnSelectCostumeColor(MstCostume mstCostume, MstCostumeColor mstCostumeColor)
    {
        if (selectCostumeColor == mstCostumeColor)
        {
            selectCostumeColor = null;
            colorPicker.CloseMannequinPanel();
            colorPicker.ResetSelectColor();
        }
        else
        {
            selectCostumeColor = mstCostumeColor;
            colorPicker.OpenMannequinPanel(mstCostume, mstCostumeColor);
        }
    }

    /// <summary>
    /// The picker is closed on every long press. Only a reward that resolves to a costume goes on
    /// to open the detail panel.
    /// </summary>
    private void OnRewardItemLongPress(ParadeRewardListItem item)
    {
        CloseColorPicker();
        MstCostume mstCostume = null;
        if (item != null && item.EvtParadeReward != null && item.EvtParadeReward.mstItemId != null)
        {
            mstCostume = MstCostume.FindByPatternID(item.EvtParadeReward.mstItemId.Value);
        }

        if (mstCostume == null)
        {
            return;
        }

        OnItemLongPress(item, mstCostume);
    }
    
    /// <summary>
    /// Hides the select icons in both ranking subject lists, whichever tab is shown.
    /// </summary>
    private void OnRankingItemLongPress(ParadeRewardRankingListItem item)
    {
        CloseColorPicker();
        foreach (var item_subject in rankingListSubjects)
        {
            item_subject.HideSelectIcon();
        }
        foreach (var item_subject in averageTimeRankingListSubjects)
        {
            item_subject.HideSelectIcon();
        }
        MstCostume mstCostume = null;
        if (item != null && item.EvtParadeReward != null && item.EvtParadeReward.mstItemId != null)
        {
            mstCostume = MstCostume.FindByPatternID(item.EvtParadeReward.mstItemId.Value);
        }

        if (mstCostume == null)
        {
            return;
        }

        OnItemLongPress(item, mstCostume);
    }

    /// <summary>
    /// Only one detail panel can exist; later long presses are ignored until CloseCostumeDetailView
    /// runs. The recipe is looked up by costume id and the panel is created under detailUIPosition.
    /// The vertical offset is in the item's local space: 196 when the item's screen y is below half
    /// the screen height, otherwise -196. With a 1080 high screen, an item at y 300 gets +196.
    /// </summary>
    private void OnItemLongPress(Component viewItem, MstCostume mstCostume)
    {
        if (detailUI != null)
        {
            return;
        }

        MstItemRecipe mstItemRecipe = MstItemRecipe.FindByMstCostumeId(mstCostume.Id);

        detailUI = detailUIPrefab.InstantiateTo<ProduceDetailUI>(detailUIPosition.transform);
        detailUI.Initialize(mstItemRecipe, null);
        float offsetY;
        if (UIManager.WorldToScreenPoint(viewItem.transform.position).y < Screen.height * 0.5f)
        {
            offsetY = 196;
        }
        else
        {
            offsetY = -196;
        }

        detailUI.transform.position = viewItem.transform.TransformPoint(new Vector3(0, offsetY));
    }

    /// <summary>
    /// Clears the reference first, then destroys every child of detailUIPosition, which removes the
    /// panel and allows the next long press to open one.
    /// </summary>
    private void CloseCostumeDetailView()
    {
        detailUI = null;
        Util.DeleteAllChildren(detailUIPosition.transform);
    }
}
