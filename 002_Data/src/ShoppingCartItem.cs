/*
 * Drives one shopping cart slot in the cart list. Initialize wires the child Shopping view,
 * creates a countdown for either the rental period or the next free rental, and draws the slot. A
 * tap on an unrented cart opens the rental window. A tap on a rented, idle cart leads through
 * avatar selection to item selection, which starts a shopping trip. UpdateView rebuilds every
 * visual from cart.Model and runs after each of those steps and when a countdown ends. The owner
 * must call ReleaseRemainCounter to stop the timers.
 */
using System;
using Model;
using UnityEngine;

public class ShoppingCartItem : MonoBehaviour
{
    /// <summary>
    /// レンタル可能アニメーション枠
    /// </summary>
    [SerializeField] GameObject rentable;

    /// <summary>
    /// レンタル中アニメーション枠
    /// </summary>
    [SerializeField] GameObject rented;
    
    /// <summary>
    /// 加アニメーション枠
    /// </summary>
    [SerializeField] GameObject add;

    /// <summary>
    /// 購入済みアニメーション枠
    /// </summary>
    [SerializeField] GameObject purchased;
    
    /// <summary>
    /// 無料表示枠
    /// </summary>
    [SerializeField] GameObject freeBadge;

    /// <summary>
    /// 無料表示ラベル
    /// </summary>
    [SerializeField] UILabel freeLabel;

    /// <summary>
    /// レンタル残り時間ヘッドラベル
    /// </summary>
    [SerializeField] UILabel remainHeadLabel;

    /// <summary>
    /// レンタル可能用のラベル
    /// </summary>
    [SerializeField] UILabel rentableLabel;

    /// <summary>
    /// レンタル残り時間
    /// </summary>
    [SerializeField] UILabel rentedRemainingTimeLabel;

    /// <summary>
    /// ショッピングポップ
    /// </summary>
    [SerializeField] Shopping shopping;

    /// <summary>
    /// レンタル可否スプライト
    /// </summary>
    [SerializeField] UISprite cartSplite;

    /// <summary>
    /// 完了時の商品アイコン
    /// </summary>
    [SerializeField] UI2DSprite purchasedItemIcon;

    /// <summary>
    /// カートボタン
    /// </summary>
    [SerializeField] UIButton cartButton;

    /// <summary>
    /// 商品カート
    /// </summary>
    public ShoppingCart cart;

    /// <summary>
    /// A non-null reference to an open window or popup blocks opening another one of the same kind.
    /// </summary>
    AvatarSelectWindow avatarSelectWindow;
    ShoppingWindow shoppingWindow;
    ButlerMessagePopup butlerPopup;
    RemainingCounter rentalCounter;

    /// <summary>
    /// レンタル状態変化コールバック
    /// </summary>
    public Action OnRentalStateChange;

    /// <summary>
    /// モデル情報初期化
    /// </summary>
    /// <param name="cart"></param>
    /// <param name="viewDepth"></param>
    public void Initialize(ShoppingCart cart, int viewDepth)
    {
        this.cart = cart;
        shopping.Initialize(cart, viewDepth);
        // When a shopping trip completes, the slot redraws itself.
        shopping.OnShoppingComplete = UpdateView;
        shopping.SetupTimer();
        // The counter must exist before SetupCounter, which initializes it.
        rentalCounter = new RemainingCounter();
        SetupCounter();
        UpdateView();
    }

    /// <summary>
    /// カートボタンの押下処理
    /// </summary>
    public void OnButtonTap()
    {
        var model = cart.Model;
        if (model.IsRented) {
            // While a trip is under way on a rented cart, the tap does nothing.
            if(!model.IsShopping) OpenAvatarMenu();
        } else {
            OpenRentalMenu();
        }
    }

    /// <summary>
    /// タイマーの破棄
    /// </summary>
    public void ReleaseRemainCounter()
    {
        if(shopping) shopping.ReleaseCounter();
        // The rental timer is stopped and dropped, so its callbacks can no longer update this
        // slot.
        if (rentalCounter != null) RemainingTimeExecuter.StopTimer(rentalCounter);
        rentalCounter = null;
    }

    /// <summary>
    /// アバターねメニュー
    /// </summary>
    void OpenAvatarMenu()
    {
        if(avatarSelectWindow != null) return;

        var candidates = Game.User.Avatars.CollectAbleToGoOut(Game.User.Proposals);
        // Only avatars that can go out and are workable, available and not already working are
        // offered.
        candidates = candidates.FindAll(a => a.Workable && a.IsAvailable && !a.IsWorking());
        // If there are no candidates, a single notice popup is shown instead, and it is not
        // stacked if one is already open.
        if((candidates.Count <= 0)) {
            if(butlerPopup != null) return;
            butlerPopup = ButlerMessagePopup.Generate(Localization.Get("DoesNotHaveAnyWorkableAvatar"));
            return;
        }

        candidates.SortForWork(null);
        avatarSelectWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarSelectWindow>();
        avatarSelectWindow.ReceiveSettings(Localization.Get("ShoppingCartItem.AvatarSelect.Title"), DisplayNumType.Vitality, candidates, null, 1);
        avatarSelectWindow.onDecide = OpenItemSelectMenu;
    }
    
    /// <summary>
    /// アイテム選択メニュー
    /// </summary>
    void OpenItemSelectMenu(System.Collections.Generic.List<AvatarModel> selectAvatars)
    {
        if(shoppingWindow != null) return;

        shoppingWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<ShoppingWindow>();
        // Only the first selected avatar is used for the trip.
        shoppingWindow.Initialize(cart, selectAvatars[0]);
        shoppingWindow.OnGoShopping = () => {
            // Starting the trip restarts the shopping timer before the slot is redrawn.
            shopping.SetupTimer();
            UpdateView();
        };
    }

    void OpenRentalMenu()
    {
        var rentalCart = SingletonBehaviour<UIManager>.Instance.PresentUI<RentalCartWindow>();
        rentalCart.Initialize(cart.Model);

        rentalCart.OnRentalSuccess = () =>      {
            // A successful rental starts the rental countdown and tells the owner so it can
            // recount rented carts.
            SetupCounter();
            if (OnRentalStateChange != null) OnRentalStateChange();
            UpdateView();
        };
        rentalCart.OnDisappeared = () => {
            // After the rental window closes, a cart that is now rented goes straight on to avatar
            // selection.
            if(cart.Model.IsRented) OpenAvatarMenu();
        };
    }

    /// <summary>
    /// 表示項目更新
    /// </summary>
    void UpdateView()
    {
        var model = cart.Model;

        add.SetActive(false);
        cartButton.isEnabled = CartButtonIsEnable();
        shopping.gameObject.SetActive(model.IsShopping);
        cartSplite.gameObject.SetActive(!model.IsShopping);
        purchased.SetActive(model.IsPurchased);

        if (model.IsPurchased)
        {
            // The purchased product icon is loaded asynchronously and assigned once it arrives.
            SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(model.ProductIconPath, (s) => {
                purchasedItemIcon.sprite2D = s;
            });
        }
        
        SetupRentalLabel();
        SetupFreeBadge();
        
        //非表示時は更新する必要がない
        if(shopping.gameObject.activeSelf) shopping.UpdateView();
    }

    /// <summary>
    /// ボタン有効可
    /// </summary>
    /// <returns></returns>
    private bool CartButtonIsEnable()
    {
        var model = cart.Model;
        // The button is usable only when IsGoToShopping holds and the cart is either rented or not
        // flagged IsNotRentFreeCart. For example, an unrented cart with IsNotRentFreeCart set is
        // disabled until its countdown ends.
        return model.IsGoToShopping && (model.IsRented || !model.IsNotRentFreeCart);
    }

    /// <summary>
    /// レンタル可能ラベル部分の表示を更新
    /// </summary>
    void SetupRentalLabel()
    {
        var model = cart.Model;
        // The countdown panel is shown for rented carts and for go-to-shopping carts flagged
        // IsNotRentFreeCart, with a head label that tells the two cases apart.
        if (model.IsRented || (model.IsGoToShopping && model.IsNotRentFreeCart))
        {
            rented.SetActive(true);
            rentable.SetActive(false);

            if (model.IsRented)
            {
                remainHeadLabel.text = Localization.Get("ShoppingCartItem.Rental.Rented");
            }
            else
            {
                remainHeadLabel.text = Localization.Get("ShoppingCartItem.Rental.NotRentable");
            }
            ShowRentalRemainingTime();
            return;
        }
        rented.SetActive(false);
        rentable.SetActive(true);

        if (model.IsShopping) {
          rentableLabel.text = Localization.Get("ShoppingCartItem.Rental.Shpping");
        }
        else if (model.IsPurchased) {
          rentableLabel.text = Localization.Get("ShoppingCartItem.Rental.Collectable");
        }
        else {
          rentableLabel.text = Localization.Get("ShoppingCartItem.Rental.Rentable");
        }
    }

    /// <summary>
    /// 無料ラベルの表示を更新
    /// </summary>
    void SetupFreeBadge()
    {
        var model = cart.Model;
        freeBadge.SetActive(model.IsRentableFree);

        if (model.IsRentableFree)
        {
            freeLabel.text = Localization.Get("ShoppingCartItem.RentalFree.General");
        }
    }

    /// <summary>
    /// カウンター設定
    /// </summary>
    void SetupCounter()
    {
        var model = cart.Model;
        // Carts with neither a rental period nor a free-rental wait need no countdown.
        if (!model.IsRented && !model.IsNotRentFreeCart) return;

        if (model.IsRented)
        {
            rentalCounter.Initialize(GameTime.Now, model.rentalEndAt);
        }
        else if (model.IsNotRentFreeCart)
        {
            rentalCounter.Initialize(GameTime.Now, model.NextRentableFreeTime);
        }

        rentalCounter.OnCompleted = () => {
            // Free carts re-arm the same counter for their next free time when it completes.
            if (model.IsFreeCart) SetupCounter();
            if (OnRentalStateChange != null) OnRentalStateChange();
            UpdateView();
        };

         rentalCounter.OnProgress = () => {
                ShowRentalRemainingTime();
            };
        
        RemainingTimeExecuter.StartTimer(rentalCounter);
    }

    /// <summary>
    /// レンタル残り時間の表示を更新
    /// </summary>
    void ShowRentalRemainingTime()
    {
        if (cart.Model.IsRented)
        {
            rentedRemainingTimeLabel.text = Localization.Format("ShoppingCartItem.Rental.RemainingTime", cart.Model.RemaingTimeRental);
        }
        else if (cart.Model.IsNotRentFreeCart)
        {
            // The remaining time is the gap to NextRentableFreeTime in whole seconds; for example,
            // a gap of 90.7 s is shown from 90.
            var remain = cart.Model.NextRentableFreeTime - GameTime.Now;
            rentedRemainingTimeLabel.text = Localization.Format("ShoppingCartItem.Rental.RemainingTime", GameTimeHelper.GetTimeText((int)remain.TotalSeconds));
        }
    }
}
