/*
 * Lists the business event's Starting-category rewards with the started shipment count, and lets
 * the player claim them. InitializeView stores the received reward ids and the started count,
 * writes the count label, keeps only Starting rewards, and builds the scroll list. Rows are filled
 * first by InitializeListItem and later by InitForItemAtIndex through the scroll view's
 * onUpdateItem hook. Row clicks, long presses, press-ups and drags are forwarded to public
 * callbacks set by the parent. A claim goes through OnReceive, which grants the reward locally
 * once the server call succeeds.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class BusinessRewardSendView : BaseUI
{
    /// <summary>
    /// Panel depth given to every homing reward icon in SetHomingEffect.
    /// </summary>
    private const int FacilityReapUIPanelDepth = 580;
    /// <summary>
    /// Passed to scrollView.Initialize along with the reward count when the list is built.
    /// </summary>
    private const int DisplayCount = 8;

    [SerializeField]
    private Prefab itemPrefab;

    [SerializeField]
    private UIMultiColumnRollScrollView scrollView;

    [SerializeField]
    private UIGrid grid;

    [SerializeField]
    private UILabel send;

    /// <summary>
    /// Text appended directly after the started count in the send label, for example 12 followed by
    /// this suffix.
    /// </summary>
    [SerializeField]
    private string sendUnit;

    /// <summary>
    /// InitializeView routes each detector's onPressed to OnPressOther, which clears the select
    /// icon on every tracked row.
    /// </summary>
    [SerializeField]
    private ApparelPressDetector[] pressDetectors;

    /// <summary>
    /// The parent view sets these public callbacks; while one is null, its private forwarder does
    /// nothing.
    /// </summary>
    public System.Action<BusinessRewardItemBase> onItemClick = null;

    public System.Action<BusinessRewardItemBase> onItemLongPress = null;

    public System.Action onItemPressUp = null;

    public System.Action onItemDrag = null;

    public System.Action<ApparelPressDetector, bool> onPressOther = null;

    /// <summary>
    /// The last row clicked; its select icon is hidden when a different row is clicked.
    /// </summary>
    private BusinessRewardItemBase currentListItem = null;

    /// <summary>
    /// Every row that has been initialized. InitForItemAtIndex appends without removing, so a
    /// reused row can appear more than once. Only OnPressOther reads this list.
    /// </summary>
    private List<BusinessRewardSendItem> sendListItems = new List<BusinessRewardSendItem>();

    /// <summary>
    /// Starting rewards in event order, so scroll position i shows sendRewards[i].
    /// </summary>
    private List<EvtBusinessReward> sendRewards = new List<EvtBusinessReward>();

    /// <summary>
    /// Holds reward ids, not positions, and is the same list object the caller passed in, so ids
    /// added in OnReceive are visible to the caller too.
    /// </summary>
    private List<int> receivedItemIndexList;

    private int shippingCount;

    /// <summary>
    /// The received ids and the count are stored before GenerateItems because row initialization
    /// reads both.
    /// </summary>
    public void InitializeView(EvtBusiness evt, List<int> receivedIndexList, BusinessRewardModel.CurrentState currentState)
    {
        this.receivedItemIndexList = receivedIndexList;
        this.shippingCount = currentState.sumStartedCount;

        SetDailyShipment(this.shippingCount);

        GenerateItems(evt);

        foreach (var pressDetector in pressDetectors)
        {
            pressDetector.onPressed = OnPressOther;
        }
    }

    private void SetDailyShipment(int dailyShipCount)
    {
        send.text = dailyShipCount.ToString() + sendUnit;
    }

    private void GenerateItems(EvtBusiness evt)
    {
        // Both lists are cleared so a repeated call does not keep rows or rewards from an earlier
        // call.
        sendListItems.Clear();
        sendRewards.Clear();

        foreach (var reward in evt.rewards)
        {
            if (reward.category == EvtBusinessReward.Category.Starting)
            {
                this.sendRewards.Add(reward);
            }
        }

        this.SetupScrollView();
    }

    private void SetupScrollView()
    {
        // An empty GameObject is handed to Initialize and destroyed once Initialize returns. The
        // row content comes from itemPrefab, instantiated under each returned slot.
        var temporaryGameObject = new GameObject();
        var items = this.scrollView.Initialize(sendRewards.Count, temporaryGameObject, DisplayCount);

        UnityEngine.Object.Destroy(temporaryGameObject);

        // Only as many rows as both rewards and slots allow are filled here. For example, 20
        // rewards with 10 slots fills 10, and the rest reach the slots only through onUpdateItem.
        var itemNum = Mathf.Min(this.sendRewards.Count, items.Count);
        for (int i = 0; i < itemNum; i++)
        {
            var sendReward = this.sendRewards[i];
            var listItem = itemPrefab.InstantiateTo<BusinessRewardSendItem>(items[i].transform);
            if (sendReward.category == EvtBusinessReward.Category.Starting)
            {
                this.InitializeListItem(sendReward, listItem, i);
            }
        }

        this.grid.Reposition();
        this.grid.repositionNow = true;

        this.scrollView.ResetPosition();
        // onUpdateItem is assigned after the first fill, so later slot refreshes go through
        // InitForItemAtIndex.
        this.scrollView.onUpdateItem = InitForItemAtIndex;
    }

    private void InitializeListItem(EvtBusinessReward reward, BusinessRewardSendItem listItem, int index)
    {
        // A reward without a startCount stays disabled. With startCount 5, a shippingCount of 7
        // enables it and a count of 4 does not.
        var isEnabled = reward.startCount.HasValue && shippingCount >= reward.startCount.Value;
        var isRecived = this.receivedItemIndexList.IndexOf(reward.id) != -1;

        // Gives names such as item007 for index 7, zero-padded to three digits.
        listItem.gameObject.name = string.Format("item{0:000}", index);
        listItem.Initialize(reward);
        listItem.onItemClick = this.OnItemClick;
        listItem.onItemLongPress = this.OnItemLongPress;
        listItem.onItemPressUp = this.OnItemPressUp;
        listItem.onItemDrag = this.OnItemDrag;
        listItem.onReceive = this.OnReceive;
        listItem.IsReceive = isRecived;
        listItem.CheckComplete(isEnabled);

        this.sendListItems.Add(listItem);
    }

    /// <summary>
    /// index is the reward index of the first transform, and transforms[i] shows reward index+i.
    /// For example, index 6 with 4 transforms and 8 rewards shows rewards 6 and 7, then hides the
    /// last two slots. A slot with no row component is hidden as well.
    /// </summary>
    private void InitForItemAtIndex(int index, List<Transform> transforms)
    {
        for (int i = 0; i < transforms.Count; i++)
        {
            int nextIndex = index + i;
            var childComponents = transforms[i].GetComponentsInChildren<BusinessRewardSendItem>(true);
            if (nextIndex < this.sendRewards.Count && childComponents.Length > 0)
            {
                transforms[i].gameObject.SetActive(true);
                var sendReward = this.sendRewards[nextIndex];
                var listItem = childComponents[0];
                var isEnabled = this.shippingCount >= sendReward.startCount.Value;
                var isRecived = this.receivedItemIndexList.IndexOf(sendReward.id) != -1;

                listItem.gameObject.name = string.Format("item{0:000}", nextIndex);
                listItem.Initialize(sendReward);
                listItem.onItemClick = this.OnItemClick;
                listItem.onItemLongPress = this.OnItemLongPress;
                listItem.onItemPressUp = this.OnItemPressUp;
                listItem.onItemDrag = this.OnItemDrag;
                listItem.onReceive = this.OnReceive;
                listItem.IsReceive = isRecived;
                listItem.CheckComplete(isEnabled);

                this.sendListItems.Add(listItem);
            }
            else
            {
                transforms[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The claim is sent to the server first, and the local grant runs only in the success
    /// callback. The reward is looked up by id, and exactly one kind is granted, checked in this
    /// order: decoration, item, money, crystal.
    /// </summary>
    private void OnReceive(BusinessRewardSendItem listItem)
    {
        BusinessRewardModel.Receive(listItem.EvtId).WithLock().Done(_ =>
        {
            var reward = Game.Evt.business.rewards.Find(item => item.id == listItem.EvtId);
            if (reward.mstDecorationFacilityId.HasValue)
            {
                this.GainDecoration(listItem, reward);
            }
            else if (reward.mstItemId.HasValue)
            {
                this.GainItem(listItem, reward);
            }
            else if (reward.money.HasValue)
            {
                this.GainMoney(listItem, reward);
            }
            else if (reward.crystal.HasValue)
            {
                this.GainCrystal(listItem, reward);
            }

            // Recording the id keeps later scroll refreshes showing this row as received.
            this.receivedItemIndexList.Add(reward.id);
            
            listItem.IsReceive = true;
            listItem.CheckComplete(true);
        });
    }

    /// <summary>
    /// A null amount or id becomes 0. The decoration is added to the facility manager, the icon
    /// uses the shop entry's image, and the shop menu is refreshed after ShopStorage records it.
    /// </summary>
    private void GainDecoration(BusinessRewardSendItem listItem, EvtBusinessReward reward)
    {
        HomingIcon homingIcon = null;
        var listItemPosition = UnityEngine.Vector3.zero;
        var amount = reward.amount.GetValueOrDefault();
        var mstDecorationFacilityId = reward.mstDecorationFacilityId.GetValueOrDefault();

        var facilityManager = SingletonBehaviour<FacilityManager>.Instance;
        facilityManager.AddPresentDecoration(mstDecorationFacilityId, amount);

        var decoration = Model.MstShop.FindByFacilityID(mstDecorationFacilityId);
        homingIcon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingDecorationIcon(listItemPosition, decoration.ImagePath, amount);
        this.SetHomingEffect(homingIcon);

        ShopStorage.Record(decoration);
        var shop = IngameController.Instance.IngameUIRoot.Shop;
        shop.UpdateMenuItem();
    }

    private void GainItem(BusinessRewardSendItem listItem, EvtBusinessReward reward)
    {
        HomingIcon homingIcon = null;
        var listItemPosition = UnityEngine.Vector3.zero;
        var amount = reward.amount.GetValueOrDefault();
        var mstItemId = reward.mstItemId.GetValueOrDefault();
        var item = Model.MstItem.FindById(mstItemId);
        // Costume-pattern items fly as an apparel icon, and other items fly as a product icon.
        if (item.IsCostumePattern)
        {
            homingIcon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingApparelIcon(listItemPosition, Model.MstItem.FindById(mstItemId), amount);
        }
        else
        {
            homingIcon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingProductIcon(listItemPosition, Model.MstItem.FindById(mstItemId), amount);
        }

        Game.User.Items.ObtainItem(mstItemId, amount);
        this.SetHomingEffect(homingIcon);
    }

    private void GainMoney(BusinessRewardSendItem listItem, EvtBusinessReward reward)
    {
        HomingIcon homingIcon = null;
        var listItemPosition = UnityEngine.Vector3.zero;
        var money = reward.money.GetValueOrDefault();

        Game.User.Money += money;
        homingIcon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingMoneyIcon(listItemPosition, money);
        this.SetHomingEffect(homingIcon);
    }

    private void GainCrystal(BusinessRewardSendItem listItem, EvtBusinessReward reward)
    {
        HomingIcon homingIcon = null;
        var listItemPosition = UnityEngine.Vector3.zero;
        var crystal = reward.crystal.GetValueOrDefault();
        Game.User.Crystal += crystal;
        homingIcon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingCrystalIcon(listItemPosition, crystal);
        this.SetHomingEffect(homingIcon);
    }

    /// <summary>
    /// Sets the icon's panel depth and instantiates the shared UIEffFollow prefab under the icon.
    /// </summary>
    private void SetHomingEffect(HomingIcon icon)
    {
        icon.FacilityPanel.depth = FacilityReapUIPanelDepth;
        Util.InstantiateTo(icon.gameObject, SharedPrefab.Find("UIEffFollow"));
    }

    private void OnItemPressUp()
    {
        if (this.onItemPressUp != null)
        {
            this.onItemPressUp();
        }
    }

    private void OnItemDrag()
    {
        if (this.onItemDrag != null)
        {
            this.onItemDrag();
        }
    }

    /// <summary>
    /// Clicking the row that is already selected keeps its icon. Clicking a different row hides the
    /// previous row's icon first.
    /// </summary>
    private void OnItemClick(BusinessRewardItemBase item)
    {
        if (this.currentListItem != null && this.currentListItem != item)
        {
            this.currentListItem.HideSelectIcon();
        }

        this.currentListItem = item;

        if (this.onItemClick != null)
        {
            this.onItemClick(item);
        }
    }

    private void OnItemLongPress(BusinessRewardItemBase item)
    {
        if (this.onItemLongPress != null)
        {
            this.onItemLongPress(item);
        }
    }

    /// <summary>
    /// Clears the select icons on all tracked rows, then passes the press on to the parent.
    /// </summary>
    private void OnPressOther(ApparelPressDetector detector, bool isPressed)
    {
        foreach (var listItem in this.sendListItems)
        {
            listItem.HideSelectIcon();
        }

        if (this.onPressOther != null)
        {
            this.onPressOther(detector, isPressed);
        }
    }
}
