/*
 * Shows one kiosk's baskets in a scrolling grid, either the user's own kiosk or a bookmarked
 * neighbor's. Initialize starts GenerateBaskets, which requests the product list, waits frame by
 * frame until the response sets isLoaded, then builds one basket per slot. It also adds an
 * expansion basket at home when more slots can be bought and the kiosk is not a bookmark.
 * Expanding adds a slot after a short delay. Closing, suspending or destroying the view updates
 * the kiosk facility's notification effect from the loaded products.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KioskProductsView : BaseUI {

    /// <summary>
    /// False while a product request is pending. KioskSlideView polls it before reading
    /// neighberKioskProductModel.
    /// </summary>
    public bool isLoaded { get; private set; }
    [SerializeField] private Prefab basketPrefab; // バスケットのプレハブ
    [SerializeField] private UIGrid grid; // 並び
    [SerializeField] private UIScrollView scrollview; // uiview
    [SerializeField] private GameObject loadingIcon; // 中央に表示されるあれ

    private List<KioskProductModel> kioskProducts; // 売店の商品リスト
    private FacilityModel kioskFacility; // 売店のFacilityModel
    private GameObject expansionBasket;
    private Animator viewAnimator;//スライドのアニメーション

    //otherUser
    private int userId;
    /// <summary>
    /// Number of basket slots built: the capacity from the response for a bookmark, or the facility
    /// capacity otherwise.
    /// </summary>
    private int basketAmount; // 出店できる限界
    private bool isBookmarkKiosk;

    /// <summary>
    /// Set to the response for bookmark loads and to null for ordinary loads.
    /// </summary>
    public NeighberKioskProductModel neighberKioskProductModel;

    public override void Awake()
    {
        base.Awake();
        viewAnimator = GetComponent<Animator>();
    }

    public void Initialize(FacilityModel kioskFacility, int userId, bool isBookmarkKiosk = false)
    {
        this.kioskFacility = kioskFacility;
        this.userId = userId;
        this.isBookmarkKiosk = isBookmarkKiosk;
        StartCoroutine(GenerateBaskets());
    }

    private IEnumerator GenerateBaskets()
    {
        // The loading icon stays up until the baskets are built, and is removed after the loop
        // below.
        LoadingIcon.InstantiateTo(loadingIcon, false);
        isLoaded = false;
        if (isBookmarkKiosk)
        {
            NeighberKioskProductModel.NeigherKioskProducts(userId).Done(model =>
            {
                kioskProducts = model.KioskProducts;
                basketAmount = model.Capacity;
                isLoaded = true;
                neighberKioskProductModel = model;
            });
        }
        else
        {
            KioskProductModel.Index(userId)
            .WithLock(UIManager.LockType.Transparent)
            .Done(models =>
            {
                kioskProducts = models;
                basketAmount  = kioskFacility.Capacity;
                isLoaded      = true;
                neighberKioskProductModel = null;
            });

        }

        // The request callbacks fill kioskProducts and basketAmount. This loop yields one frame at
        // a time until they have run.
        while (!isLoaded)
        {
            yield return null;
        }

        // Existing baskets are destroyed first, so a rerun after a conflict starts from an empty
        // grid.
        Util.DeleteAllChildren(grid.transform);
        // Slots are numbered from 0 to basketAmount - 1; a slot with no product gets an empty
        // model in GenerateBasketObject.
        for (int i = 0; i < basketAmount; i++)
        {
            GenerateBasketObject(i);
        }

        // The expansion check reads the user's own kiosk facility, so the extra basket appears
        // only at home and never for bookmarks.
        if(SceneContext.IsHome && Game.User.Facilities.Kiosk.NextExpansion != null && !isBookmarkKiosk)
        {
            GenerateExpansionBasketObject();
        }

            

        Util.DeleteAllChildren(loadingIcon.transform);
        grid.Reposition();
        scrollview.ResetPosition();
    }

    #region 店を広げる

    /// <summary>
    /// Replaces the expansion basket with a real one and, if another expansion is still available,
    /// adds a new expansion basket at the end. The new basket gets index basketAmount - 1, which
    /// OnExpandButton has already raised, so going from 8 to 9 slots creates Basket_0008.
    /// </summary>
    private void AddBasket()
    {
        // 広げる前の場所にある、「広げられる」表示になっているテーブル削除
        if (expansionBasket != null)
        {
            UIButton abutton = expansionBasket.GetComponent<UIButton>();
            if (abutton != null)
            {
                // The button is removed from lockButtons before its object is destroyed, so later
                // locking does not reach a destroyed button.
                lockButtons.Remove(abutton);
            }
            Destroy(expansionBasket);
        }

        grid.repositionNow = true;
        grid.Reposition();


        GameObject basketObj = GenerateBasketObject(basketAmount - 1);

        basketObj.GetComponent<KioskBasket>().increaseEffect();

        // まだ自店の売店が広げられるとき
        // まだ広げられるテーブルを表示する
        if (Game.User.Facilities.Kiosk.NextExpansion != null)
        {
            GenerateExpansionBasketObject();
        }

        grid.repositionNow = true;
        grid.Reposition();
    }

    /// <summary>
    /// Creates one basket for slot index, named with four digits (index 7 becomes Basket_0007).
    /// Baskets are editable only at home and only when userId is the user's own. A conflict
    /// reported by the basket reruns GenerateBaskets to reload the whole grid.
    /// </summary>
    private GameObject GenerateBasketObject(int index)
    {
        KioskBasket basket = basketPrefab.InstantiateTo<KioskBasket>(grid.transform);
        basket.gameObject.name = string.Format("Basket_{0:0000}", index);

        // 掲示板が見つからなかったらモデルを生成
        KioskProductModel kioskBasket = FindKioskByBasketNumber(index);
        if (kioskBasket == null)
        {
            kioskBasket = new KioskProductModel();
            kioskBasket.basketNumber = index;
        }
        if (isBookmarkKiosk)
        {
            // Bookmark baskets also get the neighbor's friend flag, taken from the model that the
            // bookmark load stored before this runs.
            basket.Initialize(kioskBasket, SceneContext.IsHome && userId == Game.User.Id, isBookmarkKiosk, neighberKioskProductModel.IsFriend);

        }
        else
        {
            basket.Initialize(kioskBasket, SceneContext.IsHome && userId == Game.User.Id);
        }
        basket.OnConflict = () =>
        {
            StartCoroutine(GenerateBaskets());
        };
        

        UIButton basketButton = basket.GetComponent<UIButton>();
        if (basketButton != null)
            lockButtons.Add(basketButton);
        return basket.gameObject;


    }

    private void GenerateExpansionBasketObject()
    {
        // The expansion basket uses the same prefab, switched into expansion mode, and is placed
        // in the grid after the regular slots.
        expansionBasket = basketPrefab.InstantiateTo(grid.transform);
        expansionBasket.name = "Basket_expansion";

        KioskBasket basket = expansionBasket.GetComponent<KioskBasket>();
        basket.InitializeExpansion();
        basket.onExtension = OnExpandButton;

        UIButton basketButton = expansionBasket.GetComponent<UIButton>();
        if (basketButton != null)
            lockButtons.Add(basketButton);
    }

    /// <summary>
    /// Opens the kiosk extension window. When it reports success, the slot count is reread from the
    /// facility and a basket is added after 0.5 seconds.
    /// </summary>
    public void OnExpandButton()
    {
        InventoryExtensionWindow w = SingletonBehaviour<UIManager>.Instance.PresentUI<InventoryExtensionWindow>();
        w.Initialize(Game.User.Facilities.Kiosk, () =>
        {
            basketAmount = kioskFacility.Capacity;

            StartCoroutine(WaitForAddBasket());
        });
    }

    private IEnumerator WaitForAddBasket()
    {
        yield return new WaitForSeconds(0.5f);
        AddBasket();
    }

    #endregion
    #region スライドに関する処理

    /// <summary>
    /// Sets the animator's reversal flag before opening so the slide plays in the requested
    /// direction; views without an Animator simply open.
    /// </summary>
    public void Open(bool animation, bool reversal)
    {
        if (viewAnimator != null)
        {
            viewAnimator.SetBool("reversal", reversal);
        }
        base.Open(animation);
    }
    public void Close(bool animation, bool reversal)
    {
        if (viewAnimator != null)
        {
            viewAnimator.SetBool("reversal", reversal);
        }
        base.Close(animation);
    }
    #endregion


    // faceillityに更新をかける
    private void OnDestroy()
    {
        // Updates the notification effect when the view is destroyed.
        CheckEffectDraw();
    }
    public override void Close(bool animation)
    {
        base.Close(animation);
        CheckEffectDraw();
    }

    public override void Suspend(bool animation)
    {
        base.Suspend(animation);
        CheckEffectDraw();
    }

    /// <summary>
    /// For the user's own kiosk at home, the effect shows when any product has sold. Away from
    /// home, it shows while the user still has an unsold listing. At home viewing another user,
    /// nothing changes. Nothing changes either before products have loaded.
    /// </summary>
    private void CheckEffectDraw()
    {
        KioskFacillity kiosk = SingletonBehaviour<FacilityManager>.Instance.Kiosk;

        // 店じゃない時もしくは自分の店以外は通知を出さない
        if (SceneContext.IsHome && userId == Game.User.Id)
        {
            // nullでない＝開いている＝更新が必要というケースが多いためこのようにしている
            if (kioskProducts != null)
                kiosk.SetActiveEffect(CheckExistsSoldProduct());
        }
        else if (!SceneContext.IsHome)
        {
            // nullでない＝開いている＝更新が必要というケースが多いためこのようにしている
            if (kioskProducts != null)
                kiosk.SetActiveEffect(CheckExhibit());
        }
        
    }

    //店に自分の物が残っていたらtrue
    public bool CheckExhibit()
    {
        // True when some product is listed and sold neither to a player nor to an NPC.
        return kioskProducts.Exists(k => k.IsExhibit && !k.IsNpcSold && !k.IsSold);
    }

    //店に売ったやつが置いてあったらtrue
    public bool CheckExistsSoldProduct()
    {
        // True when some product has sold, to a player or to an NPC.
        return kioskProducts.Exists(k => k.IsSold || k.IsNpcSold);
    }

    public KioskProductModel FindKioskByBasketNumber(int number)
    {
        // Returns null when no product occupies that slot; GenerateBasketObject relies on this to
        // create an empty model.
        return kioskProducts.Find(k => k.basketNumber == number);
    }
}
