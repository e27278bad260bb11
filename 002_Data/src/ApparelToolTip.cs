/*
 * Drives an apparel production tooltip: it lists costumes in a recycled scroll view across three
 * pages, and shows the chosen costume's colors in a grid. The princess page shows the current
 * parade demand and princess order; the male and female pages show costumes of that gender for
 * workshop items the user holds. Chosen colors go into production through an ApparelWorkbench,
 * which fills the first empty stock. Initialize must run first: it restores the saved page, skips
 * an empty princess page, wires detectors and callbacks, then builds the view. The selected
 * costume item, the cached parade demand and princess order, and one shared detail popup are the
 * state that taps and page changes rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Model;
using UnityEngine;

public class ApparelToolTip : ToolTipUI
{
    /// <summary>
    /// Applied to x and y of every costume item while z stays 1, so items render at 90% of their
    /// prefab size.
    /// </summary>
    private const float displayItemScale = 0.9f;
    /// <summary>
    /// Lower bound for the color grid background width in OnColorGridReposition; a grid measuring
    /// 150 wide still gets a 230-wide background.
    /// </summary>
    private const int colorBgWidthMin = 230;
    private const string pageKey = "Beldatra/littlebigfamily/ApparelToolTip Page";

    [SerializeField]
    private GameObject NGUIAvatar;
    [SerializeField]
    private UILabel avatarPhysicalLabel;
    [SerializeField]
    private UIMultiColumnRollScrollView costumeScrollView;
    [SerializeField]
    private UIScrollBar costumeScrollBar;
    [SerializeField]
    private UIGrid colorGrid;
    [SerializeField]
    private UIGrid produceGrid;
    [SerializeField]
    private UISprite colorGridBg;
    [SerializeField]
    private GameObject princessIcon;
    [SerializeField]
    private GameObject maleIcon;
    [SerializeField]
    private GameObject femaleIcon;
    [SerializeField]
    private GameObject colorVariations;
    [SerializeField]
    private GameObject dragRoot;
    [SerializeField]
    private GameObject detailUIRoot;
    [SerializeField]
    private GameObject detailUILeftPos;
    [SerializeField]
    private GameObject detailUIRightPos;

    [SerializeField]
    private Prefab costumeItemPrefab;
    [SerializeField]
    private Prefab colorItemPrefab;
    [SerializeField]
    private Prefab produceStockPrefab;
    [SerializeField]
    private Prefab detailUIPrefab;

    [SerializeField]
    private ApparelWorkbench apparelWorkbench;

    [SerializeField]
    private ApparelDragDetector[] dragDetectors;
    [SerializeField]
    private ApparelPressDetector[] pressDetectors;

    /// <summary>
    /// Stored in PlayerPrefs as its int value, so reordering the members changes which page a saved
    /// value selects. Count must stay last because IncreamentPage uses it as the modulus.
    /// </summary>
    private enum Page
    {
        Princess,
        Male,
        Female,
        Count,
    }

    /// <summary>
    /// Static, so every tooltip instance shares the current page; Initialize overwrites it from
    /// PlayerPrefs each time a tooltip opens.
    /// </summary>
    private static Page page = Page.Princess;
    private CostumeItemCollection costumes;
    private List<ApparelCostumeItem> costumeItems = new List<ApparelCostumeItem>();
    /// <summary>
    /// The sorted list backing the male and female pages; InitForItemAtIndex maps recycled slots
    /// onto it by index.
    /// </summary>
    private List<MstCostume> mstCostumes;
    private AvatarModel avatar;
    private ApparelCostumeItem currentCostumeItem;
    private ApparelColorItem dragItem;
    private ProduceDetailUI detailUI;
    private ParadeNobleDemandModel paradeDemand;
    private PrincessOrderModel princessOrder;
    /// <summary>
    /// Per-page scroll bar values, kept only in memory. A page gets an entry only when
    /// IncreamentPage leaves it, so pages not yet left in this tooltip start at the reset position.
    /// </summary>
    private Dictionary<Page, float> scrollOffsets = new Dictionary<Page, float>();

    private Page CurrentPage
    {
        get { return page; }
        // Setting the page through this property also writes it to PlayerPrefs and saves
        // immediately. Assignments to the static field alone, as in Initialize, are not persisted.
        set
        {
            page = value;
            PlayerPrefs.SetInt(pageKey, (int)page);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Only writes the Princess page to PlayerPrefs; the next Initialize reads it, so the next
    /// tooltip opens on the princess page unless AdjustPrincessPage finds nothing there.
    /// </summary>
    public static void StartPrincessOrder()
    {
        PlayerPrefs.SetInt(pageKey, (int)Page.Princess);
        PlayerPrefs.Save();
    }

    public void Initialize(Transform target, Vector3 offset, AvatarModel avatar, List<FacilitySlot> slots)
    {
        base.Initialize(target, offset);

        costumes = Game.User.Costumes;
        this.avatar = avatar;
        IsPermittedCloseWhenUIOpen = false;

        // The page must be restored before AdjustPrincessPage, because that check only runs when
        // the restored page is Princess.
        page = (Page)PlayerPrefs.GetInt(pageKey, (int)Page.Princess);
        AdjustPrincessPage();

        NGUIAvatarControl avatarControl = AvatarManager.Avatars.GenerateNGUIControl(avatar, NGUIAvatar);
        avatarControl.SyncAnimation(avatar);

        // Production panels render one depth above the tooltip's base depth. After each
        // utilization the workload label is refreshed, because production changes what the avatar
        // can still do.
        apparelWorkbench.Initialize(avatar, slots, BaseDepth + 1);
        apparelWorkbench.OnUtilize = () =>
        {
            UpdateAvatarPhysicalLabel();
        };

        // Dragging or pressing on these detector areas clears the costume selection, except on the
        // princess page, where the handlers return early.
        foreach (var d in dragDetectors)
            d.onDrag = OnDragOther;
        foreach (var d in pressDetectors)
            d.onPressed = OnPressOther;
        colorGrid.onReposition = OnColorGridReposition;

        UpdateView();
    }

    /// <summary>
    /// Rebuild order: the color panel is hidden first, then page icon, workload label and costume
    /// grid. Building the grid may reselect an item and show the colors again.
    /// </summary>
    private void UpdateView()
    {
        colorVariations.SetActive(false);
        UpdatePageIcon();
        UpdateAvatarPhysicalLabel();
        InitializeCostumeGrid();
    }

    private void UpdatePageIcon()
    {
        princessIcon.SetActive(CurrentPage == Page.Princess);
        maleIcon.SetActive(CurrentPage == Page.Male);
        femaleIcon.SetActive(CurrentPage == Page.Female);
    }

    private void UpdateAvatarPhysicalLabel()
    {
        avatarPhysicalLabel.text = avatar.AvailableWorkload().ToString();
    }

    private void InitializeCostumeGrid()
    {
        costumeItems.Clear();

        // SetupPrincessCostumeGrid reads the parade demand and princess order cached by
        // AdjustPrincessPage, which every caller runs before this.
        if (CurrentPage == Page.Princess)
        {
            SetupPrincessCostumeGrid();
        }
        else
        {
            SetupCostumeGrid();
        }

        // Scroll restoration comes after the grid is rebuilt, because building the grid resets the
        // scroll position.
        LoadScrollOffset(CurrentPage);
        SetDragDetectors();
    }

    private void SetupCostumeGrid()
    {
        mstCostumes = CollectMatchCostume();
        // Descending by Id: costumes with Ids 3 and 7 end up as 7, then 3.
        mstCostumes.Sort((MstCostume l, MstCostume r) => { return r.Id - l.Id; });

        GameObject dummyItem = new GameObject();
        // The scroll view creates a limited set of slot objects that are recycled as it scrolls.
        // Only the returned slots get a prefab instance here, so the loop stops when slots run out
        // before costumes do.
        List<GameObject> items = costumeScrollView.Initialize(mstCostumes.Count, dummyItem, 20);
        UnityEngine.Object.Destroy(dummyItem);

        for (int i = 0; i < mstCostumes.Count; ++i)
        {
            if (items.Count <= i)
                break;

            ApparelCostumeItem itemBase = Util.InstantiateTo<ApparelCostumeItem>(items[i], costumeItemPrefab);
            InitializeCostumeItem(itemBase, mstCostumes[i]);
        }

        costumeScrollView.ResetPosition();
        costumeScrollView.onUpdateItem = (idx, list) => InitForItemAtIndex(idx, list);

        // A rebuilt male or female page always starts with nothing selected, which also hides the
        // color grid.
        SetCurrentCostumeItem(null);
    }

    private void InitializeCostumeItem(ApparelCostumeItem costumeItem, MstCostume mstCostume)
    {
        // Each costume item shows the user's total owned amount of that costume across colors.
        CostumeItemModel costume = costumes.FindByMstCostume(mstCostume);
        costumeItem.Initialize(mstCostume, costume.TotalAmount);
        costumeItem.transform.localScale = new Vector3(displayItemScale, displayItemScale, 1f);

        costumeItem.OnTaped = OnTapedCostume;
        costumeItem.OnLongPressed = OnLongPressedCostume;
        costumeItem.OnItemMoved = OnCostumeItemMoved;

        costumeItems.Add(costumeItem);
    }

    /// <summary>
    /// Called when the scroll view recycles slots: index is the data index of the first slot.
    /// Example with 20 costumes, index 18 and four slots: slots 0 and 1 show costumes 18 and 19,
    /// and slots 2 and 3 are hidden.
    /// </summary>
    private void InitForItemAtIndex(int index, List<Transform> transforms)
    {
        for (int i = 0; i < transforms.Count; ++i)
        {
            int ondex = index + i;
            var items = transforms[i].GetComponentsInChildren<ApparelCostumeItem>(true);
            if (ondex < mstCostumes.Count && items.Length > 0)
            {
                transforms[i].gameObject.SetActive(true);
                InitializeCostumeItem(items[0], mstCostumes[ondex]);
            }
            else
            {
                transforms[i].gameObject.SetActive(false);
            }
        }
    }

    private void SetupPrincessCostumeGrid()
    {
        // One slot for each princess source that exists, parade demand first, so the list has
        // zero, one or two entries.
        int itemCount = 0;
        if (paradeDemand != null) ++itemCount;
        if (princessOrder != null) ++itemCount;
        List<GameObject> items = costumeScrollView.Initialize(itemCount, new GameObject(), 5);

        itemCount = 0;
        if (paradeDemand != null)
        {
            ApparelCostumeItem itemBase = Util.InstantiateTo<ApparelCostumeItem>(items[itemCount++], costumeItemPrefab);
            InitializeParadeCostumeItem(itemBase);
        }
        if (princessOrder != null)
        {
            var itemBase = Util.InstantiateTo<ApparelCostumeItem>(items[itemCount++], costumeItemPrefab);
            InitializePrincessCostumeItem(itemBase);
        }

        costumeScrollView.ResetPosition();
        costumeScrollView.onUpdateItem = (idx, list) => InitForPrincessItemAtIndex(idx, list);

        // Selects the first princess entry right away. This needs at least one entry;
        // AdjustPrincessPage leaves the princess page whenever both sources are null.
        SetPrincessCostumeItem(costumeItems[0]);
    }

    private void InitializeParadeCostumeItem(ApparelCostumeItem costumeItem)
    {
        costumeItem.InitializeParade();

        costumeItem.transform.localScale = new Vector3(displayItemScale, displayItemScale, 1f);

        costumeItem.OnTaped = OnTapedCostume;
        costumeItems.Add(costumeItem);
    }

    private void InitializePrincessCostumeItem(ApparelCostumeItem costumeItem)
    {
        costumeItem.InitializePrincess();

        costumeItem.transform.localScale = new Vector3(displayItemScale, displayItemScale, 1f);

        costumeItem.OnTaped = OnTapedCostume;
        costumeItems.Add(costumeItem);
    }

    /// <summary>
    /// Unlike InitForItemAtIndex, this ignores the data index and re-initializes each slot by the
    /// type its item already has, since at most two princess entries exist.
    /// </summary>
    private void InitForPrincessItemAtIndex(int index, List<Transform> transforms)
    {
        for (int i = 0; i < transforms.Count; ++i)
        {
            var items = transforms[i].GetComponentsInChildren<ApparelCostumeItem>(true);
            if (items.Length > 0)
            {
                transforms[i].gameObject.SetActive(true);
                var itemBase = items[0];
                switch (itemBase.ItemType)
                {
                case ApparelCostumeItem.Type.Parade:
                    InitializeParadeCostumeItem(itemBase);
                    break;
                case ApparelCostumeItem.Type.Order:
                    InitializePrincessCostumeItem(itemBase);
                    break;
                }
            }
            else
            {
                transforms[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Keeps only workshop items with a positive amount whose pattern maps to a costume matching
    /// the current page's gender. Unmapped items are logged and skipped.
    /// </summary>
    private List<MstCostume> CollectMatchCostume()
    {
        var ret = new List<MstCostume>();
        foreach (var itemModel in Game.User.Items.WorkshopItems())
        {
            if (itemModel.amount <= 0)
                continue;

            var mstCostume = MstCostume.FindByPatternID(itemModel.mstItemId);
            if (mstCostume == null)
            {
                Debug.LogWarning("MstCostume null!");
            }
            else
            {
                if (!IsMatch(mstCostume))
                    continue;

                ret.Add(mstCostume);
            }
        }

        return ret;
    }

    /// <summary>
    /// Only the male and female pages can match; on the princess page this returns false for every
    /// costume.
    /// </summary>
    private bool IsMatch(MstCostume mstCostume)
    {
        if (CurrentPage == Page.Male && mstCostume.Gender == AvatarModel.Gender.Male)
            return true;
        if (CurrentPage == Page.Female && mstCostume.Gender == AvatarModel.Gender.Female)
            return true;
        return false;
    }

    /// <summary>
    /// The popup is created once and, on later calls, only moved to the new anchor. It keeps its
    /// first recipe until CloseDetailUI clears the reference.
    /// </summary>
    private void OpenDetailUI(MstItemRecipe recipe, GameObject pos)
    {
        if (detailUI == null)
        {
            detailUI = Util.InstantiateTo<ProduceDetailUI>(pos, detailUIPrefab);
            detailUI.Initialize(recipe, avatar);
        }

        // Reparenting is followed by normalizing the transform, so the popup takes its local
        // position and scale from the new anchor.
        if (detailUI.transform.parent != pos.transform)
        {
            detailUI.transform.parent = pos.transform;
            Util.Normalize(detailUI.transform);
        }
    }

    /// <summary>
    /// The reference is cleared and all three anchors are emptied, because the popup may sit under
    /// any of them.
    /// </summary>
    private void CloseDetailUI()
    {
        detailUI = null;
        Util.DeleteAllChildren(detailUIRoot.transform);
        Util.DeleteAllChildren(detailUILeftPos.transform);
        Util.DeleteAllChildren(detailUIRightPos.transform);
    }

    private void OnTapedCostume(ApparelCostumeItem costumeItem)
    {
        // On the male and female pages a tap toggles: tapping the selected item deselects it. On
        // the princess page a tap only switches to another item, so one entry always stays
        // selected.
        if (CurrentPage != Page.Princess)
        {
            if (costumeItem != currentCostumeItem)
            {
                SetCurrentCostumeItem(costumeItem);
            }
            else
            {
                SetCurrentCostumeItem(null);
            }
        }
        else
        {
            if (costumeItem != currentCostumeItem)
            {
                SetPrincessCostumeItem(costumeItem);
            }
        }
    }

    private void OnLongPressedCostume(ApparelCostumeItem costumeItem, bool isDown, MstItemRecipe recipe)
    {
        // The popup opens only while the press is held and a recipe exists. Release, or a press
        // without a recipe, closes it.
        if (isDown && recipe != null)
        {
            OpenDetailUI(recipe, detailUIRoot);
            // The popup is moved to the costume's world position, then shifted 180 units down in
            // local space so it appears below the item.
            detailUIRoot.transform.position = costumeItem.transform.position;
            detailUIRoot.transform.localPosition += new Vector3(0f, -180f);
        }
        else
        {
            CloseDetailUI();
        }
    }

    private void OnCostumeItemMoved(ApparelCostumeItem costumeItem)
    {
        SetCurrentCostumeItem(null);
    }

    private void OnPressedColor(ApparelColorItem colorItem)
    {
        if (colorItem != null)
        {
            // The popup side is chosen from the selected costume's position, not the pressed
            // color's. A null color closes the popup.
            UpdateColorDetailUI(currentCostumeItem.transform.position, colorItem);
        }
        else
        {
            CloseDetailUI();
        }
    }

    private void OnDragStart(ApparelColorItem colorItem)
    {
        dragItem = colorItem;
        // The camera is fixed while a color is dragged, and dragRoot is shown as the drag layer.
        SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera(NormalCamera.Mode.Fixed, true);
        dragRoot.SetActive(true);
    }

    private void OnDragDropRelease(ApparelColorItem colorItem, GameObject surface)
    {
        dragItem = null;
        CloseDetailUI();
    }

    private void OnDragOther(ApparelDragDetector detector)
    {
        if (CurrentPage == Page.Princess)
            return;
        SetCurrentCostumeItem(null);
    }

    private void OnPressOther(ApparelPressDetector detector, bool isPressed)
    {
        if (CurrentPage == Page.Princess)
            return;
        SetCurrentCostumeItem(null);
    }

    /// <summary>
    /// Only items in costumeItems can become selected; any other item, including null, clears the
    /// selection. The color list holds one entry per color of the costume, using its resource
    /// prefix and no required amount.
    /// </summary>
    private void SetCurrentCostumeItem(ApparelCostumeItem costumeItem)
    {
        if (costumeItem != null && costumeItems.Contains(costumeItem))
        {
            currentCostumeItem = costumeItem;
        }
        else
        {
            currentCostumeItem = null;
        }

        List<ColorViewInfo> infoList = new List<ColorViewInfo>();
        if (currentCostumeItem != null)
        {
            MstCostume mstCostume = currentCostumeItem.MstCostume;
            foreach (MstCostumeColor mstCostumeColor in mstCostume.Colors)
            {
                infoList.Add(new ColorViewInfo(mstCostume, mstCostumeColor, mstCostumeColor.ResourcePrefix, null));
            }
        }

        UpdateSelection(infoList, currentCostumeItem);
    }

    /// <summary>
    /// Null or unknown items are ignored, so a princess selection is never cleared here.
    /// </summary>
    private void SetPrincessCostumeItem(ApparelCostumeItem costumeItem)
    {
        if (costumeItem == null)
            return;
        if (!costumeItems.Contains(costumeItem))
            return;

        currentCostumeItem = costumeItem;

        List<ColorViewInfo> infoList = new List<ColorViewInfo>();
        if (currentCostumeItem.ItemType == ApparelCostumeItem.Type.Parade && paradeDemand != null)
        {
            MstCostume mstCostume = paradeDemand.MstCostume;
            // A parade demand yields one color entry, prefixed "0000", with the demand's remaining
            // amount as the requirement.
            infoList.Add(new ColorViewInfo(mstCostume, paradeDemand.MstCostumeColor, "0000", paradeDemand.RemainAmount));
        }
        else if (currentCostumeItem.ItemType == ApparelCostumeItem.Type.Order && princessOrder != null)
        {
            for (int i = 0; i < princessOrder.Products.Count; ++i)
            {
                var product = princessOrder.Products[i];
                var mstCostume = product.MstCostume;
                if (mstCostume == null)
                    continue;

                // Product index i becomes a four-digit prefix, for example 3 becomes "0003".
                // Skipped products still use up their index, so prefixes can have gaps such as
                // 0000 and 0002.
                infoList.Add(new ColorViewInfo(mstCostume, product.MstCostumeColor, i.ToString("D4"), product.Amount));
            }
        }
        UpdateSelection(infoList, currentCostumeItem);
    }

    /// <summary>
    /// Moves the selection cursor to selectItem on every listed item. The color grid is rebuilt
    /// only when there is at least one color; otherwise the color panel is hidden and the popup
    /// closed.
    /// </summary>
    private void UpdateSelection(List<ColorViewInfo> infoList, ApparelCostumeItem selectItem)
    {
        foreach (var item in costumeItems)
            item.SetActiveSelectCursor(selectItem == item);

        if (infoList != null && infoList.Count > 0)
        {
            StartCoroutine(InitializeColorGrid(infoList));
        }
        else
        {
            colorVariations.SetActive(false);
            CloseDetailUI();
        }
    }

    /// <summary>
    /// One color cell to show: the costume, its color, a name prefix for the cell object and an
    /// optional required amount. A null amount means no requirement label.
    /// </summary>
    private class ColorViewInfo
    {
        public MstCostume mstCostume;
        public MstCostumeColor mstColor;
        public string prefix;
        public int? requireAmount;

        public ColorViewInfo(MstCostume mstCostume, MstCostumeColor mstColor, string prefix, int? requireAmount = null)
        {
            this.mstCostume = mstCostume;
            this.mstColor = mstColor;
            this.prefix = prefix;
            this.requireAmount = requireAmount;
        }
    }

    /// <summary>
    /// Runs as a coroutine: the grid is cleared at once, but new cells are added one frame later.
    /// </summary>
    private IEnumerator InitializeColorGrid(List<ColorViewInfo> infoList)
    {
        Util.DeleteAllChildren(colorGrid.transform);
        yield return null;

        colorVariations.SetActive(true);

        // Showing fewer colors than exist in the master color table zeroes the background width.
        // OnColorGridReposition then sets it from the laid-out cells.
        if (infoList.Count < Game.Mst.CostumeColors.Count)
            colorGridBg.width = 0;

        foreach (var info in infoList)
        {
            // Each color cell shows how many of that costume color the user owns.
            var costumeItem = costumes.FindByMstCostume(info.mstCostume);
            var colorItem = Util.InstantiateTo<ApparelColorItem>(colorGrid.gameObject, colorItemPrefab);
            colorItem.Initialize(info.mstCostume, info.mstColor, costumeItem.AmountOfColor(info.mstColor));

            colorItem.CallbackDragDropStart = OnDragStart;
            colorItem.CallbackDragDropRelease = OnDragDropRelease;
            colorItem.CallbackStartProduce = StartProduce;
            colorItem.onPressed = OnPressedColor;

            // Princess entries show owned against required. For example, owning 2 with a demand of
            // 5 gives both numbers to the label.
            if (info.requireAmount != null)
                colorItem.SetRequireAmountLabel(costumeItem.AmountOfColor(info.mstColor), (int)info.requireAmount);

            colorGrid.AddChild(colorItem.transform);
            // Cell objects are renamed to "prefix_originalName". Zero-padded prefixes keep text
            // order equal to index order, so 0002 comes before 0010.
            colorItem.gameObject.name = string.Format("{0}_{1}", info.prefix, colorItem.gameObject.name);
            Util.Normalize(colorItem.transform);
        }
        // Repositioning the grid triggers OnColorGridReposition, which sizes the background.
        colorGrid.repositionNow = true;
    }

    private void OnColorGridReposition()
    {
        // The width is rounded and then clamped to at least colorBgWidthMin: bounds of 412.6 give
        // 413, and bounds of 150 give 230.
        var colorBounds = NGUIMath.CalculateRelativeWidgetBounds(colorGrid.transform);
        var colorWidth = (int)Mathf.Round(colorBounds.size.x);
        colorGridBg.width = Mathf.Max(colorWidth, colorBgWidthMin);
    }

    private void UpdateColorDetailUI(Vector3 costumePos, ApparelColorItem colorItem)
    {
        var posLeft = detailUILeftPos.transform.position;
        var posRight = detailUIRightPos.transform.position;
        // Splits the area at the midpoint of the two anchors and opens the popup on the side
        // opposite the costume. With anchors at x -1 and 1, a costume at -0.3 opens it on the
        // right.
        var posCenterX = Vector3.Lerp(posLeft, posRight, 0.5f);

        if (costumePos.x < posCenterX.x)
        {
            OpenDetailUI(colorItem.Recipe, detailUIRightPos);
        }
        else
        {
            OpenDetailUI(colorItem.Recipe, detailUILeftPos);
        }
    }

    /// <summary>
    /// For princess entries, the parade demand or order is fetched again, since it may have ended
    /// while the tooltip was open. If it has, a butler message is shown, the tooltip closes when OK
    /// is pressed, and nothing is produced.
    /// </summary>
    private void StartProduce(MstItemRecipe recipe, MstCostumeColor mstCostumeColor)
    {
        if (currentCostumeItem.ItemType == ApparelCostumeItem.Type.Parade)
        {
            paradeDemand = GetParadeDemand();
            if (paradeDemand == null)
            {
                var message = Localization.Get("ApparelToolTip.ParadeDemand.Disabled");
                var confirm = AvatarConfirmWindow.GenerateOKAsButler(message);
                confirm.onOK = (_) => { base.Close(); };
                return;
            }
        }
        else if (currentCostumeItem.ItemType == ApparelCostumeItem.Type.Order)
        {
            princessOrder = GetPrincessOrder();
            if (princessOrder == null)
            {
                var message = Localization.Get("ApparelToolTip.PrincessOrder.Disabled");
                var confirm = AvatarConfirmWindow.GenerateOKAsButler(message);
                confirm.onOK = (_) => { base.Close(); };
                return;
            }
        }

        // Production goes through the workbench, which uses the first empty stock. The workload
        // label is refreshed directly afterwards.
        apparelWorkbench.StartProduce(recipe, mstCostumeColor);
        UpdateAvatarPhysicalLabel();
    }

    public override void Close(bool animation = true)
    {
        // A color still being dragged is released before the tooltip closes.
        if (dragItem != null)
        {
            dragItem.Release();
        }
        base.Close(animation);
    }

    /// <summary>
    /// Refreshes both princess sources whenever the princess page is current. If neither exists, it
    /// advances to the next page, Male, and saves that choice.
    /// </summary>
    private void AdjustPrincessPage()
    {
        if (CurrentPage != Page.Princess)
            return;
        paradeDemand = GetParadeDemand();
        princessOrder = GetPrincessOrder();

        if (paradeDemand == null && princessOrder == null)
        {
            IncreamentPage();
        }
    }

    /// <summary>
    /// Saves the leaving page's scroll position, then advances cyclically: Princess 0 to Male 1,
    /// Male to Female 2, and Female wraps back to Princess 0, since (2 + 1) % 3 = 0.
    /// </summary>
    private void IncreamentPage()
    {
        SaveScrollOffset(CurrentPage);
        int nextIndex = (int)CurrentPage;
        nextIndex = (nextIndex + 1) % (int)Page.Count;
        CurrentPage = (Page)nextIndex;
    }

    private void SaveScrollOffset(Page page)
    {
        scrollOffsets[page] = costumeScrollBar.value;
    }

    private void LoadScrollOffset(Page page)
    {
        if (!scrollOffsets.ContainsKey(page))
            return;

        // Restores only the vertical drag amount; x comes from the content pivot, so the
        // horizontal placement follows the pivot.
        var pivotOffset = NGUIMath.GetPivotOffset(costumeScrollView.contentPivot);
        costumeScrollView.SetDragAmount(pivotOffset.x, scrollOffsets[page], false);
        costumeScrollView.UpdateScrollbars(true);
    }

    /// <summary>
    /// A demand is returned only while a parade has started and not finished, and its current noble
    /// has a demand that is not an item demand. Every other case gives null.
    /// </summary>
    private ParadeNobleDemandModel GetParadeDemand()
    {
        var bundle = Game.User.ParadeBundle;
        if (bundle == null)
            return null;
        ParadeModel parade = bundle.Parade;
        if (parade == null) return null;
        if (!parade.IsStarted) return null;
        if (parade.IsFinished) return null;
        if (parade.CurrentNoble == null) return null;
        if (parade.CurrentNoble.Demand == null) return null;
        if (parade.CurrentNoble.Demand.IsItem) return null;
        return parade.CurrentNoble.Demand;
    }

    /// <summary>
    /// The order board's princess order counts only when it is enabled and has a product list.
    /// </summary>
    private PrincessOrderModel GetPrincessOrder()
    {
        PrincessOrderModel order = SingletonBehaviour<OrderBoardManager>.Instance.GetPrincessOrder();
        if (order == null) return null;
        if (!order.IsEnabled) return null;
        if (order.Products == null) return null;
        return order;
    }

    /// <summary>
    /// Advances one page; if that lands on an empty princess page, AdjustPrincessPage advances once
    /// more before the view is rebuilt.
    /// </summary>
    public void OnPagerButton()
    {
        IncreamentPage();
        AdjustPrincessPage();
        UpdateView();
    }
}

public class InventoryCostume : MonoBehaviour
{
    [SerializeField]
    private UI2DSprite icon;
    [SerializeField]
    private UILabel amountLabel;
    [SerializeField]
    private UI2DSprite genderIcon;

    /// <summary>
    /// The amount text is set at once, while the thumbnail loads asynchronously. The callback
    /// checks the component and icon with Unity's destroyed-object null test, because the object
    /// may be gone before the sprite arrives.
    /// </summary>
    public void UpdateView(MstCostume mstCostume, MstCostumeColor mstColor, int amount)
    {
        amountLabel.text = amount.ToString();
        SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(mstCostume.ThumbnailPath(mstColor), (sprite)=>
        {
            if (this != null && sprite != null && icon != null)
            {
                icon.sprite2D = sprite;
            }
        });
    }
}

public class ProduceCostumeContent : UIDragDropItem
{
    /// <summary>
    /// Optional hooks: each is invoked only when set, after the base drag handling for that phase.
    /// </summary>
    private Action callbackDragDropStart;
    private Action<Vector2> callbackDragDropMove;
    private Action<GameObject> callbackDragDropRelease;

    protected Vector3 startLocalPos;

    public Action CallbackDragDropStart
    {
        get { return callbackDragDropStart; }
        set { callbackDragDropStart = value; }
    }

    public Action<Vector2> CallbackDragDropMove
    {
        get { return callbackDragDropMove; }
        set { callbackDragDropMove = value; }
    }

    public Action<GameObject> CallbackDragDropRelease
    {
        get { return callbackDragDropRelease; }
        set { callbackDragDropRelease = value; }
    }

    /// <summary>
    /// Registers the item in the drag list once and disables its button or, if it has none, its
    /// collider. It then moves the item under the drag-drop root when one exists and flattens z to
    /// 0.
    /// </summary>
    protected override void OnDragDropStart()
    {

        if(!draggedItems.Contains(this))
            draggedItems.Add(this);

        if (mButton != null)
        {
            mButton.isEnabled = false;
        }
        else if (mCollider != null)
        {
            mCollider.enabled = false;
        }
        
        mParent = mTrans.parent;
        mRoot = NGUITools.FindInParents<UIRoot>(mParent);
        
        if (UIDragDropRoot.root != null)
        {
            mTrans.parent = UIDragDropRoot.root;
        }
        
        Vector3 pos = mTrans.localPosition;
        pos.z = 0;
        mTrans.localPosition = pos;
        NGUITools.MarkParentAsChanged(gameObject);

        // Recorded after reparenting and flattening, so this is the local position under the drag
        // parent where the drag started.
        startLocalPos = mTrans.localPosition;

        if (callbackDragDropStart != null)
            CallbackDragDropStart();
    }

    protected override void OnDragDropMove(Vector2 delta)
    {
        base.OnDragDropMove(delta);
        if (callbackDragDropMove != null)
        {
            CallbackDragDropMove(delta);
        }
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        // Snaps back to the recorded start position before the base class handles the drop
        // surface, so a released item returns to where the drag began.
        transform.localPosition = startLocalPos;
        base.OnDragDropRelease(surface);
        if (callbackDragDropRelease != null)
        {
            CallbackDragDropRelease(surface);
        }
    }
}

public class ApparelWorkbench : ProduceItemWorkbench
{
    /// <summary>
    /// Stock cells are created as CostumeStock so their icons show the producing costume's
    /// thumbnail.
    /// </summary>
    protected override ProduceStock InstantiateToStock()
    {
        return produceStockPrefab.InstantiateTo<CostumeStock>(produceGrid.transform);
    }
    
    public void StartProduce(MstItemRecipe recipe, MstCostumeColor mstCostumeColor)
    {
        // With no empty stock this returns silently. Otherwise the first empty stock is used, and
        // its slot must be an ApparelWorkshopSlot or the cast throws.
        if (emptyProduceStocks.Count <= 0)
            return;

        ProduceStock produceStock = emptyProduceStocks[0];
        var apparelSlot = (ApparelWorkshopSlot)produceStock.slot;
        // Of the three callbacks, the first and third both run ExecuteAfterUtilize for this stock
        // and recipe, and the second does nothing.
        apparelSlot.CostumeUtilize(recipe, avatar, mstCostumeColor,
            () => { ExecuteAfterUtilize(produceStock, recipe);},
            () => { },
            () => { ExecuteAfterUtilize(produceStock, recipe); });
    }
}

public class CostumeStock : ProduceStock
{
    public override void UpdateDropItemView()
    {
        // Nothing is updated without a slot or while the slot is waiting. A thumbnail is loaded
        // only while the slot is utilizing, which also starts the remaining-time display.
        if (slot == null || slot.IsWaiting)
            return;

        ApparelWorkshopSlot s = (ApparelWorkshopSlot)slot;
        MstCostume cos = null;
        MstCostumeColor color = null;
        if (slot.IsUtilizing)
        {
            cos = s.ProducingCostume;
            color = s.ProducingCostumeColor;
            SetRemainingTimer();
        }

        if (cos != null && color != null)
        {
            // The sprite arrives asynchronously, so the callback checks that the sprite exists and
            // that this stock is not destroyed. Any exception from touching the icon is caught and
            // logged.
            SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(cos.ThumbnailPath(color), (sprite) =>
            {
                try
                {
                    if (sprite != null && this != null)
                    {
                        itemIcon.sprite2D = sprite;
                    }
                }
                catch
                {
                    Debug.Log("object has been destroyed");
                }
            });
        }
    }
}
