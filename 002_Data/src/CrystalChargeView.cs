/*
 * Shows the crystal purchase screen as up to three tabbed product lists (normal, time sale,
 * assortment sale), decides which tabs exist from the user's sale flags and the buy-stop time, and
 * handles what follows a successful purchase. Initialize must run first: it sets the sale flags
 * and creates the counter used by the remaining-time display. Start, or one of the ForceOpen
 * methods, then lays out the screen with ChangeUIPosition and opens one list, and tab clicks close
 * the other lists and open the chosen one. Each list view is created once and cached, and while a
 * new one loads, the tab buttons and the UI stay locked until its LoadEndObservable fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class CrystalChargeView : BaseUI
{
    [SerializeField] private Prefab inAppProductListViewPrefab = null;
    [SerializeField] private Prefab timeSaleProductListViewPrefab = null;
    [SerializeField] private Prefab assortmentSaleProductViewPrefab = null;
    [SerializeField] private UIGrid buttonGrid = null;
    [SerializeField] private GameObject normalButton = null;
    [SerializeField] private GameObject timeButton = null;
    [SerializeField] private GameObject assortmentButton = null;
    [SerializeField] private GameObject termsButtons = null;
    [SerializeField] private GameObject normalGridPos = null;
    [SerializeField] private GameObject timeSaleGridPos = null;
    [SerializeField] private GameObject normalTermsPos = null;
    [SerializeField] private GameObject timeSaleTermsPos = null;
    [SerializeField] private GameObject inappProductToggleColorObj = null;
    [SerializeField] private GameObject timeSaleToggleColorObj = null;
    [SerializeField] private GameObject assortmentSaleToggleColorObj = null;
    [SerializeField] private UILabel titleLabel = null;
    [SerializeField] private UILabel assortmentTitleLabel = null;
    [SerializeField] private GameObject remainTimeObject = null;
    [SerializeField] private UILabel remainTimeLabel = null;

    /// <summary>
    /// age and monthTotalPrice are only stored here and handed to each list view in
    /// CreateProductListView, where they decide which products can be bought.
    /// </summary>
    private AgeVerificationView.Age age;
    private int monthTotalPrice;
    /// <summary>
    /// Created in _Initialize; StartCountDown re-initializes it with the chosen sale's start and
    /// end, and CountDown polls its RemainSeconds every frame.
    /// </summary>
    private RemainingCounter counter;
    public Action OnPaid;
    /// <summary>
    /// Subscription of the running countdown; DisposeCountDown ends it so that a different sale
    /// type can start its own.
    /// </summary>
    private IDisposable disposable;

    /// <summary>
    /// Backing value of IsTimeSale; it and assortmentSaleActive are set only in Initialize.
    /// </summary>
    private bool forceTimeSale = false;
    private bool assortmentSaleActive = false;

    // 開いたらここにキャッシュする
    private InAppProductListView inAppProductListView;
    private TimeSaleProductListView timeSaleProductListView;
    private AssortmentSaleProductView assortmentSaleProductView;
    /// <summary>
    /// Set by ForceOpenTimeSaleView or ForceOpenAssortmentView after they have opened a list, so
    /// that Start does not open a second default list.
    /// </summary>
    private bool isForceOpen = false;

    private enum CounterType {
        TimeSale,
        AssortmentSale
    }

    /// <summary>
    /// Both sale layouts share the time sale anchors; only the normal-only screen uses the normal
    /// ones. New list views are parented to this anchor when they are created, so the sale flags
    /// must be set before the first Open call.
    /// </summary>
    private Transform currentTargetGridPos {
        get { return IsSale ? timeSaleGridPos.transform : normalGridPos.transform; }
    }

    private Transform currentTargetTarmsPos {
        get { return IsSale ? timeSaleTermsPos.transform : normalTermsPos.transform; }
    }

    private bool IsTimeSale {
        get { return forceTimeSale; }
    }

    /// <summary>
    /// True when either sale is running; it selects the layout and decides whether the tab grid is
    /// shown at all.
    /// </summary>
    private bool IsSale {
        get { return assortmentSaleActive || IsTimeSale; }
    }

    /// <summary>
    /// The sale flags follow the user's current sales only while GameTime.Now is before
    /// Game.Config.BuyStopTime; from then on both are false, so only the normal list and layout are
    /// used.
    /// </summary>
    public void Initialize(AgeVerificationView.Age age, int monthTotalPrice)
    {
        _Initialize (age, monthTotalPrice);

        if (GameTime.Now < Game.Config.BuyStopTime) {
            forceTimeSale = Game.User.timeSale.active;
            assortmentSaleActive = Game.User.assortmentSale.active;
        } else {
            forceTimeSale = false;
            assortmentSaleActive = false;
        }
    }

    private void _Initialize(AgeVerificationView.Age age, int monthTotalPrice)
    {
        this.age = age;
        this.monthTotalPrice = monthTotalPrice;
        counter = new RemainingCounter ();
    }

    public override void Awake ()
    {
        GetComponent<Animator>().enabled = false;
        base.Awake ();
    }

    /// <summary>
    /// Time sale takes priority over assortment sale when both are active, and the terms buttons
    /// are hidden whichever list opens.
    /// </summary>
    private void Start()
    {
        if (isForceOpen)
        {
            return;
        }
        ChangeUIPosition ();
        if (IsTimeSale) {
            OpenTimeSaleProductListView (false);
        } else if (assortmentSaleActive) {
            OpenAssortmentSaleProductListView (false);
        } else {
            OpenInAppProductListView (false);
        }
        termsButtons.SetActive (false);
    }

    /// <summary>
    /// Passed to every list view as its click callback in CreateProductListView.
    /// </summary>
    public void OnClickContent(InAppProduct product)
    {
        StartPurchaseFlow(product);
    }

    private void StartPurchaseFlow(InAppProduct product)
    {
        // The first delegate is the success path: it fires the homing icons, invokes OnPaid
        // (CrystalChargeWindow uses it to set Charged), closes the navigation's root UI, and then
        // updates the sale state tied to this product. The other two callbacks do nothing.
        SingletonBehaviour<GameController>.Instance.BeginPurchase(product,
            delegate(InAppPurchase purchase, int amount)
            {
                if (IconLauncher.Exist) {
                    LaunchIcon (amount, product.productId);
                }


                if (OnPaid != null) {
                    OnPaid();
                }
                if (navigation != null) {
                    navigation.BaseUI.Close();
                }
                // Buying the after-sale product of a first-crystal sale, or of the time sale, ends
                // that offer, and OnUpdatedOperationData is called so the scene picks up the new
                // state.
                if(OprFirstCrystalSale.IsSaleAfterProduct(product.productId)){
                    Game.User.PurchasedFirstCrystalSale (product.productId);
                    SceneController.Current.OnUpdatedOperationData ();
                }
                if(OprTimeSale.IsSaleAfterProduct(product.productId)){
                    Game.User.timeSale.active = false;
                    SceneController.Current.OnUpdatedOperationData ();
                }
                // Assortment purchases are recorded by product id.
                if (OprAssortmentSale.ExistsSale (product.productId)) {
                    Game.User.assortmentSale.purchasedProductIds.Add (product.productId);
                }
            },
            delegate()
            { },
            delegate()
            { });
    }

    /// <summary>
    /// Splits the crystal amount into several icons, then adds one money icon and one icon per item
    /// for an assortment sale, each launched 0.1 s after the previous one.
    /// </summary>
    private void LaunchIcon(int amount, string productId)
    {
        int rest = amount;

        int interval = 0;
        while (rest > 0)
        {
            int defaultAmount = 1;

            // The chunk size depends on what is left: 10 up to 100, 100 up to 1000, and 1000 above
            // that. For 250 the chunks are 100, 100, then five of 10, which gives seven icons
            // launched from 0.0 to 0.6 s.
            if (rest <= 100)
            {
                defaultAmount = 10;
            }
            else if (rest <= 1000)
            {
                defaultAmount = 100;
            }
            else
            {
                defaultAmount = 1000;
            }

            // The last chunk is capped at rest, so the icon amounts add up to amount exactly.
            int value = (rest > defaultAmount) ? defaultAmount : rest;

            rest -= value;

            DelayedLaunchCrystalIcon (transform.position, value, TimeSpan.FromSeconds (interval * 0.1f));
            interval++;
        }


        // Assortment extras continue from the current interval, so in the 250 example the money
        // icon comes at 0.7 s.
        if (!OprAssortmentSale.ExistsSale (productId)) {
            return;
        }

        OprAssortmentSale assortment = OprAssortmentSale.GetSale (productId);

        if(assortment == null){ 
            return;
        }

        if (assortment.money > 0) {
            DelayedLaunchMoneyIcon (transform.position, assortment.money, TimeSpan.FromSeconds (interval * 0.1f));
            interval++;  
        }

        foreach (OprAssortmentItem item in assortment.assortmentItems) {
            DelayedLaunchItemIcon (item.mstItemId, transform.position, item.amount, TimeSpan.FromSeconds (interval * 0.1f));
            interval++;  
        }
    }

    /// <summary>
    /// Each delayed launch is bound to IconLauncher.Instance with AddTo, so pending launches are
    /// disposed if that object is destroyed, not when this view closes.
    /// </summary>
    private void DelayedLaunchCrystalIcon(Vector3 startPos, int amount,TimeSpan delay)
    {
        Scheduler.MainThread.Schedule (delay, () => {
            IconLauncher.Instance.CreateHomingCrystalIcon (startPos, amount);
        }).AddTo (IconLauncher.Instance);
    }

    private void DelayedLaunchMoneyIcon(Vector3 startPos, int amount,TimeSpan delay)
    {
        Scheduler.MainThread.Schedule (delay, () => {
            IconLauncher.Instance.CreateHomingMoneyIcon (startPos, amount);
            // The assortment money is credited inside the delayed action, at the moment its icon
            // appears.
            Game.User.Money += amount;
        }).AddTo (IconLauncher.Instance);
    }

    private void DelayedLaunchItemIcon(int mstItemId, Vector3 startPos, int amount,TimeSpan delay)
    {
        Scheduler.MainThread.Schedule (delay, () => {
            // The master item is looked up when the action fires, and the item is granted through
            // IngameController.
            Model.MstItem item = Model.MstItem.FindById(mstItemId);
            IngameController.Instance.ObtainItemWithHomingIcon (item, amount, Vector3.zero);
        }).AddTo (IconLauncher.Instance);
    }

    /// <summary>
    /// The policy page opens only after the user presses OK in the confirmation window; Cancel
    /// leaves it closed.
    /// </summary>
    public void ShowActOnSettlementPolicy()
    {
        ConfirmWindow confirmWindow = ConfirmWindow.GenerateOKCancel (Localization.Get ("Common.ComfirmWindow.OpenURL"));
        confirmWindow.onOK = delegate(ConfirmWindow _) {
            Application.OpenURL (OfficialSite.ActOnSettlementPolicyURL);
        };
    }

    /// <summary>
    /// Same confirmation flow, for the commercial transaction policy page.
    /// </summary>
    public void ShowSpecifiedCommercialTransactionActPolicy()
    {
        ConfirmWindow confirmWindow = ConfirmWindow.GenerateOKCancel (Localization.Get ("Common.ComfirmWindow.OpenURL"));
        confirmWindow.onOK = delegate(ConfirmWindow _) {
            Application.OpenURL (OfficialSite.SpecifiedCommercialTransactionActPolicyURL);
        };
    }

    /// <summary>
    /// The tab grid is shown only during a sale. Inside it the normal tab is always visible, and
    /// each sale tab is visible only while its sale is active.
    /// </summary>
    private void ChangeUIPosition()
    {
        buttonGrid.gameObject.SetActive (IsSale);
        normalButton.SetActive(true);
        timeButton.SetActive (IsTimeSale);
        assortmentButton.SetActive (assortmentSaleActive);

        // UIを切替先に移動する
        termsButtons.transform.SetParent(currentTargetTarmsPos);
        // Resetting localPosition after SetParent places the buttons exactly on the chosen anchor.
        termsButtons.transform.localPosition = Vector2.zero;
    }

    /// <summary>
    /// Each tab handler ignores a click on the tab whose list is already open. Otherwise it closes
    /// the other two lists with animation and opens the chosen one. Closing a sale list hides the
    /// remaining time before a newly opened sale list shows it again.
    /// </summary>
    public void OnInAppProductToggleChange()
    {
        if (inAppProductListView != null && inAppProductListView.IsOpen) {
            return;
        }

        CloseTimeSaleProductListView (true);
        CloseAssortmentSaleProductListView (true);
        OpenInAppProductListView (true);
    }

    public void OnTimeSaleProductToggleChange()
    {
        if (timeSaleProductListView != null && timeSaleProductListView.IsOpen) {
            return;
        }

        CloseInAppProductListView (true);
        CloseAssortmentSaleProductListView (true);
        OpenTimeSaleProductListView (true);
    }

    public void OnAssortmentSaleProductToggleChange()
    {
        if (assortmentSaleProductView != null && assortmentSaleProductView.IsOpen) {
            return;
        }

        CloseInAppProductListView (true);
        CloseTimeSaleProductListView (true);
        OpenAssortmentSaleProductListView (true);
    }

    /// <summary>
    /// On first open the list is created, parented to the current grid anchor, and the tabs are
    /// locked until LoadEndObservable fires. Later opens reuse the cached view without locking.
    /// </summary>
    private void OpenInAppProductListView(bool ani)
    {
        SwitchInAppProductButton ();

        if (inAppProductListView == null) {
            inAppProductListView = CreateProductListView (inAppProductListViewPrefab) as InAppProductListView;
            inAppProductListView.gameObject.transform.SetParent (currentTargetGridPos);
            inAppProductListView.gameObject.transform.localPosition = Vector2.zero;

            // モーダルを閉じる
            inAppProductListView.LoadEndObservable ().Subscribe (delegate {
                EnableTabButtons();
            }).AddTo (gameObject);

            // With a time sale on, the normal list's grid uses a cell height of 185.
            if (IsTimeSale) {
                inAppProductListView.SetTimeSale ();
            }
            DisableTabButtons();
        }
        inAppProductListView.Open (ani);

        titleLabel.text = Localization.Get ("CrystalChargeView.Title.Normal");
        titleLabel.gameObject.SetActive (true);
        assortmentTitleLabel.gameObject.SetActive (false);

        // The normal list has no countdown, so the shared remaining-time display is hidden.
        HideTimeSaleRemainingTime ();
    }

    private void CloseInAppProductListView(bool ani)
    {
        if (inAppProductListView != null)
        {
            inAppProductListView.Close (ani);
        }
    }

    private void OpenTimeSaleProductListView(bool ani)
    {
        SwitchTimeSaleProductButton ();

        if (timeSaleProductListView == null) {
            timeSaleProductListView = CreateProductListView (timeSaleProductListViewPrefab) as TimeSaleProductListView;
            timeSaleProductListView.gameObject.transform.SetParent (currentTargetGridPos);

            // モーダルを閉じる
            timeSaleProductListView.LoadEndObservable ().Subscribe (delegate {
                EnableTabButtons();
            }).AddTo (gameObject);
            DisableTabButtons ();
        }
        timeSaleProductListView.Open (ani);

        titleLabel.text = Localization.Get ("CrystalChargeView.Title.TimeSale");
        titleLabel.gameObject.SetActive (true);
        assortmentTitleLabel.gameObject.SetActive (false);

        // The shared countdown label uses the time sale's start and end.
        ShowSaleRemainingTime (CounterType.TimeSale);
    }

    private void CloseTimeSaleProductListView(bool ani)
    {
        if (timeSaleProductListView != null) {
            timeSaleProductListView.Close (ani);
        }

        // The time sale and assortment close methods both hide the one shared remaining-time
        // display.
        HideTimeSaleRemainingTime ();
    }

    private void OpenAssortmentSaleProductListView(bool ani)
    {
        SwitchAssortmentSaleProductButton ();

        if (assortmentSaleProductView == null) {
            assortmentSaleProductView = CreateProductListView (assortmentSaleProductViewPrefab) as AssortmentSaleProductView;
            assortmentSaleProductView.gameObject.transform.SetParent (currentTargetGridPos);

            // モーダルを閉じる
            assortmentSaleProductView.LoadEndObservable ().Subscribe (delegate {
                EnableTabButtons();
            }).AddTo (gameObject);
            DisableTabButtons ();
        }
        assortmentSaleProductView.Open (ani);

        assortmentTitleLabel.text = Localization.Get("CrystalChargeView.Title.AssortmentSale");
        titleLabel.gameObject.SetActive (false);
        assortmentTitleLabel.gameObject.SetActive (true);

        ShowSaleRemainingTime (CounterType.AssortmentSale);
    }

    private void CloseAssortmentSaleProductListView(bool ani)
    {
        if (assortmentSaleProductView != null) {
            assortmentSaleProductView.Close (ani);
        }

        HideTimeSaleRemainingTime ();
    }


    /// <summary>
    /// Every list view gets the same age, month total and OnClickContent callback, and is
    /// registered with AddChild.
    /// </summary>
    private ProductListView CreateProductListView(Prefab prefab)
    {
        ProductListView productView = SingletonBehaviour<UIManager>.Instance.GenerateUI<ProductListView> (prefab);
        productView.Initialize(age, monthTotalPrice, OnClickContent);
        AddChild(productView, true);

        return productView;
    }

    /// <summary>
    /// Hiding first disposes any previous countdown subscription, so only one countdown runs at a
    /// time.
    /// </summary>
    private void ShowSaleRemainingTime(CounterType type)
    {
        HideTimeSaleRemainingTime ();
        remainTimeObject.SetActive (true);
        StartCountDown (type);
    }

    /// <summary>
    /// The counter check skips disposal when Initialize has not run yet. The label object is hidden
    /// in either case.
    /// </summary>
    private void HideTimeSaleRemainingTime()
    {
        if (counter != null) {
            DisposeCountDown ();
        }
        remainTimeObject.SetActive (false);
    }

    /// <summary>
    /// Each time the view appears, the countdown restarts for the active sale, using the same
    /// priority as Start.
    /// </summary>
    protected override void OnAppear ()
    {
        if (IsTimeSale) {
            ShowSaleRemainingTime (CounterType.TimeSale);
        } else if (assortmentSaleActive) {
            ShowSaleRemainingTime (CounterType.AssortmentSale);
        } else {
            HideTimeSaleRemainingTime ();
        }
        base.OnAppear ();
    }

    /// <summary>
    /// The countdown is stopped after the base close.
    /// </summary>
    public override void Close (bool animation)
    {
        base.Close (animation);
        HideTimeSaleRemainingTime ();
    }

    /// <summary>
    /// Locks the whole UI as well as the tab buttons. EnableTabButtons, run from LoadEndObservable,
    /// undoes both.
    /// </summary>
    private void DisableTabButtons()
    {
        LockUI ();
        UIButton [] buttons = buttonGrid.gameObject.GetComponentsInChildren<UIButton>();

        foreach (UIButton btn in buttons) {
            btn.isEnabled = false;
        }
    }

    private void EnableTabButtons()
    {
        UnlockUI ();
        UIButton [] buttons = buttonGrid.gameObject.GetComponentsInChildren<UIButton>();

        foreach (UIButton btn in buttons) {
            btn.isEnabled = true;
        }
    }

    /// <summary>
    /// Resets counter to the chosen sale's period and builds the label update for that sale. The
    /// AlreadyDestroyed checks keep the callbacks from writing to a destroyed label.
    /// </summary>
    private void StartCountDown(CounterType type)
    {
        Action onUpdateTimeLabel = null;

        switch (type) {
        case CounterType.TimeSale:
            counter.Initialize (Game.User.timeSale.startAt, Game.User.timeSale.endAt);
            onUpdateTimeLabel = delegate {
                if (AlreadyDestroyed ()) {
                    return;
                }

                remainTimeLabel.text = Game.User.timeSale.RemainingTimeToString ();
            };
            break;
        case CounterType.AssortmentSale:
            counter.Initialize (Game.User.assortmentSale.startAt, Game.User.assortmentSale.endAt);
            onUpdateTimeLabel = delegate {
                if (AlreadyDestroyed ()) {
                    return;
                }

                remainTimeLabel.text = Game.User.assortmentSale.RemainingTimeToString ();
            };
            break;
        }

        // The coroutine emits once per frame while time remains, and each emission rewrites the
        // label from the sale's RemainingTimeToString. Completion sets the label to 00:00.
        // AddTo(gameObject) ends the subscription when this view is destroyed.
        disposable = Observable.FromCoroutine<Unit> (observer => CountDown (observer))
            .Subscribe (_ => {
                if (onUpdateTimeLabel != null) {
                    onUpdateTimeLabel();
                }
            }, () => {
                if (AlreadyDestroyed ()) {
                    return;
                }

                remainTimeLabel.text = "00:00";
            }
            ).AddTo (gameObject);
    }

    private void DisposeCountDown()
    {
        if (disposable != null) {
            disposable.Dispose ();
        }
    }

    /// <summary>
    /// If RemainSeconds is already 0 or less, the coroutine completes at once without any update.
    /// </summary>
    private IEnumerator CountDown(IObserver<Unit> observer)
    {
        while (counter.RemainSeconds > 0) {
            yield return null;
            observer.OnNext (Unit.Default);
        }
        observer.OnCompleted ();
    }

    /// <summary>
    /// Exactly one of the three toggle color objects is active at a time, and it marks the selected
    /// tab.
    /// </summary>
    private void SwitchTimeSaleProductButton()
    {
        inappProductToggleColorObj.SetActive (false);
        timeSaleToggleColorObj.SetActive (true);
        assortmentSaleToggleColorObj.SetActive (false);
    }

    private void SwitchInAppProductButton()
    {
        inappProductToggleColorObj.SetActive (true);
        timeSaleToggleColorObj.SetActive (false);
        assortmentSaleToggleColorObj.SetActive (false);
    }

    private void SwitchAssortmentSaleProductButton()
    {
        inappProductToggleColorObj.SetActive (false);
        timeSaleToggleColorObj.SetActive (false);
        assortmentSaleToggleColorObj.SetActive (true);
    }

    /// <summary>
    /// Does nothing unless the assortment sale is active. When it is, this lays out and opens that
    /// list at once and sets isForceOpen so that Start skips its default choice. Initialize must
    /// come first, because it sets the flag.
    /// </summary>
    public void ForceOpenAssortmentView()
    {
        if (assortmentSaleActive) {
            ChangeUIPosition ();
            OpenAssortmentSaleProductListView (false);
            isForceOpen = true;
        }
    }

    /// <summary>
    /// Same as ForceOpenAssortmentView, but for the time sale.
    /// </summary>
    public void ForceOpenTimeSaleView()
    {
        if (IsTimeSale) {
            ChangeUIPosition ();
            OpenTimeSaleProductListView (false);
            isForceOpen = true;
        }
    }
}
