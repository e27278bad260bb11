/*
 * Lets the player pick something from their barn, silo or costume stock to put in one kiosk
 * basket, then either list it for sale or dispose of it after a yes/no confirmation. Initialize
 * binds the basket and the user's stock, fills the barn list and wires the callbacks of the three
 * list views. The tab buttons switch which list is active, and the silo and costume lists are
 * filled the first time their tab is shown. The selection lives in currentKioskItem and
 * currentProduct, which the tap handlers, the scroll callback and the sell path all read; for
 * costumes, a color picker popup records the chosen color in selectColor. SellButton resolves the
 * master product and its sell style and opens a confirmation, and its OK handler sends the request
 * and closes the window on success.
 */
using System;
using UnityEngine;
using Model;

public class KioskItemSelectWindow : WindowUI
{
    /// <summary>
    /// Returns the basket passed to Initialize; it is null until Initialize runs.
    /// </summary>
    public KioskBasket Basket { get { return basket; } }

    /// <summary>
    /// Vertical positions of the three tab buttons. Every tab sits at DefaultTabPosX, and the
    /// active tab is shifted to TapTabPosX while keeping its Y.
    /// </summary>
    private const float BarnTabPosY  = 120f;
    private const float SiloTabPosY = 0f;
    private const float ApparelTabPosY = -120f;
    private const float DefaultTabPosX = 0f;
    private const float TapTabPosX = 3f;
    /// <summary>
    /// Y offset given to the color picker popup relative to the entry it is anchored on.
    /// </summary>
    private const float ColorPickerPosY = 40f;

    [SerializeField] private KioskItemSelectView barnView;
    [SerializeField] private KioskItemSelectView siloView;
    [SerializeField] private KioskItemSelectView apparelView;
    [SerializeField] private KioskItemSelectDetails details;
    [SerializeField] private GameObject barnTap;
    [SerializeField] private GameObject siloTap;
    [SerializeField] private GameObject apparelTap;
    [SerializeField] private GameObject checkIcon;

    /// <summary>
    /// typeItem holds one of these two strings. The sell and dispose paths compare against it to
    /// decide whether to read the ItemModel or the CostumeItemModel of the current product.
    /// </summary>
    private static readonly string ITEM_TYPE = "Item";
    private static readonly string COSTUME_TYPE = "Costume";

    /// <summary>
    /// currentProduct can stay set while currentKioskItem is null: the scroll callback drops the
    /// entry reference when that entry is refilled with other models, but keeps the product so the
    /// cursor can come back.
    /// </summary>
    private SelectProduct currentProduct; // 選択中のプロダクト
    private KioskInventoryItem currentKioskItem; // 選択中のkiosckItem

    private string typeItem;
    /// <summary>
    /// These flags make the silo and costume lists fill only on the first switch to their tab;
    /// later switches show the list already built.
    /// </summary>
    private bool isInitializedSiloView;
    private bool isInitializedApparelView;
    /// <summary>
    /// Passed to the server with a listing. It is reset to false, together with its checkmark, each
    /// time the detail pane is reset.
    /// </summary>
    private bool friendOnly;

    private ItemCollection inventory;
    private CostumeItemCollection costumes;
    private KioskBasket basket; //店におくアイテム

    /// <summary>
    /// The picker most recently created by OpenColorPicker. ClosePicker closes it but does not
    /// clear this field.
    /// </summary>
    private CostumeColorPicker picker;

    // itemDetails.mstId及びimagePathだと通常の衣装かミラーの衣装なのか見分けがつかないので、それを見分けるために使う。
    private MstProduct selectProduct;
    /// <summary>
    /// The color last chosen in the picker. Exhibite sends its id for costume listings, and
    /// DisposeProduct passes it for costumes.
    /// </summary>
    private MstCostumeColor selectColor;

    /// <summary>
    /// The costume detail popup opened by a long press. OpenCostumeDetailView creates one only
    /// while this is null.
    /// </summary>
    private CostumeDetailView detailView;

    /// <summary>
    /// SellButton returns early while this is set, so a second confirmation is not stacked on top
    /// of the first.
    /// </summary>
    private ConfirmWindow confirmWindow;

    #region NGUI

    /// <summary>
    /// Clears the detail pane, drops the selection and its cursor, and turns friend-only off. It
    /// runs on Initialize and on every tab switch through InitializeTabs.
    /// </summary>
    private void ResetDetailView()
    {
        details.ResetView();
        ClearSelectItem();
        friendOnly = false;
        checkIcon.SetActive(friendOnly);
    }

    /// <summary>
    /// Must run before any tab or sell button is used. It binds the basket and the user's items and
    /// costumes that every later path reads, starts on the barn tab in item mode, and fills only
    /// the barn list. Both item views report taps to OnSelectItem, while the costume view reports
    /// to OnSelectCostume and also gets the long-press handler.
    /// </summary>
    public void Initialize(KioskBasket selectBasket)
    {
        basket    = selectBasket;
        inventory = Game.User.Items;
        costumes  = Game.User.Costumes;
        typeItem  = ITEM_TYPE;

        ResetDetailView();
        UpdateBarnView();

        // Marks the barn tab as active by shifting it to TapTabPosX.
        barnTap.transform.localPosition = new Vector2(TapTabPosX, BarnTabPosY);

        checkIcon.SetActive(friendOnly);

        barnView.onSelectItem = OnSelectItem;
        barnView.onUpdateScroll = OnUpdateScrollItem;
        siloView.onSelectItem = OnSelectItem;
        siloView.onUpdateScroll = OnUpdateScrollItem;
        apparelView.onSelectItem = OnSelectCostume;
        apparelView.onLongPressItem = OnLongPressItem;
        apparelView.onUpdateScroll = OnUpdateScrollItem;
    }

    /// <summary>
    /// Fills the barn list with a header showing count/capacity and a fill ratio. For example, 30
    /// items in a 50-slot barn give "30/50" and a rate of 0.6. Unlike the silo and costume versions
    /// it has no once-only guard, and it is called only from Initialize.
    /// </summary>
    private void UpdateBarnView()
    {
        int    count    = inventory.BarnCount();
        int    capacity = Game.User.Facilities.Barn.Capacity;
        string title    = Localization.Get("Kiosk.Select.Title.Barn");
        string amount   = string.Format("{0}/{1}", count, capacity);
        // Both operands are cast to float so the ratio is not integer division, which would yield
        // 0 for any partly filled barn.
        float  rate     = (float)count / (float)capacity;

        barnView.Initialize(title, amount, rate, inventory.BarnItems());
    }

    private void UpdateSiloView()
    {
        // The flag is set before the list is built, so later silo tab switches skip the rebuild.
        if (isInitializedSiloView) { return; }
        isInitializedSiloView = true;

        int    count    = inventory.SiloCount();
        int    capacity = Game.User.Facilities.Silo.Capacity;
        string title    = Localization.Get("Kiosk.Select.Title.Silo");
        string amount   = string.Format("{0}/{1}", count, capacity);
        float  rate     = (float)count / (float)capacity;

        siloView.Initialize(title, amount, rate, inventory.SiloItems());
    }

    private void UpdateApparelView()
    {
        if (isInitializedApparelView) { return; }
        isInitializedApparelView = true;

        // The header count is the user's total costume amount, while the list itself comes from
        // the costume collection bound in Initialize.
        int    count    = Game.User.Costumes.TotalAmount;
        int    capacity = Game.User.Facilities.CostumeCabin.Capacity;
        string title    = Localization.Get("Kiosk.Select.Title.Apparel");
        string amount   = string.Format("{0}/{1}", count, capacity);
        float  rate     = (float)count / (float)capacity;

        apparelView.Initialize(title, amount, rate, costumes);
    }

    #endregion NGUI

    #region Item

    /// <summary>
    /// Handles a tap on a barn or silo entry. A repeat tap on the selected entry does nothing.
    /// Otherwise the detail pane shows the owned amount, the master product found from the item's
    /// master data and its image, and the selection moves to the new entry.
    /// </summary>
    private void OnSelectItem(KioskInventoryItem kioskItem)
    {
        if (currentKioskItem == kioskItem) { return; }

        ItemModel item = kioskItem.ItemModel;

        MstProduct product = MstProduct.FindByMstItem(item.Mst);
        string     path    = item.Mst.ImagePath;

        details.UpdateView(item.amount, product, path);

        // Clearing first hides the cursor on the old entry before the new entry and its product
        // snapshot are stored.
        ClearSelectItem();
        SetSelectItem(kioskItem);
    }

    #endregion Item

    #region Costume

    /// <summary>
    /// Handles a tap on a costume entry. If a picker exists, it is closed first, and a tap on the
    /// entry already selected stops there. Otherwise the selection is set or kept, and a new picker
    /// opens anchored on the entry with a preselected color.
    /// </summary>
    private void OnSelectCostume(KioskInventoryItem kioskItem)
    {
        if (picker != null)
        {
            ClosePicker();
            if (currentKioskItem == kioskItem) { return; } // 今開いているアイテムであれば閉じて終わる
        }

        // Captured before the selection changes, so the comparison below tells a reselection of
        // the same entry apart from a new one.
        KioskInventoryItem prevKioskItem = currentKioskItem; // 更新前のKioskItem

        // 今選んでいるアイテムと違うアイテムであれば選択し直し
        if (currentKioskItem != kioskItem)
        {
            ClearSelectItem();
            SetSelectItem(kioskItem);
        }

        // 「同じものを押した」かどうか
        // 最初に掲示物と一致したCostumeItemModelに色を合わせて開く
        bool skip = prevKioskItem == currentKioskItem;

        // When skip is true (the same entry reselected), the color chosen earlier is reused, and
        // the picker's first callback does not refresh the detail pane. After that callback skip
        // is false, so later color picks do update it. For a new entry, the first master color the
        // player owns at least one of is preselected.
        CostumeItemModel item  = currentProduct.CostumeItemModel;
        MstCostumeColor  color = skip ? selectColor : Game.Mst.CostumeColors.Find(c => item.AmountOfColor(c) > 0);
        // The callback captures item and skip, so it updates the flag the outer method set, and
        // reads the costume that was current when the picker opened.
        OpenColorPicker(currentProduct.CostumeItemModel, currentKioskItem, (costume, c) =>
        {
            selectColor = c;
            if (!skip)
            {
                // The detail pane shows the owned count and the thumbnail of the picked color
                // only, not of the costume as a whole.
                int    amount = item.AmountOfColor(c);
                MstProduct product = MstProduct.FindByMstCostume(item.MstCostume);
                string path    = item.MstCostume.ThumbnailPath(c);

                details.UpdateView(amount, product, path);
            }
            skip = false; // 処理したら必ずfalseにしとく
        });

        // Builds a new (costume, color) tuple and selects the picker row whose tuple equals it.
        // Because a fresh instance is compared, the match depends on how CostumeTuple defines ==.
        CostumeTuple  tuple = new CostumeTuple(item.MstCostume, color);
        picker.SelectAt(picker.IndexOf((CostumeItemTuple t) => t.Tuple == tuple));
    }

    #endregion Costume

    #region UpdateScroll

    /// <summary>
    /// Called as a list entry is updated while scrolling. It keeps the cursor tied to the selected
    /// models rather than to the entry object. With no current entry, an entry whose models match
    /// currentProduct becomes current and shows the cursor. If the current entry now holds other
    /// models, its cursor is hidden and it is dropped, while currentProduct is kept.
    /// </summary>
    private void OnUpdateScrollItem(KioskInventoryItem kioskItem)
    {
        if (currentKioskItem == null)
        {
            if (currentProduct != null && currentProduct.IsMatch(kioskItem))
            {
                currentKioskItem = kioskItem;
                if (currentKioskItem != null)
                { currentKioskItem.SetActiveSelectCursor(true); }
            }
        }
        else
        {
            // currentProduct is non-null in this branch, because currentKioskItem is only set
            // together with it in SetSelectItem, or after matching it above.
            if (currentKioskItem == kioskItem && !currentProduct.IsMatch(kioskItem))
            {
                if (currentKioskItem != null)
                { currentKioskItem.SetActiveSelectCursor(false); }

                currentKioskItem = null;
            }
        }
    }

    #endregion

    #region ClearProduct

    // 現在所持している情報のクリア
    private void ClearSelectItem()
    {
        // The cursor is hidden while the entry reference is still available; after the fields are
        // cleared it could no longer be reached.
        if (currentKioskItem != null)
        { currentKioskItem.SetActiveSelectCursor(false); }
        currentProduct = null;
        currentKioskItem = null;
    }

    // itemの保持
    private void SetSelectItem(KioskInventoryItem kioskItem)
    {
        // SelectProduct copies the entry's two model references, so the selection survives when
        // this entry object is reused for other data.
        currentKioskItem = kioskItem;
        currentProduct = new SelectProduct(kioskItem);
    }

    #endregion

    #region ColorPicker

    /// <summary>
    /// Creates a new picker on each call. It is placed inside the UIPanel that encloses the tapped
    /// entry, anchored on that entry, offset by ColorPickerPosY, and built with selectable colors.
    /// onSelect receives every costume and color picked.
    /// </summary>
    private void OpenColorPicker(CostumeItemModel costumeItem, KioskInventoryItem kioskItem, Action<MstCostume, MstCostumeColor> onSelect)
    {
        UIPanel      panel  = NGUITools.FindInParents<UIPanel>(kioskItem.gameObject);
        CostumeColorPicker.Option option = CostumeColorPicker.Option.Selectable(true);
        picker = SingletonBehaviour<UIManager>.Instance.GenerateUI<CostumeColorPicker>();
        picker.Initialize(costumeItem, panel, kioskItem, option);
        picker.offset = new Vector2(0f, ColorPickerPosY);
        picker.OnColorSelected = onSelect;
        picker.Open();
    }

    // カラーピッカーを閉じる。
    public void ClosePicker()
    {
        // Public, and also called on tab switches, on disappear and disable, and before a
        // long-press popup, so only one popup is active.
        if (picker != null)
        { picker.Close(); }
    }

    #endregion ColorPicker

    #region LongPress

    /// <summary>
    /// A snapshot of an entry's item and costume model references. IsMatch compares them by
    /// reference, so two entries match only when both point at the very same model objects.
    /// </summary>
    private class SelectProduct
    {
        private ItemModel itemModel;
        private CostumeItemModel costumeItemModel;

        public SelectProduct(KioskInventoryItem kioskitem)
        {
            itemModel = kioskitem.ItemModel;
            costumeItemModel = kioskitem.CostumeItemModel;
        }

        public ItemModel ItemModel
        {
            get
            {
                return itemModel;
            }
        }

        public CostumeItemModel CostumeItemModel
        {
            get
            {
                return costumeItemModel;
            }
        }

        public bool IsMatch(KioskInventoryItem kioskItem)
        {
            if (itemModel != kioskItem.ItemModel) { return false; }
            if (costumeItemModel != kioskItem.CostumeItemModel) { return false; }
            return true;
        }
    }


    // 衣装長押し押したら衣装画面開く
    private void OnLongPressItem(KioskInventoryItem item, bool isDown)
    {
        // Pressing down closes any picker and shows the detail popup; releasing closes the popup
        // if one exists.
        if (isDown)
        {
            ClosePicker();
            OpenCostumeDetailView(item);
        }
        else if (detailView != null)
        {
            detailView.Close();
        }
    }

    private void OpenCostumeDetailView(KioskInventoryItem item)
    {
        // Returns early while a popup already exists, so repeated presses do not stack popups.
        if (detailView != null) { return; }

        // The popup is made a child of this window and raised two depth levels above it.
        detailView = SingletonBehaviour<UIManager>.Instance.GenerateUI<CostumeDetailView>("CostumeDetailView");
        AddChild(detailView);
        detailView.BaseDepth += 2;

        MstCostume costume = item.CostumeItemModel.MstCostume;
        detailView.Initialize(costume, item.transform, CostumeDetailView.ShowType.Description);
        // The popup goes 166 units above the entry when the entry is in the lower half of the
        // screen, otherwise 164 units below, placing it on the side with more room.
        if( UIManager.WorldToScreenPoint( item.transform.position ).y < Screen.height / 2 )
        {
            detailView.offset = new Vector3(0, 166,0);
        }
        else
        {
            detailView.offset = new Vector3(0, -164,0);
        }
        detailView.Open();
    }
    #endregion LongPress
        
    #region TapControll

    //Tabの初期化
    private void InitializeTabs()
    {
        // Resets the details and the selection and puts all three tabs at the inactive X. Each
        // caller then shifts its own tab to TapTabPosX.
        ResetDetailView();
        barnTap.transform.localPosition = new Vector2(DefaultTabPosX, BarnTabPosY);
        siloTap.transform.localPosition = new Vector2(DefaultTabPosX, SiloTabPosY);
        apparelTap.transform.localPosition = new Vector2(DefaultTabPosX, ApparelTabPosY);
    }

    // 起点が衣装画面だったとき
    private void OnDisable()
    {
        // Closes the picker when the window is disabled.
        ClosePicker();
    }

    // 起点が掲示窓のとき
    protected override void WillDisappear()
    {
        // Closes the picker before the base disappear handling runs.
        ClosePicker();
        base.WillDisappear();
    }

    // 納屋タブ
    public void BarnButton()
    {
        // Tapping the tab already shown does nothing, which keeps the current selection and
        // picker.
        if (this.barnView.gameObject.activeSelf == true) { return; }

        // The picker is closed before the lists switch, so it does not stay anchored to an entry
        // that is being hidden.
        ClosePicker();
        typeItem = ITEM_TYPE;

        barnView.gameObject.SetActive(true);
        siloView.gameObject.SetActive(false);
        apparelView.gameObject.SetActive(false);

        InitializeTabs();
        barnTap.transform.localPosition = new Vector2(TapTabPosX, BarnTabPosY);
    }

    // サイロタブ
    public void SiloButton()
    {
        if (this.siloView.gameObject.activeSelf == true) { return; }

        ClosePicker();
        typeItem = ITEM_TYPE;

        siloView.gameObject.SetActive(true);
        barnView.gameObject.SetActive(false);
        apparelView.gameObject.SetActive(false);

        InitializeTabs();
        siloTap.transform.localPosition = new Vector2(TapTabPosX, DefaultTabPosX);
        // Fills the silo list on the first visit to this tab only.
        UpdateSiloView();
    }

    // 衣装タブ
    public void ApparelButton()
    {
        if (this.apparelView.gameObject.activeSelf == true) { return; }

        ClosePicker();
        typeItem = COSTUME_TYPE;

        apparelView.gameObject.SetActive(true);
        barnView.gameObject.SetActive(false);
        siloView.gameObject.SetActive(false);

        InitializeTabs();
        apparelTap.transform.localPosition = new Vector2(TapTabPosX, ApparelTabPosY);
        // Fills the costume list on the first visit to this tab only.
        UpdateApparelView();
    }

    #endregion TabControll

    #region AndCancelAndFriend

    // 右の出店確認を押したとき
    public void SellButton(bool animation)
    {
        // Does nothing while the quantity in the detail pane is zero or a confirmation is already
        // open. Otherwise it resolves the master product from the current item or costume, as
        // chosen by typeItem. Sellable products get a plain yes/no that leads to Exhibite, and
        // Disposable ones get a butler-styled yes/no that leads to DisposeProduct. Any other sell
        // style opens nothing.
        if (details.NumCount != 0)
        {
            if (confirmWindow != null) { return; }
            if (typeItem == ITEM_TYPE)
            {
                // selectProduct is kept in a field because DisposeProduct reads it again after
                // confirmation.
                selectProduct = MstProduct.FindByMstItem(currentProduct.ItemModel.Mst);
            }
            else
            {
                selectProduct = MstProduct.FindByMstCostume(currentProduct.CostumeItemModel.MstCostume);
            }

            switch (selectProduct.KioskSellStyle)
            {
                case KioskSellStyle.Sellable:
                    confirmWindow = ConfirmWindow.GenerateYesNo(Localization.Get("Kiosk.Sell.Message"));
                    confirmWindow.onOK = Exhibite;
                    break;
                case KioskSellStyle.Disposable:
                    confirmWindow = AvatarConfirmWindow.GenerateYesNoAsButler(Localization.Get("Kiosk.Sell.Message.Dispose"));
                    confirmWindow.onOK = DisposeProduct;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Toggles whether the next listing is marked friend-only, and shows or hides the checkmark.
    /// </summary>
    public void OnFriendOnlyButtonClicked()
    {
        friendOnly = !friendOnly;
        checkIcon.SetActive(friendOnly);
    }

    #endregion

    #region Network

    /// <summary>
    /// Writes the listing into the basket's kiosk model: the item id, or the costume id and the
    /// picked color id, with the unused ids set to 0, plus the quantity and price from the detail
    /// pane. It then sends the listing under a transparent UI lock. On success the basket takes the
    /// returned kiosk and the window closes.
    /// </summary>
    private void Exhibite(ConfirmWindow confirm)
    {
        int mstItemId;

        int mstCostumeId;
        int mstCostumeColorId;

        // 出店時に送るkiosk情報の初期化
        if (typeItem == ITEM_TYPE)
        {
            ItemModel itemDetails = currentProduct.ItemModel;

            mstItemId = itemDetails.mstItemId;

            mstCostumeId = 0;
            mstCostumeColorId = 0;
        }
        else
        {
            CostumeItemModel costumeItemDetail = currentProduct.CostumeItemModel;
            

            mstItemId = 0;

            mstCostumeId = costumeItemDetail.MstCostume.Id;
            mstCostumeColorId = selectColor.Id;
        }

        basket.Kiosk.mstItemId            = mstItemId;
        basket.Kiosk.mstCostumeId         = mstCostumeId;
        basket.Kiosk.mstCostumeColorId    = mstCostumeColorId;
        basket.Kiosk.amount               = details.NumCount;
        basket.Kiosk.price                = details.SellPrice;

        // 出店
        basket.Kiosk.Exhibition(friendOnly)
            .WithLock(UIManager.LockType.Transparent)
            .Done(kiosk =>
            {
                basket.Exhibition(kiosk);
                // If this window was destroyed while the request was pending, Unity's overloaded
                // null test makes this true and Close is skipped.
                if (this != null) { Close(); };
            });
    }

    // 処分する
    private void DisposeProduct(ConfirmWindow confirm)
    {
        // Asks the server to dispose of the chosen quantity. On success the same amount is removed
        // locally: items through UseItem, and costumes by the master costume and the picked color.
        // Any money returned is added to the user and animated before the window closes.
        int amount = details.NumCount;
        // A color is passed only in costume mode; items pass null.
        MstCostumeColor mstCostumeColor = typeItem == COSTUME_TYPE ? selectColor : null;
        // 処分
        KioskProductModel.DisposeProduct(selectProduct, mstCostumeColor, amount)
            .WithLock(UIManager.LockType.Transparent)
            .Done(result =>
            {
                if (typeItem == ITEM_TYPE)
                {
                    // The product id serves as the item id here, and as the costume id in the
                    // other branch.
                    Game.User.Items.UseItem(selectProduct.ProductId, amount);
                }
                else
                {
                    MstCostume mstCostume = Game.Mst.Costumes.FetchById(selectProduct.ProductId);
                    Game.User.Costumes.DecreaseAmount(mstCostume, mstCostumeColor, amount);
                }

                // お金が増えていたらアイコンを表示する
                if (result.money > 0)
                {
                    // Money is added locally only when the result is positive, and the flying icon
                    // shows the same amount.
                    Game.User.Money += result.money;
                    LaunchIcon(result.money);
                }

                Close();
            });
    }

    #endregion

    // お金アイコンを飛ばす
    private void LaunchIcon(int money)
    {
        // Launches from the selected entry, or from the world origin when scrolling has dropped
        // that entry.
        Vector3 launchPos = currentKioskItem != null ? currentKioskItem.transform.position : Vector3.zero ;
        SingletonBehaviour<IconLauncher>.Instance.CreateHomingMoneyIcon(launchPos, money);
    }
}
