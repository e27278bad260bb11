/*
 * Runs the in-game shop panel. It builds cells for four category tabs, a decoration scroll list
 * filtered by category, and an owned-decoration list with detail and catalog views, and it
 * refreshes visibility, new-item markers and stock counts when it opens or resumes. Dropping an
 * item starts a purchase, or a rebirth when stock of that facility exists, and `status` records
 * which one; the panel suspends while the placeholder is placed, and BuyFacility, BuyAnimal,
 * RebirthFacility or a cancel method finishes the flow. Initialize must run before Open, because
 * UpdateMenuItem reads the lists it builds. During the tutorial the panel points at tabs and the
 * target item and blocks buying of other cells.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UniRx;
using UnityEngine;
using UniPromise;

public class Shop : BaseUI
{
    #region Fields - General

    /// <summary>
    /// Template cloned for every tab cell and for the decoration and owned-detail scroll views; the
    /// catalog view instead uses shopCatalogContentPrefab under an empty cell.
    /// </summary>
    [SerializeField] private Transform contentPrefab;

    /// <summary>
    /// Instantiated under FarmRoot when an animal is dropped; it is initialized with the new slot,
    /// this panel, the row and the drop point.
    /// </summary>
    [SerializeField] private Prefab SlotTransferPrefab;

    [Header("TabGrid")]

    [SerializeField] private UIGrid farmContentsGrid;

    [SerializeField] private UIGrid animalContentsGrid;

    [SerializeField] private UIGrid amenitiesContentsGrid;

    [SerializeField] private UIGrid fruitContentsGrid;

    /// <summary>
    /// The tutorial reads the value of each of these tab toggles to decide whether the tab holding
    /// its target item is the one showing.
    /// </summary>
    [SerializeField]
    [Header("")]
    private UIToggle animalToggleButton;

    [SerializeField] private UIToggle amenitiesToggleButton;

    [Header("TabNewIcon")]

    [SerializeField] private GameObject newIconInFarmTab;

    [SerializeField] private GameObject newIconInAnimalTab;

    [SerializeField] private GameObject newIconInAmenitiesTab;

    [SerializeField] private GameObject newIconInFruitTab;

    /// <summary>
    /// Badges showing stocked-item counts while a layout edit target exists; the animal tab has
    /// none, so its Contents entry carries null.
    /// </summary>
    [Header("TabCountIcon")]

    [SerializeField] private GameObject countIconInFarmTab;

    [SerializeField] private GameObject countIconInAmenitiesTab;

    [SerializeField] private GameObject countIconInFruitTab;

    /// <summary>
    /// Marker on the shop button, set from the OR of every tab's new-item state and the decoration
    /// tab's state.
    /// </summary>
    [SerializeField]
    [Header("")]
    private GameObject newIconInShopButton;

    /// <summary>
    /// Sound keys for opening, closing and a refused purchase; Open and Close skip their sound
    /// while an animation is already running.
    /// </summary>
    [SerializeField]
    private string openSe = "se_common_shop_open";

    [SerializeField] private string closeSe = "se_common_shop_close";

    [SerializeField] private string buyNgSe = "se_common_cancel";

    #endregion

    #region Fields - Private
    /// <summary>
    /// Set by Initialize; its Level gates which cells show, and its money and crystal balances
    /// decide how BuyInternal pays.
    /// </summary>
    private UserModel user;
    #endregion

    #region Propaties
    /// <summary>
    /// Tells which flow is active: Normal, Purchase while a bought item's placeholder is being
    /// placed, or Rebirth while a stocked one is.
    /// </summary>
    public Status CurrentStatus
    {
        get { return this.status; }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Filled by Initialize in the order farm, animal, amenities, fruit; ConstructMenuItem,
    /// UpdateMenuItem and FindContent all walk it in that order.
    /// </summary>
    protected List<Contents> allContents = new List<Contents>();

    protected Status status = Status.Normal;

    /// <summary>
    /// Set when Resume starts and cleared in OnAppear; while it is set, Suspend only records its
    /// request, and OnAppear replays that request after the appear finishes.
    /// </summary>
    private bool resuming;

    /// <summary>
    /// Mirror of resuming: set by Suspend and cleared in OnDisappear; while it is set, Resume
    /// waits, and OnDisappear replays it afterwards.
    /// </summary>
    private bool suspending;

    public System.Action OnOpen;

    public System.Action OnClose;

    /// <summary>
    /// Cell currently being dragged, tracked so a back-key close can release it first.
    /// </summary>
    private ShopContent dragContent;

    /// <summary>
    /// Tutorial pointer on the target cell; it stays null until SetIndicatorToItem assigns it, and
    /// while null OnPress does nothing.
    /// </summary>
    private Indicator indicator;

    /// <summary>
    /// Must run before the first Open. It builds the four tab grids, then the decoration list and
    /// owned list, then the tab cells, all of which UpdateMenuItem and its helpers read. Farm,
    /// amenities and fruit get count badges; animal does not.
    /// </summary>
    public void Initialize(UserModel userModel)
    {
        this.user = userModel;
        var farm = Model.MstShop.FindAllAvailableByCategory(Model.MstShop.Categories.Farm);
        allContents.Add(new Contents(farm, this.farmContentsGrid, this.newIconInFarmTab, this.countIconInFarmTab));
        var animal = Model.MstShop.FindAllAvailableByCategory(Model.MstShop.Categories.Animal);
        allContents.Add(new Contents(animal, this.animalContentsGrid, this.newIconInAnimalTab));
        var amenities = Model.MstShop.FindAllAvailableByCategory(Model.MstShop.Categories.Manufacturer);
        allContents.Add(new Contents(amenities, this.amenitiesContentsGrid, this.newIconInAmenitiesTab, this.countIconInAmenitiesTab));
        var fruit = Model.MstShop.FindAllAvailableByCategory(Model.MstShop.Categories.Tree);
        allContents.Add(new Contents(fruit, this.fruitContentsGrid, this.newIconInFruitTab, this.countIconInFruitTab));
        InitializeDeco();
        InitializeHaving();
        ConstructMenuItem();
    }

    /// <summary>
    /// Ignored when already open. The menu is refreshed after base.Open and before OnOpen fires, so
    /// listeners see the updated state.
    /// </summary>
    public override void Open(bool animation)
    {
        if (this.IsOpen)
        {
            return;
        }

        if (!IsAnimating)
        {
            SingletonBehaviour<SoundManager>.Instance.PlaySound(openSe);
        }

        base.Open(animation);
        UpdateMenuItem();

        if (OnOpen != null)
        {
            OnOpen();
        }
    }

    private void Resume()
    {
        Resume(true);
    }

    /// <summary>
    /// Returns early when already open, unless a suspend is pending. While a suspend is still
    /// running, only resuming is set and OnDisappear calls Resume again once it completes;
    /// otherwise the menu is refreshed and the base resume starts.
    /// </summary>
    public override void Resume(bool animation)
    {
        if (IsOpen && !suspending)
        {
            return;
        }

        resuming = true;
        if (!suspending)
        {
            UpdateMenuItem();
            base.Resume(animation);
        }
    }

    /// <summary>
    /// OnClose is raised before base.Close starts the closing transition.
    /// </summary>
    public override void Close(bool animation)
    {
        if (!IsOpen)
        {
            return;
        }

        if (!IsAnimating)
        {
            SingletonBehaviour<SoundManager>.Instance.PlaySound(closeSe);
        }

        if (OnClose != null)
        {
            OnClose();
        }

        base.Close(animation);
    }

    private void Suspend()
    {
        Suspend(true);
    }

    /// <summary>
    /// Returns early when closed and no resume is running. While a resume runs, only suspending is
    /// set and OnAppear replays the suspend afterwards; otherwise the base suspend runs at once.
    /// The private overloads of Resume and Suspend both pass true for animation.
    /// </summary>
    public override void Suspend(bool animation)
    {
        if (!IsOpen && !resuming)
        {
            return;
        }

        suspending = true;
        if (!resuming)
        {
            base.Suspend(animation);
        }
    }

    /// <summary>
    /// Returns false, leaving the key unhandled, when the back button is disabled, the panel is
    /// closed or animating, or a purchase or rebirth is in progress. Otherwise any drag in progress
    /// is released before the panel closes.
    /// </summary>
    public override bool OnEscapeKeyPress(bool animation)
    {
        if (disableBackButton)
        {
            return false;
        }

        if (!IsOpen)
        {
            return false;
        }

        if (this.IsAnimating)
        {
            return false;
        }

        if (this.status != Status.Normal)
        {
            return false;
        }

        this.ReleaseDrag();
        Close(animation);
        return true;
    }

    /// <summary>
    /// Creates one ShopContent per non-null master row in each tab and wires its callbacks to this
    /// panel. Each cell is named after its display order padded to three digits, e.g. order 7
    /// becomes item007, so SortByAlphabeticDesc orders by DisplayOrder descending for orders up to
    /// 999.
    /// </summary>
    private void ConstructMenuItem()
    {
        foreach (var content in this.allContents)
        {
            foreach (var shop in content.mstShopList)
            {
                if (shop == null)
                {
                    continue;
                }

                var item = Util.InstantiateTo<ShopContent>(content.contentsGrid.gameObject, this.contentPrefab.gameObject);
                item.gameObject.name = string.Format("item{0:000}", shop.DisplayOrder);
                item.Initialize(shop);
                item.OnSelect = OnShopItemSelect;
                item.OnDragStart = OnDragStart;
                item.OnDragRelease = OnDragRelease;
                item.OnPress = OnPress;
                content.itemList.Add(item);
            }

            content.contentsGrid.onCustomSort = this.SortByAlphabeticDesc;
            // With hideInactive off, the first layout positions every cell, hidden or not; turning
            // it back on makes later Reposition calls skip the cells that UpdateMenuItem hides.
            content.contentsGrid.hideInactive = false;
            content.contentsGrid.Reposition();
            content.contentsGrid.hideInactive = true;
        }

    }

    /// <summary>
    /// The arguments are swapped to give descending order: item012 sorts before item003.
    /// </summary>
    private int SortByAlphabeticDesc(Transform a, Transform b)
    {
        return string.Compare(b.name, a.name);
    }

    /// <summary>
    /// Refreshes each tab. Cells above the player's level are hidden, and so are gift cells the
    /// player owns none of; the rest update and report whether they show a new marker. Those
    /// results are ORed per tab and across tabs into the shop-button marker, then the decoration
    /// and owned lists refresh themselves.
    /// </summary>
    public void UpdateMenuItem()
    {
        var isExistsNewItemInAllList = false;
        foreach (var content in allContents)
        {
            var isExistsNewItemInTab = false;
            foreach (var shopItem in content.itemList)
            {
                var mstShop = shopItem.mstShop;
                var isNoHaveFacility = false;
                if (shopItem.mstShop.IsGift)
                {
                    var amount = 0;
                    // For animals, the owned amount is the summed Capacity of facilities with that
                    // id: two facilities with capacity 3 and 5 give 8.
                    if (mstShop.Category == Model.MstShop.Categories.Animal)
                    {
                        var animalList = Game.User.Facilities.FindAll(f => f.mstFacilityId == mstShop.PurchasableId);
                        amount = animalList.Sum(f => f.Capacity);
                    }
                    else
                    {
                        amount = Game.User.AmountOfHavingFacility(mstShop.PurchasableId);
                    }
                    isNoHaveFacility = amount <= 0;
                }
                if (shopItem.mstShop.IconDisplayLevel > user.Level || isNoHaveFacility)
                {
                    shopItem.gameObject.SetActive(false);
                }
                else
                {
                    shopItem.gameObject.SetActive(true);
                    var isExistsNewItem = shopItem.UpdateVisual();
                    if (isExistsNewItem)
                    {
                        isExistsNewItemInTab = true;
                    }
                }
            }

            content.contentsGrid.Reposition();
            // Besides the immediate Reposition, repositionNow asks NGUI's UIGrid to lay out again
            // on its next update.
            content.contentsGrid.repositionNow = true;

            content.newIconInTab.SetActive(isExistsNewItemInTab);
            if (isExistsNewItemInTab)
            {
                isExistsNewItemInAllList = true;
            }

            // Count badges appear only while a layout edit target exists; without one, every tab's
            // badge is hidden.
            if (IngameController.Layout.EditTarget == null)
            {
                if (content.countIconInTab != null)
                {
                    content.countIconInTab.SetActive(false);
                }
            }
            else
            {
                if (content.countIconInTab == null)
                {
                    continue;
                }
                // This sums the stored stock for every non-null master row in the tab, keyed by
                // MstFacility.Id.
                var amount = content.mstShopList.Sum(i => i == null ? 0 : IngameController.Layout.EditTarget.FindStocks(i.MstFacility.Id).Count);
                if (amount > 0)
                {
                    content.countIconInTab.SetActive(true);
                    // Counts of 100 and above read 99+: 120 shows 99+ while 99 shows 99.
                    content.countIconInTab.GetComponentInChildren<UILabel>().text = amount < 100 ? amount.ToString() : "99+";
                }
                else
                {
                    content.countIconInTab.SetActive(false);
                }
            }
        }
        newIconInShopButton.SetActive(isExistsNewItemInAllList);
        IngameController.Instance.IngameUIRoot.SetActiveNewIcon(isExistsNewItemInAllList);
        IngameController.Instance.IngameUIRoot.UpdateShopTotalCountIcon();
        // UpdateMenuDecoItem overwrites the shop-button and root markers with this result ORed
        // with the decoration tab's state.
        this.UpdateMenuDecoItem(isExistsNewItemInAllList);
        this.UpdateMenuHavingItem();
    }


    /// <summary>
    /// Called when a cell is dropped on the field. For non-animals, a placeholder mock-up is
    /// created at the drop point and handed to transfer mode, and the stock count picks the flow:
    /// stored copies of that facility start a rebirth, none starts a purchase. Animals instead get
    /// a slot created by FacilityManager, and the purchase begins in its callback.
    /// </summary>
    private void OnShopItemSelect(Model.MstShop mstShop, Vector3 dropPosition)
    {
        if (mstShop.Category != Model.MstShop.Categories.Animal)
        {
            var model = IngameController.Layout.EditTarget;
            var dummyModel = FacilityModel.CreateDummyModel(mstShop.MstFacility, model);
            var mockUp = SingletonBehaviour<FacilityManager>.Instance.CreateShopMockUp(dropPosition, dummyModel);
            IngameController.Instance.StartTransfer(mockUp, this);

            var amount = 0;
            // With a layout edit target, the stock comes from that target; otherwise it comes from
            // the player's stored facilities.
            if (model != null)
            {
                amount = model.FindStocks(mstShop.PurchasableId).Count;
            }
            else
            {
                amount = Game.User.StoredFacilities.AmountOfFacility(mstShop.PurchasableId);
            }

            if (amount > 0)
            {
                BeginRebirthFacility(mockUp, mstShop);
            }
            else
            {
                BeginPurchase(mockUp, mstShop);
            }
        }
        else
        {
            SingletonBehaviour<FacilityManager>.Instance.InstantiateFacilitySlot(dropPosition, mstShop.MstFacility, (slot) =>
            {
                // The same slot is cast both to FacilitySlot and to StockSlot, so the object
                // created for an animal must be both.
                var transfer = SingletonBehaviour<FarmRoot>.Instance.Instantiate<SlotTransfer>(this.SlotTransferPrefab);

                BeginPurchase((FacilitySlot)slot, mstShop);
                transfer.Initialize((StockSlot)slot, this, mstShop, dropPosition);
            });
        }
    }

    public void OnCloseButtonClicked()
    {
        Close();
    }

    /// <summary>
    /// During the tutorial, a tab change re-evaluates the item pointer: it points at the target
    /// when that target's tab is on and is removed otherwise. Other step tags are ignored.
    /// </summary>
    public void OnTabClicked()
    {
        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            switch (SingletonBehaviour<TutorialManager>.Instance.CurrentStepGroup.EventTag)
            {
                case "BuyChicken":
                    SwitchIndicatorTabAndItem(animalToggleButton.value);
                    break;
                case "BuyBakery":
                case "BuyFeedMill":
                    SwitchIndicatorTabAndItem(amenitiesToggleButton.value);
                    break;

            }
        }
    }

    /// <summary>
    /// In the tutorial, a first appearance disables buying on every tab and decoration cell,
    /// leaving SetIndicatorToItem to enable only the target; on resume, the element-depth
    /// indicators are removed instead.
    /// </summary>
    protected override void WillAppear()
    {
        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            if (resuming)
            {
                Tutorial.IndicatorFactory.RemoveTo(Indicator.Depth.Elements);
            }
            else
            {
                foreach (var content in allContents)
                {
                    foreach (var item in content.itemList)
                    {
                        item.SetPurchaseActive(false);
                    }
                }

                foreach (var content in decoContents.itemList)
                {
                    content.SetPurchaseActive(false);
                }
            }
        }
    }

    /// <summary>
    /// The tab pointer is placed only on a fresh tutorial open. resuming is cleared before
    /// base.OnAppear, so a suspend replayed below is not deferred again.
    /// </summary>
    protected override void OnAppear()
    {
        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial && !resuming)
        {
            switch (SingletonBehaviour<TutorialManager>.Instance.CurrentStepGroup.EventTag)
            {
                case "BuyChicken":
                    Tutorial.IndicatorFactory.GenerateForUI(animalToggleButton.gameObject, new Vector2(45, 0), Indicator.Direction.Up, false, Indicator.LabelType.Tap);
                    SwitchIndicatorTabAndItem(animalToggleButton.value);
                    break;
                case "BuyBakery":
                    Tutorial.IndicatorFactory.GenerateForUI(amenitiesToggleButton.gameObject, new Vector2(45, 0), Indicator.Direction.Down, false, Indicator.LabelType.Tap);
                    SwitchIndicatorTabAndItem(amenitiesToggleButton.value);
                    break;
                case "BuyFeedMill":
                    Tutorial.IndicatorFactory.GenerateForUI(amenitiesToggleButton.gameObject, new Vector2(45, 0), Indicator.Direction.Down, false, Indicator.LabelType.Tap);
                    SwitchIndicatorTabAndItem(amenitiesToggleButton.value);
                    break;

            }
        }
        resuming = false;

        base.OnAppear();

        if (suspending)
        {
            Suspend();
        }
    }

    /// <summary>
    /// In the tutorial, a normal close removes panel-depth indicators. A suspend during a purchase
    /// or rebirth instead places a field pointer on the first poultry facility for BuyChicken or on
    /// the step target for BuyBakery; BuyFeedMill gets none here.
    /// </summary>
    protected override void WillDisappear()
    {
        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            if (this.status == Status.Normal)
            {
                Tutorial.IndicatorFactory.RemoveTo(Indicator.Depth.Panel);
            }
            else
            {
                var step = SingletonBehaviour<TutorialManager>.Instance.CurrentStepGroup;
                if (step.EventTag == "BuyChicken")
                {
                    var facility = Tutorial.Target.FindGameObject(Model.FacilityCategory.Poultry, 0);
                    Tutorial.IndicatorFactory.GenerateForField(facility, null, Indicator.Direction.Down);
                }
                else if (step.EventTag == "BuyBakery")
                {
                    Tutorial.IndicatorFactory.GenerateForField(step.Target.GetObject(), null, Indicator.Direction.Down);
                }
            }
        }
    }

    /// <summary>
    /// suspending is cleared first, so a Resume requested during the suspend and replayed here is
    /// not deferred again.
    /// </summary>
    protected override void OnDisappear()
    {
        suspending = false;

        base.OnDisappear();

        if (resuming)
        {
            Resume();
        }
    }

    private void OnDragStart(ShopContent content)
    {
        dragContent = content;
    }

    private void OnDragRelease(ShopContent content)
    {
        dragContent = null;
    }

    private void ReleaseDrag()
    {
        if (dragContent != null)
        {
            dragContent.Release();
        }
    }

    /// <summary>
    /// Swaps the tutorial pointer's label to Move while the cell is held and back to Press on
    /// release.
    /// </summary>
    private void OnPress(bool isPressed)
    {
        if (indicator == null)
        {
            return;
        }

        if (isPressed)
        {
            indicator.SetLabelText(Indicator.LabelType.Move);
        }
        else
        {
            indicator.SetLabelText(Indicator.LabelType.Press);
        }
    }

    /// <summary>
    /// Points at the target cell when the target's tab is active; otherwise removes the
    /// object-depth indicators.
    /// </summary>
    private void SwitchIndicatorTabAndItem(bool isTargetTabActive)
    {
        if (isTargetTabActive)
        {
            SetIndicatorToItem();
        }
        else
        {
            Tutorial.IndicatorFactory.RemoveTo(Indicator.Depth.Obj);
        }
    }

    /// <summary>
    /// Places the tutorial pointer on the target cell, reparents it under mainPanel with its
    /// BaseDepth set, and enables buying on that cell alone. The feed-mill step uses a different
    /// offset and a downward arrow.
    /// </summary>
    private void SetIndicatorToItem()
    {
        var item = FindContent();
        if (item != null)
        {
            if (SingletonBehaviour<TutorialManager>.Instance.CurrentStepGroup.EventTag == "BuyFeedMill")
            {
                indicator = Tutorial.IndicatorFactory.GenerateForUI(item.gameObject, new Vector2(100, 0), Indicator.Direction.Down, false, Indicator.LabelType.Press);
                Util.Reparent(mainPanel.gameObject, indicator.gameObject);
                indicator.BaseDepth = 100;
            }
            else
            {
                indicator = Tutorial.IndicatorFactory.GenerateForUI(item.gameObject, new Vector2(100, -48), Indicator.Direction.Up, false, Indicator.LabelType.Press);
                Util.Reparent(mainPanel.gameObject, indicator.gameObject);
                indicator.BaseDepth = 100;
            }
            item.SetPurchaseActive(true);
        }
    }

    /// <summary>
    /// Scans tabs in allContents order and returns the first cell matching the step: any animal row
    /// for BuyChicken, or the bakery or feed-mill category. Returns null when nothing matches or
    /// the tag is not one of these.
    /// </summary>
    private ShopContent FindContent()
    {
        foreach (var content in allContents)
        {
            var target = content.itemList.Find(c =>
            {
                switch (SingletonBehaviour<TutorialManager>.Instance.CurrentStepGroup.EventTag)
                {
                    case "BuyChicken":
                        return c.mstShop.Category == Model.MstShop.Categories.Animal;
                    case "BuyBakery":
                        return c.mstFacility.Category == Model.FacilityCategory.Bakery;
                    case "BuyFeedMill":
                        return c.mstFacility.Category == Model.FacilityCategory.FeedMill;
                }
                return false;
            });

            if (target != null)
            {
                return target;
            }
        }

        return null;
    }
    #endregion

    #region Methods - Decoration
    [SerializeField]
    [Header("ShopDeco")]
    private UIRollScrollView decoScrollView;

    [SerializeField]
    private GameObject newIconInObjectTab;

    [SerializeField]
    DecoCategorySelector decoCategorySelector;

    [SerializeField]
    private UILabel emptyLabel;

    DecoContents decoContents;

    /// <summary>
    /// Decoration rows visible in the current category after IsShowedItem; the decoration scroll
    /// view's indices map onto this list.
    /// </summary>
    List<Model.MstShop> showMstShops;

    /// <summary>
    /// Category selection before the visibility filter is applied.
    /// </summary>
    List<Model.MstShop> _currentCategoryMstShops;

    /// <summary>
    /// Selected decoration category; it starts at the enum's default value and persists across
    /// refreshes.
    /// </summary>
    DecoCategorySelector.Category _category;

    /// <summary>
    /// Sorts decoration rows by DisplayOrder descending: comparing 5 with 2 returns 2 - 5 = -3, so
    /// 5 comes first. The selector is initialized with the current category, then the visible list
    /// is computed before the cells are built.
    /// </summary>
    private void InitializeDeco()
    {
        var model = Model.MstShop.CollectDecoration();
        model.Sort((a, b) =>
        {
            return b.DisplayOrder - a.DisplayOrder;
        });

        this.decoContents = new DecoContents(model, this.newIconInObjectTab);

        decoCategorySelector.Initialize(_category, OnSelectDecoCategory);
        SetShowList(_category);

        GenerateMenuDecoItem();
        this.SetActiveItemEmptyLabel();
    }

    /// <summary>
    /// The scroll view returns a pool of recycled cells that can outnumber the visible rows. Every
    /// cell gets callbacks, but only the first showMstShops.Count are bound to a row; recycled
    /// cells are rebound later through OnCirculateDecoItem.
    /// </summary>
    private void GenerateMenuDecoItem()
    {
        var decos = decoScrollView.Initialize(this.showMstShops.Count, this.contentPrefab.gameObject, 6);
        decoScrollView.onUpdateItem = OnCirculateDecoItem;

        for (int index = 0; index < decos.Count; index++)
        {
            var item = decos[index].GetComponent<ShopContent>();
            item.OnSelect = OnShopItemSelect;
            item.OnDragStart = OnDragStart;
            item.OnDragRelease = OnDragRelease;
            decoContents.itemList.Add(item);

            if (index < this.showMstShops.Count)
            {
                var shopModel = showMstShops[index];
                item.Initialize(shopModel);
            }
        }
    }

    /// <summary>
    /// Refreshes every decoration cell and sets the markers, then re-filters the list. The scroll
    /// view is reset only when the number of visible rows changed since the last filtering.
    /// </summary>
    private void UpdateMenuDecoItem(bool isExistsNewItemInAllList)
    {
        var isExistsNewIcon = ShopStorage.ShouldShowNewIconExists(this.decoContents.mstShopList);
        foreach (var content in decoContents.itemList)
        {
            content.UpdateVisual();
        }
        this.decoContents.newIconInTab.SetActive(isExistsNewIcon);
        newIconInShopButton.SetActive((isExistsNewItemInAllList ? true : isExistsNewIcon));
        IngameController.Instance.IngameUIRoot.SetActiveNewIcon((isExistsNewItemInAllList ? true : isExistsNewIcon));

        var count = showMstShops.Count;
        SetShowList(_category);
        if (showMstShops.Count != count)
        {
            this.ResetDecoScrollView();
        }

        this.SetActiveItemEmptyLabel();
    }

    private void ResetDecoScrollView()
    {
        this.decoScrollView.ResetView(this.showMstShops.Count);

        for (int index = 0; index < this.decoContents.itemList.Count; index++)
        {
            if (index < this.showMstShops.Count)
            {
                var shopModel = showMstShops[index];
                var item = this.decoContents.itemList[index];
                item.Initialize(shopModel);
                item.UpdateVisual();
            }
        }
    }

    /// <summary>
    /// Filters decoration rows by category, then by IsShowedItem. Crystal and Money evaluate each
    /// row's price rule against how many of it the player owns, and CategoryMin takes every row. A
    /// category not listed here leaves the previous selection in place.
    /// </summary>
    private void SetShowList(DecoCategorySelector.Category category)
    {
        var list = this.decoContents.mstShopList;

        switch (category)
        {
            case DecoCategorySelector.Category.Fence:
                _currentCategoryMstShops = list.FindAll((m) => Model.MstShop.SubCategories.Fence == m.SubCategory);
                break;
            case DecoCategorySelector.Category.Flower:
                _currentCategoryMstShops = list.FindAll((m) => Model.MstShop.SubCategories.Flower == m.SubCategory);
                break;
            case DecoCategorySelector.Category.Road:
                _currentCategoryMstShops = list.FindAll((m) => Model.MstShop.SubCategories.Road == m.SubCategory);
                break;
            case DecoCategorySelector.Category.Crystal:
                _currentCategoryMstShops = list.FindAll((m) => m.IsCrystalOnly(Game.User.AmountOfHavingFacility(m.PurchasableId)));
                break;
            case DecoCategorySelector.Category.Money:
                _currentCategoryMstShops = list.FindAll((m) => m.Price(Game.User.AmountOfHavingFacility(m.PurchasableId)) > 0);
                break;
            case DecoCategorySelector.Category.Action:
                _currentCategoryMstShops = list.FindAll((m) => m.Playable);
                break;
            case DecoCategorySelector.Category.CategoryMin:
                _currentCategoryMstShops = this.decoContents.mstShopList;
                break;
            case DecoCategorySelector.Category.Present:
                _currentCategoryMstShops = list.FindAll(m => m.IsGift);
                break;
            case DecoCategorySelector.Category.Trophy:
                _currentCategoryMstShops = list.FindAll(m => Model.MstShop.SubCategories.Trophy == m.SubCategory);
                break;
            // NOTE 推奨
            case DecoCategorySelector.Category.Recommend:
                _currentCategoryMstShops = list.FindAll(m => m.IsRecommendation);
                break;

        }

        this.showMstShops = _currentCategoryMstShops.FindAll(IsShowedItem);
    }

    /// <summary>
    /// Owned items are always listed, unowned gifts never are, and other unowned items are listed
    /// only while IsAvailable holds.
    /// </summary>
    private bool IsShowedItem(Model.MstShop mstShop)
    {
        var amount = 0;
        amount = Game.User.AmountOfHavingFacility(mstShop.PurchasableId);
        if (amount > 0)
        {
            // INFO 持ってるなら表示
            return true;
        }

        if (mstShop.IsGift)
        {
            return false;
        }
        return mstShop.IsAvailable();
    }

    private void SetActiveItemEmptyLabel()
    {
        if (this.showMstShops.Count == 0)
        {
            this.emptyLabel.gameObject.SetActive(true);
        }
        else
        {
            this.emptyLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Rebinds a recycled cell to the row at its new index; an index past the visible list leaves
    /// the cell unchanged.
    /// </summary>
    private void OnCirculateDecoItem(int itemNumber, GameObject item)
    {
        var shopModel = item.GetComponent<ShopContent>();
        if (itemNumber < this.showMstShops.Count)
        {
            shopModel.Initialize(showMstShops[itemNumber]);
            shopModel.UpdateVisual();
        }
    }

    /// <summary>
    /// A category switch always resets the scroll view, unlike UpdateMenuDecoItem, which resets it
    /// only when the count changes.
    /// </summary>
    private void OnSelectDecoCategory(DecoCategorySelector.Category category)
    {
        _category = category;
        SetShowList(category);
        ResetDecoScrollView();
        this.SetActiveItemEmptyLabel();
    }
    #endregion

    #region Methods - Having
    [SerializeField]
    [Header("ShopHaving")]
    private Prefab shopCatalogContentPrefab;

    [SerializeField]
    private UIRollScrollView havingDetailScrollView;

    [SerializeField]
    private UIMultiColumnRollScrollView havingCatalogScrollView;

    [SerializeField]
    private UIToggle detailToggle;

    [SerializeField]
    private UIToggle catalogToggle;

    [SerializeField]
    private GameObject detailScrollContent;

    [SerializeField]
    private GameObject catalogScrollContent;

    [SerializeField]
    private UILabel havingEmptyLabel;

    [SerializeField]
    private GameObject newIconInHavingTab;

    /// <summary>
    /// Owned decoration rows in ShopDecorator's current sort order; both the detail view and the
    /// catalog view index into this list.
    /// </summary>
    List<Model.MstShop> havingDecoList;

    List<ShopContent> havingItemDetailContents = new List<ShopContent>();

    /// <summary>
    /// Both containers are switched on before the two scroll views are built;
    /// SetActiveHavingItemEmptyLabel then leaves only the container the toggles select. The toggles
    /// restore the view mode stored in ShopDecorator.sortInfo.
    /// </summary>
    private void InitializeHaving()
    {
        var model = Model.MstShop.CollectDecoration();
        model.Sort((a, b) =>
        {
            return b.DisplayOrder - a.DisplayOrder;
        });

        this.havingDecoList = ShopDecorator.GetSortedList();
        this.detailScrollContent.SetActive(true);
        this.catalogScrollContent.SetActive(true);
        this.InitializeDetailScrollView();
        this.InitializeCatalogScrollView();

        this.detailToggle.value = ShopDecorator.sortInfo.isDetailScroll;
        this.catalogToggle.value = !ShopDecorator.sortInfo.isDetailScroll;

        this.SetActiveHavingItemEmptyLabel();
    }

    /// <summary>
    /// Same pooling as the decoration list: every pooled cell gets callbacks, and only those within
    /// havingDecoList are bound to a row.
    /// </summary>
    private void InitializeDetailScrollView()
    {
        var haves = this.havingDetailScrollView.Initialize(this.havingDecoList.Count, this.contentPrefab.gameObject, 6);
        this.havingDetailScrollView.onUpdateItem = this.InitForDetailItemAtIndex;

        for (int index = 0; index < haves.Count; index++)
        {
            var item = haves[index].GetComponent<ShopContent>();
            item.OnSelect = OnShopItemSelect;
            item.OnDragStart = OnDragStart;
            item.OnDragRelease = OnDragRelease;
            this.havingItemDetailContents.Add(item);

            if (index < this.havingDecoList.Count)
            {
                var shopModel = this.havingDecoList[index];
                item.Initialize(shopModel);
            }
        }
    }

    private void InitForDetailItemAtIndex(int itemNumber, GameObject item)
    {
        var shopModel = item.GetComponent<ShopContent>();
        if (itemNumber < this.havingDecoList.Count)
        {
            shopModel.Initialize(this.havingDecoList[itemNumber]);
            shopModel.UpdateVisual();
        }
    }

    private void ResetHavingDetailScrollView(bool isReset)
    {
        if (isReset)
        {
            this.havingDetailScrollView.Reload(this.havingDecoList.Count);
        }

        this.havingDetailScrollView.UpdateCurrentItems();
    }

    /// <summary>
    /// An empty GameObject serves as the cell template and is destroyed right after. Each pooled
    /// cell then gets a ShopContent instantiated under it; cells past the list end get that content
    /// but no row or callbacks until InitForCatalogItemAtIndex binds them.
    /// </summary>
    private void InitializeCatalogScrollView()
    {
        var item = new GameObject();
        var items = this.havingCatalogScrollView.Initialize(this.havingDecoList.Count, item, 30);
        Destroy(item);

        for (int i = 0; i < items.Count; i++)
        {
            var c = this.shopCatalogContentPrefab.InstantiateTo<ShopContent>(items[i].transform);
            if (this.havingDecoList.Count <= i)
            {
                continue;
            }

            c.Initialize(this.havingDecoList[i]);
            c.UpdateVisual();
            c.OnSelect = OnShopItemSelect;
            c.OnDragStart = OnDragStart;
            c.OnDragRelease = OnDragRelease;
        }

        this.havingCatalogScrollView.onUpdateItem = InitForCatalogItemAtIndex;
    }

    /// <summary>
    /// Cell i shows row startIndex + i: with startIndex 30, the third cell binds row 32. Callbacks
    /// are reassigned on each rebind.
    /// </summary>
    private void InitForCatalogItemAtIndex(int startIndex, List<Transform> objs)
    {
        for (int i = 0; i < objs.Count; i++)
        {
            int index = startIndex + i;
            if (this.havingDecoList.Count <= index)
            {
                continue;
            }

            var c = objs[i].GetComponentInChildren<ShopContent>();
            c.Initialize(this.havingDecoList[index]);
            c.UpdateVisual();
            c.OnSelect = OnShopItemSelect;
            c.OnDragStart = OnDragStart;
            c.OnDragRelease = OnDragRelease;
        }
    }

    /// <summary>
    /// RollCount gives the row index of the first pooled cell. The lookup includes inactive
    /// children, so hidden cells are rebound too.
    /// </summary>
    private void ResetHavingCatalogScrollView(bool isReset)
    {
        if (isReset)
        {
            this.havingCatalogScrollView.ResetView(this.havingDecoList.Count, true);
        }

        for (int i = 0; i < havingCatalogScrollView.Objects.Count; i++)
        {
            int index = havingCatalogScrollView.RollCount + i;
            if (this.havingDecoList.Count <= index)
            {
                continue;
            }

            var c = havingCatalogScrollView.Objects[i].GetComponentInChildren<ShopContent>(true);
            c.Initialize(this.havingDecoList[index]);
            c.UpdateVisual();
            c.OnSelect = OnShopItemSelect;
            c.OnDragStart = OnDragStart;
            c.OnDragRelease = OnDragRelease;
        }
    }

    /// <summary>
    /// Refetches the sorted owned list. The views reload only when its size changed, but the cells
    /// in both views are rebound either way, which picks up a new sort order.
    /// </summary>
    private void UpdateMenuHavingItem()
    {
        var count = this.havingDecoList.Count;
        this.havingDecoList = ShopDecorator.GetSortedList();
        this.ResetHavingDetailScrollView(count != this.havingDecoList.Count);
        this.ResetHavingCatalogScrollView(count != this.havingDecoList.Count);
        this.SetActiveHavingItemEmptyLabel();

        var isExistsNewIcon = ShopStorage.ShouldShowNewIconExists(this.havingDecoList);
        this.newIconInHavingTab.SetActive(isExistsNewIcon);
    }

    /// <summary>
    /// With nothing owned, both views are hidden and the empty label shows; otherwise each view's
    /// visibility follows its toggle.
    /// </summary>
    private void SetActiveHavingItemEmptyLabel()
    {
        if (this.havingDecoList.Count == 0)
        {
            this.havingEmptyLabel.gameObject.SetActive(true);
            this.detailScrollContent.SetActive(false);
            this.catalogScrollContent.SetActive(false);
        }
        else
        {
            this.havingEmptyLabel.gameObject.SetActive(false);
            this.detailScrollContent.SetActive(this.detailToggle.value);
            this.catalogScrollContent.SetActive(this.catalogToggle.value);
        }
    }

    /// <summary>
    /// The stored mode changes only when the detail toggle ended up on. Both toggles are then set
    /// from the stored mode, so exactly one of them is on.
    /// </summary>
    public void OnDetailButton()
    {
        if (this.detailToggle.value)
        {
            ShopDecorator.sortInfo.isDetailScroll = true;
        }

        this.detailToggle.value = ShopDecorator.sortInfo.isDetailScroll;
        this.catalogToggle.value = !ShopDecorator.sortInfo.isDetailScroll;
        UpdateMenuHavingItem();
    }

    public void OnCatalogButton()
    {
        if (this.catalogToggle.value)
        {
            ShopDecorator.sortInfo.isDetailScroll = false;
        }

        this.detailToggle.value = ShopDecorator.sortInfo.isDetailScroll;
        this.catalogToggle.value = !ShopDecorator.sortInfo.isDetailScroll;
        this.UpdateMenuHavingItem();
    }

    /// <summary>
    /// The navigation controller is created on first use. Choosing in the sort window replaces the
    /// shared sort settings and refreshes the owned list.
    /// </summary>
    public void OnSortButton()
    {
        if (this.localNavigation == null)
        {
            this.localNavigation = new NavigationController(this, NavigationController.NavigationType.Stack);
        }
        var sortWindow = SingletonBehaviour<UIManager>.Instance.GenerateUI<DecoSortWindow>();
        localNavigation.BaseUI.AddChild(sortWindow, true);
        localNavigation.PushUI(sortWindow, true);
        sortWindow.Initialize(ShopDecorator.sortInfo);
        sortWindow.onDecision = (info) =>
        {
            ShopDecorator.sortInfo = info;
            this.UpdateMenuHavingItem();
        };
    }
    #endregion

    #region Methods - Logic

    /// <summary>
    /// Result of BuyFacility: the placed facility and whether crystals paid for it.
    /// </summary>
    public struct BuyInfo
    {
        public FacilityBase facility;
        public bool usedCrystal;
    }

    /// <summary>
    /// Placeholder and master row of the purchase under way. BeginPurchase sets it and EndPurchase
    /// clears it, so the buy methods need a preceding BeginPurchase.
    /// </summary>
    private ShopReserveBuyItem reserveBuyItem;

    /// <summary>
    /// Placeholder and row of a rebirth; set by BeginRebirthFacility and cleared by
    /// EndRebirthFacility.
    /// </summary>
    private FacilityBase rebirthFacility;

    private Model.MstShop rebirthMstShop;

    private UseDiamondWindow useDiamondWindow;

    /// <summary>
    /// Enters Purchase status and suspends the panel while the player places the placeholder.
    /// </summary>
    private void BeginPurchase(FieldObject fo, Model.MstShop mstShop)
    {
        status = Status.Purchase;
        reserveBuyItem = new ShopReserveBuyItem(fo, mstShop);

        this.Suspend();
    }

    /// <summary>
    /// Pays, then instantiates the real facility at the placeholder's position; rows that are not
    /// Playable are passed as restores. The BuyInfo from GenerateFacility is captured into info and
    /// resolved once the payment chain completes, and a cancel rejects.
    /// </summary>
    public UniPromise.Promise<BuyInfo> BuyFacility(bool editMode)
    {
        var d = new Deferred<BuyInfo>();
        var dummy = (FacilityBase)reserveBuyItem.ReserveObj;
        var isRestore = !reserveBuyItem.MstShop.Playable;

        var info = new BuyInfo();
        this.BuyInternal((usedCrystal) => this.GenerateFacility(dummy, isRestore, usedCrystal, editMode).Done(i => info = i).AsUnit())
            .Done(_ => d.Resolve(info))
            .Fail(e => d.Reject(e))
            .AddTo(this);
        return d;
    }

    public UniPromise.Promise<Unit> BuyAnimal(StockFarmFacility targetStockFarm)
    {
        // The placeholder position is read now because ExcuteBuy removes the placeholder before
        // the payment finishes.
        var pos = this.reserveBuyItem.ReserveObj.transform.position;
        return this.BuyInternal((usedCrystal) => this.GenerateSlot(targetStockFarm, pos, usedCrystal));
    }

    /// <summary>
    /// Resolves when FacilityManager reports the placed facility; the edit window is shown only
    /// outside edit mode.
    /// </summary>
    private UniPromise.Promise<BuyInfo> GenerateFacility(FacilityBase dummy, bool isRestore, bool usedCrystal, bool editMode)
    {
        var isShowEditWindow = !(editMode);
        var deferred = new Deferred<BuyInfo>();
        SingletonBehaviour<FacilityManager>.Instance.InstantiateFacility(dummy.transform.position, dummy.Model, applyFacility =>
        {
            BuyInfo info;
            info.facility = applyFacility;
            info.usedCrystal = usedCrystal;

            deferred.Resolve(info);
        }, isShowEditWindow, isRestore, false);

        return deferred;
    }

    private UniPromise.Promise<Unit> GenerateSlot(StockFarmFacility stockFarm, Vector3 pos, bool usedCrystal)
    {
        var deferred = new Deferred<Unit>();
        stockFarm.PurchaseAnimal(pos, usedCrystal, () => deferred.Resolve(Unit.Default));
        return deferred;
    }

    /// <summary>
    /// An expired row cancels at once. Otherwise the row's currency is checked: crystal-only rows
    /// go through TryConsumeCrystal and money rows deduct money, and in both cases the charge is
    /// applied only after generateMethod's promise resolves. Lacking funds opens UseDiamondWindow
    /// offering the crystal price instead. Cancel paths reject the returned promise through
    /// BuyCancel.
    /// </summary>
    private UniPromise.Promise<Unit> BuyInternal(System.Func<bool, UniPromise.Promise<Unit>> generateMethod)
    {
        var isEnough = false;
        if (!reserveBuyItem.MstShop.IsAvailable())
        {
            SingletonBehaviour<PopupMessageNotifier>.Instance.NoticeMessage(Localization.Get("Shop.Buy.LimitedTimeOver"), reserveBuyItem.ReserveObj.transform.position);
            return this.BuyCancel();
        }
        if (reserveBuyItem.IsCrystalOnly)
        {
            isEnough = user.IsEnoughCrystal(reserveBuyItem.Crystal);
        }
        else
        {
            isEnough = user.IsEnoughMoney(reserveBuyItem.Money);
        }

        // The icon position is taken now because ExcuteBuy removes the placeholder, while the
        // payment callbacks run later.
        var iconPos = SingletonBehaviour<IconLauncher>.Instance.WorldToUIPoint(reserveBuyItem.ReserveObj.transform);
        var deferred = new Deferred<Unit>();
        if (isEnough)
        {
            if (reserveBuyItem.IsCrystalOnly)
            {
                var needCrystal = reserveBuyItem.Crystal;
                SingletonBehaviour<GameController>.Instance.TryConsumeCrystal(needCrystal, (applyMethod) =>
                {
                    this.ExcuteBuy(() => generateMethod(true))
                        .Done(_ => applyMethod(needCrystal, iconPos))
                        .Done(deferred.Resolve)
                        .AddTo(this);
                }, () =>
                {
                    this.BuyCancel().Fail(deferred.Reject);
                });
            }
            else
            {
                var money = reserveBuyItem.Money;
                this.ExcuteBuy(() => generateMethod(false))
                    .Done(_ =>
                    {
                        // Money comes off only after generation finishes: a price of 300 with 1000
                        // held leaves 700 and launches a -300 falling-money icon.
                        user.Money -= money;
                        SingletonBehaviour<IconLauncher>.Instance.CreateFallMoneyIcon(iconPos, -money);
                    })
                    .Done(deferred.Resolve)
                    .AddTo(this);
            }
        }
        else
        {
            SingletonBehaviour<SoundManager>.Instance.PlaySound(buyNgSe);
            var noticeMessage = String.Empty;
            if (reserveBuyItem.IsCrystalOnly)
            {
                noticeMessage = Localization.Get("Shop.UseDiamondWindow.DecoNoticeMessage");
            }
            else
            {
                noticeMessage = Localization.Get("Shop.UseDiamondWindow.NoticeMessage");
            }

            var needCrystal = reserveBuyItem.Crystal;
            this.useDiamondWindow = UseDiamondWindow.Generate(
                Localization.Get("Shop.UseDiamondWindow.Message"),
                needCrystal,
                Localization.Get("Shop.UseDiamondWindow.OK"),
                Localization.Get("Shop.UseDiamondWindow.Cancel"),
                noticeMessage
            );
            this.useDiamondWindow.onUseCrystal = (applyMethod) =>
            {
                this.ExcuteBuy(() => generateMethod(true))
                    .Done(_ => applyMethod(needCrystal, iconPos))
                    .Done(deferred.Resolve)
                    .AddTo(this);
            };
            this.useDiamondWindow.onCancel = _ =>
            {
                this.BuyCancel().Fail(deferred.Reject);
            };

        }

        return deferred;
    }

    /// <summary>
    /// generateMethod runs before EndPurchase, so it reads the placeholder's position and model
    /// while they still exist. EndPurchase then removes the placeholder and returns status to
    /// Normal without waiting for generation to finish.
    /// </summary>
    private UniPromise.Promise<Unit> ExcuteBuy(System.Func<UniPromise.Promise<Unit>> generateMethod)
    {
        ShopStorage.HideNewIcon(reserveBuyItem.MstShop);

        var deferred = new Deferred<Unit>();

        generateMethod().Done(_ =>
        {
            deferred.Resolve(Unit.Default);
        }).AddTo(this);

        EndPurchase();
        return deferred;
    }

    /// <summary>
    /// Every path returns a rejected promise. An active purchase is ended and the panel resumed,
    /// with a CancelException as the reason; with no purchase active the reason is a plain
    /// Exception, so callers can tell a user cancel from a misuse.
    /// </summary>
    public UniPromise.Promise<Unit> BuyCancel()
    {
        if (this.status != Status.Purchase)
        {
            return new RejectedPromise<Unit>(new Exception("非購入操作なのにBuyCancelが呼ばれました"));
        }

        EndPurchase();
        Resume();

        return new RejectedPromise<Unit>(new CancelException());
    }

    /// <summary>
    /// Facility placeholders go through Remove; other objects, such as animal slots, are destroyed
    /// directly. Needs a non-null reserveBuyItem. Passing false keeps status at Purchase, as the
    /// bulk buy methods do.
    /// </summary>
    private void EndPurchase(bool isStatusChange = true)
    {
        if (reserveBuyItem.ReserveObj is FacilityBase)
        {
            var facility = reserveBuyItem.ReserveObj as FacilityBase;
            facility.Remove();
        }
        else
        {
            Destroy(reserveBuyItem.ReserveObj.gameObject);
        }
        reserveBuyItem = null;
        if (isStatusChange)
        {
            status = Status.Normal;
        }
    }

    /// <summary>
    /// In the tutorial, the panel closes without animation and refreshes; otherwise it resumes.
    /// </summary>
    public void OnPurchaseCompleted()
    {
        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            if (OnClose != null)
            {
                OnClose();
            }
            Close(false);
            UpdateMenuItem();
        }
        else
        {
            Resume();
        }
    }

    private void BeginRebirthFacility(FacilityBase facility, Model.MstShop mstShop)
    {
        status = Status.Rebirth;
        rebirthFacility = facility;
        rebirthMstShop = mstShop;

        Suspend();
    }

    /// <summary>
    /// Removes the placeholder, resumes the panel and rejects with CancelException, as BuyCancel
    /// does.
    /// </summary>
    public UniPromise.Promise<Unit> CancelRebirthFacility()
    {
        EndRebirthFacility();
        Resume();
        return new RejectedPromise<Unit>(new CancelException());
    }

    /// <summary>
    /// The placeholder is copied to a local because EndRebirthFacility clears the field inside the
    /// callback. A decoration also loses its new marker once placed.
    /// </summary>
    public UniPromise.Promise<FacilityBase> RebirthFacility(bool editMode)
    {
        var isShowEditWindow = !(editMode);
        var deferred = new UniPromise.Deferred<FacilityBase>();
        var facility = rebirthFacility;
        SingletonBehaviour<FacilityManager>.Instance.InstantiateFacility(facility.transform.position, facility.Model, applyFacility =>
        {
            if (applyFacility.MstData.IsDecoration)
            {
                ShopStorage.HideNewIcon(rebirthMstShop);
            }

            EndRebirthFacility();

            deferred.Resolve(applyFacility);
        }, isShowEditWindow, false);

        return deferred;
    }

    /// <summary>
    /// Needs a non-null rebirthFacility; the placeholder is removed and status returns to Normal.
    /// </summary>
    private void EndRebirthFacility()
    {
        rebirthFacility.Remove();
        rebirthMstShop = null;
        rebirthFacility = null;
        status = Status.Normal;
    }

    public void OnRebirthCompleted()
    {
        Resume();
    }

    /// <summary>
    /// Rejection reason that marks a user cancel, so it can be told apart from other failures.
    /// </summary>
    public class CancelException : Exception
    {
    }

    #endregion

    #region Methods - Bulk

    /// <summary>
    /// すでに所持している施設を一括で設置
    /// </summary>
    public UniPromise.Promise<List<FacilityModel>> BulkSet(int mstFacilityId, List<FacilityBase> facilities)
    {
        // Maps each facility to its model before handing the list to FacilityModel.
        var models = facilities.Select(f => f.Model).ToList();
        return FacilityModel.BulkSet(mstFacilityId, models);
    }

    /// <summary>
    /// 施設を一括で購入した後、一括で設置
    /// </summary>
    public UniPromise.Promise<List<FacilityModel>> BulkBuyAndSet(int mstFacilityId, List<FacilityBase> facilities, bool isCrystal, bool isBuyOnly)
    {
        // With isBuyOnly, the purchase placeholder is removed while status stays Purchase.
        if (isBuyOnly)
        {
            EndPurchase(false);
        }

        var models = facilities.Select(f => f.Model).ToList();
        return FacilityModel.BulkBuyAndSet(mstFacilityId, models, isCrystal);
    }

    /// <summary>
    /// 施設を所持数を気にせず一括で購入
    /// (詰め込みモードなどで購入した施設をいくつもストックしておきたいとき用)
    /// </summary>
    public UniPromise.Promise<List<FacilityModel>> BulkBuy(int mstFacilityId, List<FacilityBase> facilities, bool isCrystal, bool isBuyOnly)
    {
        // With isBuyOnly, the placeholder is removed as in BulkBuyAndSet, leaving status
        // unchanged.
        if (isBuyOnly)
        {
            EndPurchase(false);
        }

        var models = facilities.Select(f => f.Model).ToList();
        return FacilityModel.BulkBuy(mstFacilityId, models, isCrystal);
    }
    #endregion

    #region Methods - RB_OP

    /// <summary>
    /// Forces Normal without touching reserveBuyItem or the rebirth fields.
    /// </summary>
    public void ResetStatus()
    {
        status = Status.Normal;
    }

    #endregion

    #region Structs

    public enum Status
    {
        Normal,
        Purchase,
        Rebirth
    }

    #endregion

    /// <summary>
    /// One tab: its master rows, its grid, the cells ConstructMenuItem creates, and its badges.
    /// countIconInTab is null for a tab without a count.
    /// </summary>
    protected class Contents
    {
        public List<Model.MstShop> mstShopList;
        public UIGrid contentsGrid;
        public List<ShopContent> itemList;
        public GameObject newIconInTab;
        public GameObject countIconInTab;

        public Contents(List<Model.MstShop> pList, UIGrid grid, GameObject newIcon, GameObject countIcon = null)
        {
            itemList = new List<ShopContent>();
            mstShopList = pList;
            contentsGrid = grid;
            newIconInTab = newIcon;
            countIconInTab = countIcon;
        }
    }

    /// <summary>
    /// Decoration rows together with the decoration scroll view's pooled cells; itemList holds pool
    /// cells, not one cell per row.
    /// </summary>
    private class DecoContents
    {
        public List<Model.MstShop> mstShopList;
        public List<ShopContent> itemList;
        public GameObject newIconInTab;

        public DecoContents(List<Model.MstShop> pList, GameObject newIcon)
        {
            itemList = new List<ShopContent>();
            mstShopList = pList;
            newIconInTab = newIcon;
        }
    }
}
