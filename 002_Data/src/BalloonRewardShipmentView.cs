/*
 * Shows the balloon event's shipping rewards as a list and lets the player receive them.
 * InitializeView stores the received reward ids and the total shipped count, shows that count,
 * keeps only the rewards in the Shipping category and fills a recycling multi-column scroll view
 * with one row per reward. Each row gets its completion state (total shipped at least the reward's
 * threshold) and its received state, and its touch events are passed to the owning screen through
 * the public Action fields. Receiving a reward first asks BalloonRewardModel, then grants the
 * reward locally, launches a homing icon and marks the row as received. InitializeView must run
 * before any row callback fires, because rows read receivedItemIndexList and shippingCount.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// あいさつ風船イベント：お届け一覧
/// </summary>
public class BalloonRewardShipmentView : BaseUI
{
    // 取得エフェクトのUIパネルの深度
    private const int FacilityReapUIPanelDepth = 580;

    // 高さ制限
    private const int DisplayCount = 8;

    // リストアイテム
    [SerializeField] Prefab itemPrefab;

    // スクロールビュー
    [SerializeField] UIMultiColumnRollScrollView scrollView;

    // スクロールビュー内のグリッド
    [SerializeField] UIGrid grid;

    // 今日の配送数表示Label
    [SerializeField] UILabel shipment;

    // 配送数単位
    [SerializeField] string shipmentUnit;

    // タッチ判定
    [SerializeField] ApparelPressDetector[] pressDetectors;

    // リストアイテムクリックイベント
    public Action<BalloonRewardItemBase> onItemClick;

    // リストアイテム長押しイベント
    public Action<BalloonRewardItemBase> onItemLongPress;

    // リストアイテムタッチ終了
    public Action onItemPressUp;

    // リストアイテムドラッグ
    public Action onItemDrag;

    // タッチ判定イベント
    public Action<ApparelPressDetector, bool> onPressOther;

    // リストアイテムリスト
    private List<BalloonRewardShipmentListItem> shipmentListItems = new List<BalloonRewardShipmentListItem>();

    // 現在のEvtのカレントリワードリスト
    private List<EvtBalloonReward> shipmentRewards = new List<EvtBalloonReward>();

    // 選択中のリストアイテム
    private BalloonRewardItemBase currentListItem;


    // もらったもの保管庫
    private List<int> receivedItemIndexList = null;

    // お届けできた数
    private int shippingCount = 0;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="evt"></param>
    /// <param name="receivedIndexList"></param>
    public void InitializeView(EvtBalloon evt, List<int> receivedIndexList, BalloonRewardModel.CurrentState currentState)
    {
        // The caller's list is stored by reference, so ids that OnReceive adds later show up in
        // the caller's list too; it must not be null, because rows search it with IndexOf and
        // OnReceive appends to it.
        receivedItemIndexList = receivedIndexList;

        // お届けできた数
        shippingCount = currentState.sumShippingCount;
        // shippingCount has to be set before GenerateItems runs, because every row's completion
        // flag is compared against it.
        SetDailyShipment(shippingCount);

        // お届けリストのアイテム
        GenerateItems();

        // タッチ判定
        foreach (var detector in pressDetectors)
        {
            detector.onPressed = OnPressOther;
        }
    }

    /// <summary>
    /// 今日お届けのお届け数をセットする
    /// </summary>
    /// <param name="dailyShipCount"></param>
    private void SetDailyShipment(int dailyShipCount)
    {
        // The count is followed directly by the inspector unit text; for example, 12 becomes "12"
        // followed by shipmentUnit.
        shipment.text = dailyShipCount.ToString() + shipmentUnit;
    }

    /// <summary>
    /// お届けリストのアイテムを作成する
    /// </summary>
    private void GenerateItems()
    {
        // Clearing both lists first lets InitializeView run again each time the shipment tab is
        // reopened without keeping stale rewards or rows.
        shipmentRewards.Clear();
        shipmentListItems.Clear();

        // リワードのうち、お届けのものだけを抽出する
        foreach (EvtBalloonReward reward in Game.Evt.balloon.rewards)
        {
            // The shared reward list's order is kept, so data index i always shows the i-th
            // shipping reward.
            if (reward.category == EvtBalloonReward.Category.Shipping)
            {
                shipmentRewards.Add(reward);
            }
        }

        SetupScrollView();
    }

    /// <summary>
    /// スクロールビューをセットアップする
    /// </summary>
    private void SetupScrollView()
    {
        // A temporary GameObject is handed to Initialize and destroyed right after; the returned
        // list holds the row containers that actually exist.
        GameObject tmpObj = new GameObject();
        var list = scrollView.Initialize(shipmentRewards.Count, tmpObj, DisplayCount);
        Destroy(tmpObj);

        // Only min(reward count, container count) rows are filled here; for example, 20 rewards
        // and 10 containers fill indexes 0 to 9, and the rest are drawn through InitForItemAtIndex
        // as the view scrolls.
        for (int i = 0; i < Mathf.Min(shipmentRewards.Count, list.Count); i++)
        {
            var r = shipmentRewards[i];
            // Each container gets its own prefab instance as a child, and InitForItemAtIndex finds
            // it again later with GetComponentsInChildren.
            var item = itemPrefab.InstantiateTo<BalloonRewardShipmentListItem>(list[i].transform);
            if (r.category == EvtBalloonReward.Category.Shipping)
            {
                InitializeListItem(r, item, i);
            }
        }
        // Reposition lays out the grid at once, and repositionNow asks NGUI for another layout
        // pass on the next update.
        grid.Reposition();
        grid.repositionNow = true;

        // スクロールビューの開始アイテム
        scrollView.ResetPosition();

        // スクロール中のアイテム更新処理
        scrollView.onUpdateItem = InitForItemAtIndex;
    }

    /// <summary>
    /// 最初のリストに表示するアイテム
    /// </summary>
    /// <param name="reward"></param>
    /// <param name="listItem"></param>
    private void InitializeListItem(EvtBalloonReward reward, BalloonRewardShipmentListItem listItem, int index)
    {
        // For example, 30 shipped against a threshold of 25 is complete, and against 40 it is not;
        // .Value throws if a shipping reward has no threshold.
        bool isComplete = shippingCount >= reward.shippingCount.Value;
        // Received state is matched by reward id, not by list position.
        bool isReceive = (receivedItemIndexList.IndexOf(reward.id) != -1); // 受取済み

        // ゲームオブジェクトの名前をインデックスを使って設定する
        // スクロール中に表示アイテムを揃えるのに必要
        listItem.gameObject.name = string.Format("item{0:000}", index);
        listItem.Initialize(reward);

        // アイテムクリックイベント
        listItem.onItemClick = OnItemClick;

        // 長押し
        listItem.onItemLongPress = OnItemLongPress;

        // タッチ終了
        listItem.onItemPressUp = OnItemPressUp;

        // ドラッグ
        listItem.onItemDrag = OnItemDrag;

        // 受取
        listItem.onReceive = OnReceive;

        // 受け取り状態を反映
        listItem.IsReceive = isReceive;

        // 達成状態を反映
        listItem.CheckComplete(isComplete);

        // リストに追加
        shipmentListItems.Add(listItem);
    }

    /// <summary>
    /// スクロールビューが更新処理したときのアイテムを更新処理
    /// </summary>
    /// <param name="index"></param>
    /// <param name="transforms"></param>
    private void InitForItemAtIndex(int index, List<Transform> transforms)
    {
        // The scroll view passes the first data index and its recycled containers, and container i
        // shows reward index + i.
        for (int i = 0; i < transforms.Count; ++i)
        {
            var itemIndex = index + i;
            var listItems = transforms[i].GetComponentsInChildren<BalloonRewardShipmentListItem>(true);
            // For example, with index 10, 8 containers and 15 rewards, containers 0 to 4 show
            // rewards 10 to 14 and containers 5 to 7 are hidden; a container without a row
            // instance is hidden too.
            if (itemIndex < shipmentRewards.Count && listItems.Length > 0)
            {
                // 表示の必要があるのなら表示する
                transforms[i].gameObject.SetActive(true);

                var r = shipmentRewards[itemIndex];
                var item = listItems[0];
                // These are the same completion and received rules as InitializeListItem,
                // recomputed from the current shippingCount and received ids.
                bool isComplete = shippingCount >= r.shippingCount.Value;
                bool isReceive = (receivedItemIndexList.IndexOf(r.id) != -1);

                // ゲームオブジェクトの名前をインデックスを使って設定する
                // スクロール中に表示アイテムを揃えるのに必要
                item.gameObject.name = string.Format("item{0:000}", itemIndex);
                // Every handler and flag is set again because a recycled row may last have shown a
                // different reward.
                item.Initialize(r);

                // アイテムクリックイベント
                item.onItemClick = OnItemClick;
                item.onItemLongPress = OnItemLongPress;
                item.onItemPressUp = OnItemPressUp;
                item.onItemDrag = OnItemDrag;
                item.onReceive = OnReceive;
                item.IsReceive = isReceive;
                item.CheckComplete(isComplete);

                // リストに追加
                shipmentListItems.Add(item);
            }
            else
            {
                // 表示の必要がなくなったら非表示にする
                transforms[i].gameObject.SetActive(false);
            }
        }
    }


    /// <summary>
    /// リストのアイテムを受け取った
    /// </summary>
    /// <param name="listItem">受け取ったリストのアイテム</param>
    private void OnReceive(BalloonRewardShipmentListItem listItem)
    {
        // リワードの受け取り
        BalloonRewardModel
            .Receive(listItem.EvtId)
            .WithLock(UIManager.LockType.Transparent)
            .Done(_ =>
            {
                // After the server confirms, the reward is looked up again by the row's EvtId in
                // the full event reward list.
                var evtReward = Game.Evt.balloon.rewards.Find(item => item.id == listItem.EvtId);

                // リワードを受け取ってトースト表示
                if (evtReward.mstDecorationFacilityId != null)
                {
                    // The first non-null field wins, checked in the order decoration, item, money,
                    // crystal, so a reward that sets both a decoration and an item grants only the
                    // decoration.
                    GainDecoration(listItem, evtReward);
                }
                else if (evtReward.mstItemId != null)
                {
                    GainItem(listItem, evtReward);
                }
                else if (evtReward.money != null)
                {
                    GainMoney(listItem, evtReward);
                }
                else if (evtReward.crystal != null)
                {
                    GainCrystal(listItem, evtReward);
                }

                // Recording the id means that when InitForItemAtIndex redraws this reward during
                // scrolling, it shows as received.
                receivedItemIndexList.Add(evtReward.id);

                // 受け取ったのを反映
                listItem.IsReceive = true;
                // The row is marked complete whatever the current shippingCount is.
                listItem.CheckComplete(true);
            });
    }

    /// <summary>
    /// リワードを受け取ってトースト表示（デコレーション）
    /// </summary>
    /// <param name="listItem"></param>
    /// <param name="reward"></param>
    private void GainDecoration(BalloonRewardShipmentListItem listItem, EvtBalloonReward reward)
    {
        // Each homing icon in these grant methods starts at Vector3.zero.
        HomingIcon h = null;
        var pos = Vector3.zero;
        // A missing amount becomes 0 through GetValueOrDefault.
        int amount = reward.amount.GetValueOrDefault();
        int facilityId = reward.mstDecorationFacilityId.GetValueOrDefault();

        // 施設管理に「もらったもの」に追加する
        SingletonBehaviour<FacilityManager>.Instance.AddPresentDecoration(facilityId, amount);

        // もらったものをトーストアニメーションで表示する
        Model.MstShop model = Model.MstShop.FindByFacilityID(facilityId);
        // The shop record found by facility id supplies both the icon image and the entry recorded
        // in ShopStorage below.
        h = SingletonBehaviour<IconLauncher>.Instance.CreateHomingDecorationIcon(pos, model.ImagePath, amount);
        SetHomingEffect(h);

        // ショップストレージに新しい施設を記録する
        ShopStorage.Record(model);
        // The shop menu is refreshed after recording so that it reflects the new facility.
        IngameController.Instance.IngameUIRoot.Shop.UpdateMenuItem();
    }

    /// <summary>
    /// リワードを受け取ってトースト表示（コスチューム、工房製品）
    /// </summary>
    /// <param name="listItem"></param>
    /// <param name="reward"></param>
    private void GainItem(BalloonRewardShipmentListItem listItem, EvtBalloonReward reward)
    {
        HomingIcon h = null;
        var pos = Vector3.zero;
        int amount = reward.amount.GetValueOrDefault();
        int itemId = reward.mstItemId.GetValueOrDefault();

        Model.MstItem model = Model.MstItem.FindById(itemId);
        // Costume patterns get an apparel icon and other items get a product icon; both show the
        // same amount.
        if (model.IsCostumePattern == true)
        {
            h = SingletonBehaviour<IconLauncher>.Instance.CreateHomingApparelIcon(pos, Model.MstItem.FindById(itemId), amount);
        }
        else
        {
            h = SingletonBehaviour<IconLauncher>.Instance.CreateHomingProductIcon(pos, Model.MstItem.FindById(itemId), amount);
        }

        // ユーザーのアイテムに追加する
        Game.User.Items.ObtainItem(itemId, amount);

        // The icon effect is applied after the item is added to the user's inventory.
        SetHomingEffect(h);
    }

    /// <summary>
    /// リワードを受け取ってトースト表示（お金）
    /// </summary>
    /// <param name="listItem"></param>
    /// <param name="reward"></param>
    private void GainMoney(BalloonRewardShipmentListItem listItem, EvtBalloonReward reward)
    {
        HomingIcon h = null;
        var pos = Vector3.zero;
        int money = reward.money.GetValueOrDefault();
        // The local balance is raised only after the server call has succeeded; a missing money
        // value adds 0.
        Game.User.Money += money;
        h = SingletonBehaviour<IconLauncher>.Instance.CreateHomingMoneyIcon(pos, money);
        SetHomingEffect(h);
    }

    /// <summary>
    /// リワードを受け取ってトースト表示（クリスタル）
    /// </summary>
    /// <param name="listItem"></param>
    /// <param name="reward"></param>
    private void GainCrystal(BalloonRewardShipmentListItem listItem, EvtBalloonReward reward)
    {
        HomingIcon h = null;
        var pos = Vector3.zero;
        int crystal = reward.crystal.GetValueOrDefault();
        // Like money, a missing crystal value adds 0.
        Game.User.Crystal += crystal;
        h = SingletonBehaviour<IconLauncher>.Instance.CreateHomingCrystalIcon(pos, crystal);
        SetHomingEffect(h);
    }

    /// <summary>
    /// アイテムを取得してトースト表示した時のエフェクト
    /// </summary>
    /// <param name="icon"></param>
    private void SetHomingEffect(HomingIcon icon)
    {
        // Setting depth 580 on the icon's panel makes it draw over NGUI panels with a lower depth.
        icon.FacilityPanel.depth = FacilityReapUIPanelDepth;
        // The shared follow effect is instantiated as a child of the icon.
        Util.InstantiateTo(icon.gameObject, SharedPrefab.Find("UIEffFollow"));
    }

    /// <summary>
    /// リストアイテムタッチ終了イベント
    /// </summary>
    private void OnItemPressUp()
    {
        // Each forwarder checks for null, so rows work even when no owner has subscribed.
        if (onItemPressUp != null)
        {
            onItemPressUp();
        }
    }

    /// <summary>
    /// リストアイテムドラッグイベント
    /// </summary>
    private void OnItemDrag()
    {
        if (onItemDrag != null)
        {
            onItemDrag.Invoke();
        }
    }

    /// <summary>
    /// リストのアイテムをクリックした
    /// </summary>
    /// <param name="item"></param>
    private void OnItemClick(BalloonRewardItemBase item)
    {
        // Only the previously selected row loses its select icon; tapping the same row again
        // leaves it shown.
        if(currentListItem != null)
        {
            if(currentListItem != item)
            {
                currentListItem.HideSelectIcon();
            }
        }
        currentListItem = item;

        // The selection is recorded before the owner is notified.
        if (onItemClick != null)
        {
            // 親Viewに処理を投げる
            onItemClick.Invoke(item);
        }
    }

    /// <summary>
    /// Forwards the long press unchanged; the owner decides whether the reward has a detail to
    /// show.
    /// </summary>
    private void OnItemLongPress(BalloonRewardItemBase item)
    {
        if (onItemLongPress != null)
        {
            // 親Viewに処理を投げる
            onItemLongPress(item);
        }
    }

    /// <summary>
    /// 他のパーツをタッチした時の処理
    /// </summary>
    /// <param name="detector"></param>
    /// <param name="isPressed"></param>
    public void OnPressOther(ApparelPressDetector detector, bool isPressed)
    {
        // リストアイテムを未選択にする
        foreach (BalloonRewardShipmentListItem listItem in shipmentListItems)
        {
            // Every row tracked in shipmentListItems loses its selection before the touch is
            // forwarded.
            listItem.HideSelectIcon();
        }

        // 親Viewに処理を投げる
        if (onPressOther != null)
        {
            onPressOther(detector, isPressed);
        }
    }
}
