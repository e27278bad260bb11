/*
 * Drives one order slot on the board. Initialize stores the order, may build a lock overlay,
 * creates a remaining-time widget, then UpdateView picks one of three states. Disappeared orders
 * show only the lock overlay. Enabled orders show rewards and accept clicks, and the rest show a
 * standby countdown whose completion calls UpdateView again. Clicks, crystal spending, deletion
 * and unlocking call onSelect or replace the order, and each replacement is reported to
 * OrderBoardManager through ChangeOrder.
 */
using System;
using UnityEngine;
using UniRx;

public class OrderBoardItem : MonoBehaviour
{
    [SerializeField]
    protected GameObject activeGraphic;
    [SerializeField]
    protected GameObject standbyGraphic;
    [SerializeField]
    protected GameObject checkIcon;
    [SerializeField]
    UILabel moneyLabel;
    [SerializeField]
    UILabel expLabel;
    [SerializeField]
    protected GameObject remainingTimePos;
    [SerializeField]
    Prefab lockViewPrefab;
    protected GameObject lockView;
    protected RemainingTime remainingTime;
    UIToggle toggle;
    /// <summary>
    /// Created lazily by SetRemainingTimer, reused by later standby views, and cleared by
    /// StopCounter.
    /// </summary>
    protected RemainingCounter counter;
    protected OrderModel order;
    /// <summary>
    /// Called with this item when it is selected by a click, by spending crystals, or by an unlock.
    /// </summary>
    public Action<OrderBoardItem> onSelect;
    /// <summary>
    /// Reward label color while a campaign is running; labels are black otherwise.
    /// </summary>
    readonly Color campaignColor = new Color (0.8f, 0, 0);

    public OrderModel Order
    {
        get { return order; }
    }

    protected GameObject ActiveGraphic
    {
        get { return activeGraphic; }
    }

    protected Prefab LockViewPrefab
    {
        get { return lockViewPrefab; }
    }

    protected GameObject LockView
    {
        get
        { 
            return lockView;
        }
        set
        {
            lockView = value;
        }
    }

    /// <summary>
    /// Caches the toggle that SetActiveToggle depends on.
    /// </summary>
    void Awake()
    {
        toggle = gameObject.GetComponent<UIToggle>();
    }

    public virtual void Initialize(OrderModel model, int remainingTimeDepth)
    {
        order = model;
        // The order must be assigned first because GenerateLockView reads its flags and ReNumber.
        GenerateLockView ();
        GenerateRemainingTime(remainingTimeDepth);
        UpdateView();
    }

    /// <summary>
    /// NGUI delivers OnClick only while the collider is enabled, which happens only in the active
    /// view.
    /// </summary>
    void OnClick()
    {
        ReceiveOrder();
    }

    public virtual void UpdateView()
    {
        // Disappeared is checked first, so it wins even when the order is also enabled.
        if (order.IsDisAppeared)
        {
            DisableView();
        }
        else if (order.IsEnabled)
        {
            EnableActiveView();
        }
        else
        {
            EnableStandbyView();
        }
    }

    protected virtual void GenerateRemainingTime(int remainingTimeDepth)
    {
        // Builds only one widget per item; on a repeated Initialize the depth from the first call
        // is kept.
        if (remainingTime != null) return;

        remainingTime = SingletonBehaviour<UIManager>.Instance.GenerateUI<RemainingTime>("RemainingTime");
        Util.Reparent(remainingTimePos, remainingTime.gameObject);
        remainingTime.BaseDepth = remainingTimeDepth;
    }

    protected virtual void SetRemainingTimer()
    {
        remainingTime.gameObject.SetActive(true);
        if (counter == null) {
            counter = new RemainingCounter ();
            counter.OnCompleted = OnComplete;
        }
        // Counts from CreatedAt to EnabledAt; a null EnabledAt becomes the default GameTime.
        counter.Initialize(order.CreatedAt, order.EnabledAt.GetValueOrDefault());
        RemainingTimeExecuter.StartTimer(counter);
        remainingTime.Initialize(counter);
        remainingTime.OnCrystalUsed = OnDiamondUsed;
    }

    public void StopCounter()
    {
        if (counter != null) {
            RemainingTimeExecuter.StopTimer(counter);
            // Cleared so the next standby view builds a fresh counter and hooks OnComplete to it
            // again.
            counter = null;
        }
    }

    protected virtual void OnComplete()
    {
        // Unity's overloaded equality treats a destroyed component as null, so a timer that
        // finishes late does not touch a destroyed view.
        if (this != null) {
            UpdateView();
        }
    }

    protected virtual void EnableActiveView()
    {
        var mstOrder = order.Mst;
        SetMoneyLabel(mstOrder);
        SetExpPointLabel(mstOrder);
        if (order.IsPossible(Game.User.Items))
        {
            checkIcon.SetActive(true);
        }
        else
        {
            checkIcon.SetActive(false);
        }
        activeGraphic.SetActive(true);
        standbyGraphic.SetActive(false);
        if(lockView != null) lockView.SetActive(false);
        GetComponent<Collider>().enabled = true;
    }
    void SetMoneyLabel(Model.MstOrder mstOrder){
        if (moneyLabel != null){
            if (Game.Evt.IsOrderFever) {
                moneyLabel.color = campaignColor;
                moneyLabel.text = Game.Evt.GetCampaignMoney(mstOrder.Money).ToString ();
            } else {
                moneyLabel.color = Color.black;
                moneyLabel.text = mstOrder.Money.ToString();
            }
        }
    }   

    void SetExpPointLabel(Model.MstOrder mstOrder){
        if (expLabel != null){
            if (Game.Evt.IsExpOrderFever) {
                expLabel.color = campaignColor;
                expLabel.text = Game.Evt.GetCampaignExpPoint(mstOrder.ExpPoint).ToString ();
            } else {
                expLabel.color = Color.black;
                expLabel.text = mstOrder.ExpPoint.ToString ();
            }
        }
    }

    /// <summary>
    /// Disables the collider so clicks are ignored while waiting, then starts the countdown.
    /// </summary>
    protected void EnableStandbyView()
    {
        activeGraphic.SetActive(false);
        standbyGraphic.SetActive(true);
        if(lockView != null) lockView.SetActive(false);
        GetComponent<Collider>().enabled = false;
        SetRemainingTimer();
    }

    protected void DisableView()
    {
        activeGraphic.SetActive(false);
        standbyGraphic.SetActive(false);
        if(lockView != null) lockView.SetActive(true);
        GetComponent<Collider>().enabled = false;
    }

    protected virtual void ReceiveOrder()
    {
        if (order == null) return;
        if (!order.IsEnabled) return;
        if (onSelect != null) onSelect(this);
        // The "Start" animation plays only when the active graphic is visible.
        if (activeGraphic.activeSelf)
        {
            activeGraphic.GetComponent<Animator>().Play("Start");
        }
    }

    /// <summary>
    /// Reduce completes asynchronously and applyMethod runs only then. UpdateView, the toggle and
    /// onSelect run immediately, using the order state current at call time.
    /// </summary>
    protected virtual void OnDiamondUsed(int needCrystal, Action<int, Vector3> applyMethod)
    {
        order.Reduce().Done(newOrder => 
            {
                applyMethod(needCrystal, Vector3.zero);
            }).AddTo(this);

        UpdateView();
        SetActiveToggle(true);
        if (onSelect != null) onSelect(this);
    }

    public virtual void ThrowDustBox()
    {
        // Blocks clicks and clears selection before the delete request; when it completes, the old
        // and new orders are reported to the manager and the view is refreshed with the new one.
        GetComponent<Collider>().enabled = false;
        SetActiveToggle(false);
        order.Delete().Done(newOrder => 
            {
                SingletonBehaviour<OrderBoardManager>.Instance.ChangeOrder(order, newOrder);
                order = newOrder;
                UpdateView();
            }).AddTo(this);        
        SingletonBehaviour<SoundManager>.Instance.PlaySound("se_req_order_tip");
    }

    public void SetActiveToggle(bool isActive)
    {
        if (isActive)
        {
            toggle.value = true;
        }
        else {
            // The toggle may only be switched off while optionCanBeNone is true, so the flag is
            // raised just for the change and restored afterwards.
            toggle.optionCanBeNone = true;
            toggle.value = false;
            toggle.optionCanBeNone = false;
        }
    }

    void GenerateLockView()
    {
        if (lockViewPrefab == null) return;
        // No overlay is built when there is no prefab, or for a non-princess order numbered below
        // rankLockOrderNumberMin.
        if (!order.IsPrincessOrder && order.ReNumber < OrderModel.rankLockOrderNumberMin)
            return;
        var unlockType = OrderItemLockView.UnlockType.Rankup;
        if (order.ReNumber >= OrderModel.lockOrderNumberMin)
        {
            unlockType = OrderItemLockView.UnlockType.Crystal;
        }
        lockView = Util.InstantiateTo(gameObject, lockViewPrefab);
        var view = lockView.GetComponent<OrderItemLockView>();
        view.Initialize(order.ReNumber, unlockType);
        // Only crystal-type locks get an unlock handler, which swaps in the new order, selects
        // this item and updates the board's next expansion.
        if (order.ReNumber >= OrderModel.lockOrderNumberMin)
        {
            view.onUnlock = (newModel) => 
            {
                SingletonBehaviour<OrderBoardManager>.Instance.ChangeOrder(order, newModel);
                order = newModel;
                UpdateView();
                SetActiveToggle(true);
                if (onSelect != null) onSelect(this);
                Game.User.Facilities.OrderBoard.UpdateNextExpansion();
            };
        }
    }
}
