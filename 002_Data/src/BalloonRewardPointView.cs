/*
 * Shows the balloon event's point-threshold rewards in a recycling scroll list and handles
 * claiming them. InitializeView copies the received reward ids and the current points, keeps only
 * the event's Point-category rewards, and builds the first scroll rows. After that, the scroll
 * view calls InitForItemAtIndex to rebind reused rows. Each row's completion and received state
 * comes from balloonPoint and receivedItemIndexList, and OnReceive updates that list once the
 * server call succeeds. Clicks, long presses, drags and presses on other detectors are passed to
 * the public callbacks, while this view tracks which row shows the selection icon.
 */
using System;
using System.Collections.Generic;
using UniPromise;
using UniRx;
using UnityEngine;

/// <summary>
/// バルーンガチャの報酬仕分け画面のポイントリストUIクラス
/// </summary>
public class BalloonRewardPointView : BaseUI
{
    /// <summary>
    /// Panel depth that SetHomingEffect assigns to each homing reward icon.
    /// </summary>
    const int FacilityReapUIPanelDepth = 580;
    /// <summary>
    /// Display count passed to scrollView.Initialize.
    /// </summary>
    const int DisplayCount = 8;
    [SerializeField]
    Prefab itemPrefab;
    [SerializeField]
    private UIMultiColumnRollScrollView scrollView;
    [SerializeField]
    private UIGrid grid;
    [SerializeField]
    private UILabel point;
    [SerializeField]
    private ApparelPressDetector[] pressDetectors;

    public Action<BalloonRewardItemBase> onItemClick;
    public Action<BalloonRewardItemBase> onItemLongPress;
    public Action onItemPressUp;
    public Action onItemDrag;
    public Action<ApparelPressDetector, bool> onPressOther;

    BalloonRewardItemBase currentListItem;
    List<BalloonRewardPointListItem> pointListItems = new List<BalloonRewardPointListItem>();
    /// <summary>
    /// Holds reward ids, not list positions: rows look up reward.id in it, and OnReceive appends to
    /// it.
    /// </summary>
    List<int> receivedItemIndexList;
    List<EvtBalloonReward> pointRewards = new List<EvtBalloonReward>();

    /// <summary>
    /// Point total captured in InitializeView; a reward counts as complete when this is at least
    /// its point threshold.
    /// </summary>
    int balloonPoint;

    public void InitializeView(EvtBalloon evt, List<int> receivedIndexList, BalloonRewardModel.CurrentState currentState)
    {
        // Copied, so ids that OnReceive appends do not change the caller's list.
        receivedItemIndexList = new List<int>(receivedIndexList);

        balloonPoint = currentState.balloonPoint;
        point.text = currentState.balloonPoint.ToString();

        GenerateItems(evt);

        // A press on any of these detectors clears the selection icons and is forwarded through
        // onPressOther.
        foreach(var pressDetector in pressDetectors) {
            pressDetector.onPressed = OnPressOther;
        }

    }

    private void GenerateItems(EvtBalloon evt)
    {
        // 前回の残りを消去
        pointListItems.Clear();
        pointRewards.Clear();

        // ポイントでの獲得リストの抽出
        foreach (EvtBalloonReward eBR in evt.rewards)
        {
            // Categories are compared as ints; matching rewards keep their event order.
            if ((int)eBR.category == (int)EvtBalloonReward.Category.Point)
            {
                pointRewards.Add(eBR);
            }
        }

        SetupScrollView();
    }

    void SetupScrollView()
    {

        // スクロールViewセットアップ
        GameObject obj = new GameObject();
        // The scroll view receives the reward count, an empty temporary GameObject and the display
        // count, and returns the row slots it made; the temporary object is destroyed right after.
        var updateActions = scrollView.Initialize(pointRewards.Count, obj, DisplayCount);
        UnityEngine.Object.Destroy(obj);

        // A list item is built under each of the first min(rewards, slots) slots; e.g. 20 rewards
        // and 8 slots build rows for rewards 0 to 7, and later rewards are bound when rows are
        // reused.
        for (int i = 0; i < Mathf.Min(pointRewards.Count, updateActions.Count); i++)
        {
            EvtBalloonReward param = pointRewards[i];
            var currentItem = itemPrefab.InstantiateTo<BalloonRewardPointListItem>(updateActions[i].transform);

            if ((int)param.category == (int)EvtBalloonReward.Category.Point)
            {
                InitializeListItem(param, currentItem, i);
            }
        }

        grid.Reposition();
        grid.repositionNow = true;
        scrollView.ResetPosition();
        // From here on, the scroll view rebinds reused rows through InitForItemAtIndex.
        scrollView.onUpdateItem = this.InitForItemAtIndex;
    }

    /// <summary>
    /// Binds a freshly built row; reward.point must have a value, because .Value throws otherwise.
    /// </summary>
    void InitializeListItem(EvtBalloonReward reward, BalloonRewardPointListItem listItem, int index)
    {
        // 特定のポイント、特別な報酬に達したか確認する（完了状態にする）
        bool isComplete = (balloonPoint >= reward.point.Value);
        // 受け取り済みか確認する
        bool isReceive = (receivedItemIndexList.IndexOf(reward.id) != -1);

        // Zero-padded name, e.g. index 7 gives item007.
        listItem.name = string.Format("item{0:000}", index);

        listItem.Initialize(reward);

        listItem.onItemClick = this.OnItemClick;
        listItem.onItemLongPress = this.OnItemLongPress;
        listItem.onItemPressUp = this.OnItemPressUp;
        listItem.onItemDrag = this.OnItemDrag;
        listItem.onReceive = this.OnReceive;
        listItem.IsReceive = isReceive;
        listItem.CheckComplete(isComplete);
        pointListItems.Add(listItem);
    }

    /// <summary>
    /// The scroll view passes the data index for the first slot, and slot i shows reward index+i;
    /// e.g. index 16 with 8 slots and 20 rewards fills slots 0 to 3 with rewards 16 to 19 and hides
    /// slots 4 to 7.
    /// </summary>
    void InitForItemAtIndex(int index, List<Transform> transforms)
    {
        for (int i = 0 ; i < transforms.Count ; i ++)
        {
            int itemIndex = index + i;
            BalloonRewardPointListItem[] listItems = transforms[i].GetComponentsInChildren<BalloonRewardPointListItem>(true);
            // A slot past the end of the list, or with no BalloonRewardPointListItem beneath it,
            // is deactivated.
            if (itemIndex >= pointRewards.Count || listItems.Length  == 0) {
                transforms[i].gameObject.SetActive(false);
                continue;
            }

            transforms[i].gameObject.SetActive(true);
            EvtBalloonReward param = pointRewards[itemIndex];
            // Only the first list item under the slot is rebound.
            var currentItem = listItems[0];

            // 特定のポイント、特別な報酬に達したか確認する（完了状態にする）
            bool isComplete = (balloonPoint >= param.point.Value);
            // 受け取り済みか確認する
            bool isReceive = (receivedItemIndexList.IndexOf(param.id) != -1);

            currentItem.name = string.Format("item{0:000}", itemIndex);

            currentItem.Initialize(param);

            currentItem.onItemClick = this.OnItemClick;
            currentItem.onItemLongPress = this.OnItemLongPress;
            currentItem.onItemPressUp = this.OnItemPressUp;
            currentItem.onItemDrag = this.OnItemDrag;
            currentItem.onReceive = this.OnReceive;
            currentItem.IsReceive = isReceive;
            currentItem.CheckComplete(isComplete);
            pointListItems.Add(currentItem);
        }
    }

    /// <summary>
    /// Sends the receive request under a transparent UI lock; only after it resolves does the
    /// client grant the reward locally, record its id and switch the row to received.
    /// </summary>
    void OnReceive(BalloonRewardPointListItem listItem)
    {
        BalloonRewardModel.Receive(listItem.EvtId).WithLock(UIManager.LockType.Transparent).Done(_ =>
        {
            // The reward is looked up by id in the global event data, not in pointRewards.
            var param = Game.Evt.balloon.rewards.Find(item => item.id == listItem.EvtId);
            // One kind is granted, tested in the order decoration, item, money, crystal; a reward
            // with none of these set grants nothing but is still marked received.
            if (param.mstDecorationFacilityId != null) {
                this.GainDecoration (listItem, param);
            } else if (param.mstItemId != null) {
                this.GainItem (listItem, param);
            } else if (param.money != null) {
                this.GainMoney (listItem, param);
            } else if (param.crystal != null) {
                this.GainCrystal (listItem, param);
            }
        
            receivedItemIndexList.Add(param.id);


            // Passing true marks the row complete as well as received.
            listItem.IsReceive = true;
            listItem.CheckComplete(true);
        });
    }

    /// <summary>
    /// Adds the decoration as a present, launches a homing icon from the origin with the shop image
    /// and count, records the shop entry and refreshes the shop menu; a missing amount or id
    /// becomes 0.
    /// </summary>
    private void GainDecoration(BalloonRewardPointListItem listItem, EvtBalloonReward reward) {
        var obtainPos = Vector3.zero;
        var icon = default(HomingIcon); 

        int count = reward.amount ?? 0;
        int facilityId = reward.mstDecorationFacilityId ?? 0;
        SingletonBehaviour<FacilityManager>.Instance.AddPresentDecoration(facilityId, count);
        var mstShop = Model.MstShop.FindByFacilityID(facilityId);
        icon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingDecorationIcon(obtainPos, mstShop.ImagePath, count);
        SetHomingEffect(icon);
        ShopStorage.Record(mstShop);

        IngameController.Instance.IngameUIRoot.Shop.UpdateMenuItem();
    }

    private void GainItem(BalloonRewardPointListItem listItem, EvtBalloonReward reward) {
        var icon = default(HomingIcon);
        var pos = Vector3.zero;

        int amount = reward.amount ?? 0;
        int mstItemId = reward.mstItemId ?? 0;
        var mstItem = Model.MstItem.FindById(mstItemId);
        // Costume-pattern items get an apparel icon and other items a product icon; the icon is
        // made before the item goes into the user's inventory.
        if (mstItem.IsCostumePattern) {
            icon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingApparelIcon(pos, Model.MstItem.FindById(mstItemId), amount);
        } else {
            icon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingProductIcon(pos, Model.MstItem.FindById(mstItemId), amount);
        }

        Game.User.Items.ObtainItem(mstItemId, amount);

        SetHomingEffect(icon);
    }

    /// <summary>
    /// Adds the money amount, or 0 if unset, to the user's total and launches a money icon from the
    /// origin.
    /// </summary>
    private void GainMoney(BalloonRewardPointListItem listItem, EvtBalloonReward reward) {
        var icon = default(HomingIcon);
        var pos = Vector3.zero;

        int money = reward.money ?? 0;
        Game.User.Money += money;
        icon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingMoneyIcon(pos, money );
        SetHomingEffect(icon);
    }

    /// <summary>
    /// Adds the crystal amount, or 0 if unset, to the user's total and launches a crystal icon from
    /// the origin.
    /// </summary>
    private void GainCrystal(BalloonRewardPointListItem listItem, EvtBalloonReward reward) {
        var icon = default(HomingIcon);
        var pos = Vector3.zero;

        int crystal = reward.crystal ?? 0;
        Game.User.Crystal += crystal;
        icon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingCrystalIcon(pos, crystal);
        SetHomingEffect(icon);
    }

    /// <summary>
    /// Places the icon's panel at FacilityReapUIPanelDepth and instantiates the shared UIEffFollow
    /// prefab under the icon.
    /// </summary>
    private void SetHomingEffect(HomingIcon icon) {
        icon.FacilityPanel.depth = FacilityReapUIPanelDepth;
        Util.InstantiateTo(icon.gameObject, SharedPrefab.Find("UIEffFollow"));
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
    /// Selection bookkeeping runs first, so the previous row's icon is already hidden when
    /// onItemClick runs.
    /// </summary>
    void OnItemClick(BalloonRewardItemBase item)
    {
        CheckIsSelect(item);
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
    /// Hides the selection icon on every row recorded in pointListItems.
    /// </summary>
    public void HideSelectIcon()
    {
        foreach(var item in pointListItems)
        {
            item.HideSelectIcon();
        }
    }

    /// <summary>
    /// Hides the previous row's icon only when a different row was clicked, then makes the clicked
    /// row current.
    /// </summary>
    void CheckIsSelect(BalloonRewardItemBase listItem)
    {
        if(currentListItem != null) {
            if(currentListItem != listItem) {
                currentListItem.HideSelectIcon();
            }
        }
        currentListItem = listItem;
    }

    public void OnPressOther(ApparelPressDetector detector, bool isPressed)
    {
        // Runs for both presses and releases, before the press is forwarded.
        HideSelectIcon();
        if(onPressOther != null) {
            onPressOther.Invoke(detector, isPressed);
        }
    }
}
