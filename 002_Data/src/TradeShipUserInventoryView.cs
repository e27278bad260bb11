/*
 * Shows the user's inventory in barn, silo, costume and deco tabs as a scrolling list of elements
 * that can be picked for trade staging. Initialize clones the user's items, costumes and stored
 * facilities, and every count shown is read from these clones. Add and Remove adjust the clones by
 * one unit. Each tab's list is built lazily on first activation and rebuilt when an amount reaches
 * 1 after Add or 0 after Remove, because only then does an entry appear or disappear. RefleshView
 * switches to the tab that holds currentSelect, scrolls to it and refreshes the shown elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using UnityEngine;

public class TradeShipUserInventoryView : MonoBehaviour
{
    /// <summary>
    /// Records which tab's list the scroll view currently holds; each Activate method compares
    /// against it to decide whether the scroll view must be reinitialized.
    /// </summary>
    private enum CurrentTab
    {
        None,
        Barn,
        Silo,
        Costume,
        Facilities,
        Deco
    }

    [SerializeField] private Prefab productElementPrefab;
    [SerializeField] private UIMultiColumnRollScrollView productScrollView;

    [SerializeField] private GameObject itemBar;
    [SerializeField] private UILabel itemBarTitleLabel;
    [SerializeField] private UILabel itemCountLabel;

    [SerializeField] private GameObject itemBarTitleOnly;
    [SerializeField] private UILabel itemBarTitleOnlyLabel;

    [SerializeField] private SliderAnimation itemBarSlider;

    [SerializeField] private UIToggle barnButton;
    [SerializeField] private UIToggle siloButton;
    [SerializeField] private UIToggle costumeButton;
    [SerializeField] private UIToggle facilityButton;
    [SerializeField] private UIToggle decoButton;

    /// <summary>
    /// Passed to the scroll view as its display count whenever it is reinitialized.
    /// </summary>
    [SerializeField] private int scrollViewDispCount = 12;

    /// <summary>
    /// Clones taken in SetupCopyCollection; Count and the item bar read these, not Game.User.
    /// </summary>
    private ItemCollection userItemsCopy;
    private CostumeItemCollection userCostumeCopy;
    private StoredFacilityCollection userFacilitiesCopy;

    /// <summary>
    /// Per-tab lists; null means the tab has not been activated yet.
    /// </summary>
    private List<TradeShipStagingProductContainerModel> barnProducts;
    private List<TradeShipStagingProductContainerModel> siloProducts;
    private List<TradeShipStagingProductContainerModel> costumeProducts;
    private List<TradeShipStagingProductContainerModel> decoProducts;

    /// <summary>
    /// The staged product to highlight; it is matched by content in IsCurrentSelect.
    /// </summary>
    private TradeShipStagingProductContainerModel currentSelect;
    private Action<TradeShipStagingProductContainerModel> onSelect;

    /// <summary>
    /// The list the scroll view indexes into from InitElementAtIndex; it must match the count given
    /// to productScrollView.Initialize.
    /// </summary>
    private List<TradeShipStagingProductContainerModel> currentContainers;
    private CurrentTab currentTab;

    public void Initialize(Action<TradeShipStagingProductContainerModel> onSelect)
    {
        //初期化時にTab情報をNoneとしておかないと、currentTab != TradeShipUserInventoryView.CurrentTab.OOO で、Noneでは無い状態となり、
        //productScrollView.Initializeが呼ばれないためバグになる。
        currentTab = CurrentTab.None;
        this.onSelect = onSelect;

        //ConfigのFalse/True設定、ボタン表示に関係なく設定しておく
        facilityButton.GetComponent<UIButton>().isEnabled = false;

        // The clones must exist before OnSelectBarnTab, which builds the barn list from
        // userItemsCopy.
        SetupCopyCollection();
        OnSelectBarnTab();
    }

    private void SetupCopyCollection()
    {
        userItemsCopy = Game.User.Items.Clone();
        userCostumeCopy = Game.User.Costumes.Clone();
        userFacilitiesCopy = Game.User.StoredFacilities.Clone();
    }

    private void ActivateBarnTab()
    {
        if (barnProducts == null)
        {
            barnProducts = CreateItemProducts(userItemsCopy.BarnItems());
        }

        // The scroll view is rebuilt only when switching tabs, so reselecting the same tab keeps
        // its scroll position.
        if (currentTab != CurrentTab.Barn)
        {
            SetupProductScrollView(barnProducts);
        }

        // The bar is refreshed on every activation, even for the same tab, so counts changed by
        // Add and Remove show up. The count comes from the clone and the capacity from live
        // facilities. Example: 30 items and capacity 50 give a slider value of 0.6 and the label
        // 30/50.
        SetItemBar(Localization.Get("TradeShipUserInventoryView.Bar.Barn"), userItemsCopy.BarnCount(),
            Game.User.Facilities.Barn.Capacity);

        currentTab = CurrentTab.Barn;
    }

    private void ActivateSiloTab()
    {
        if (siloProducts == null)
        {
            siloProducts = CreateItemProducts(userItemsCopy.SiloItems());
        }

        if (currentTab != CurrentTab.Silo)
        {
            SetupProductScrollView(siloProducts);
        }

        SetItemBar(Localization.Get("TradeShipUserInventoryView.Bar.Silo"), userItemsCopy.SiloCount(),
            Game.User.Facilities.Silo.Capacity);

        currentTab = CurrentTab.Silo;
    }

    private void ActivateCostumeTab()
    {
        if (costumeProducts == null)
        {
            costumeProducts = CreateCostumeProducts(userCostumeCopy);
        }

        if (currentTab != CurrentTab.Costume)
        {
            SetupProductScrollView(costumeProducts);
        }

        SetItemBar(Localization.Get("TradeShipUserInventoryView.Bar.Costume"), userCostumeCopy.TotalAmount,
            Game.User.Facilities.CostumeCabin.Capacity);

        currentTab = CurrentTab.Costume;
    }

    private void ActivateDecoTab()
    {
        if (decoProducts == null)
        {
            // Deco has no capacity, so the title-only bar is used.
            decoProducts = CreateFacilityProducts(Model.MstCityProduct.Category.DecorationFacility);
        }

        if (currentTab != CurrentTab.Deco)
        {
            SetupProductScrollView(decoProducts);
            //defobarは非表示
        }

        SetItemBar(Localization.Get("TradeShipUserInventoryView.Bar.Deco"));

        currentTab = CurrentTab.Deco;
    }

    //アイテムリストからコンテナーリスト作成
    private List<TradeShipStagingProductContainerModel> CreateItemProducts(List<ItemModel> items)
    {
        var products = new List<TradeShipStagingProductContainerModel>();

        foreach (var item in items)
        {
            //アイテムが0の場合はてはコンテナーを作成しない
            if (item.amount == 0)
            {
                continue;
            }

            var container = new TradeShipProductContainer
            {
                category = Model.MstCityProduct.Category.Item,
                productId = item.mstItemId
            };

            var product = new TradeShipStagingProductContainerModel(container);
            products.Add(product);
        }

        return products;
    }

    //コスチュームリストからコンテナーリスト作成
    private List<TradeShipStagingProductContainerModel> CreateCostumeProducts(List<CostumeItemModel> items)
    {
        var products = new List<TradeShipStagingProductContainerModel>();

        foreach (var item in items)
        {
            //ディフォルトコスチュームは無視する
            if (item.MstCostume.IsDefaultCostume)
            {
                continue;
            }

            //アイテムが0の場合はてはコンテナーを作成しない
            if (item.TotalAmount == 0)
            {
                continue;
            }

            //色違いコスチューム対応
            foreach (var color in item.MstCostume.Colors)
            {
                if (item.AmountOfColor(color) == 0)
                {
                    continue;
                }

                var container = new TradeShipProductContainer
                {
                    category = Model.MstCityProduct.Category.Costume,
                    productId = item.MstCostume.Id,
                    productSubId = color.Id
                };

                var product = new TradeShipStagingProductContainerModel(container);
                products.Add(product);
            }
        }

        return products;
    }

    //施設リストからコンテナーリスト作成
    private List<TradeShipStagingProductContainerModel> CreateFacilityProducts(Model.MstCityProduct.Category category)
    {
        var products = new List<TradeShipStagingProductContainerModel>();

        //1.20.0リリース対応
        //購入履歴から施設取得方法が不明なため、登場しているショップからリスト作成
        foreach (var mstShop in Game.Mst.Shops)
        {
            if (mstShop.IsGift)
            {
                continue;
            }

            // The ownership count passed here comes from Game.User, not from userFacilitiesCopy.
            if (mstShop.IsCrystalOnly(Game.User.AmountOfHavingFacility(mstShop.PurchasableId)))
            {
                continue;
            }

            if (mstShop.Category != Model.MstShop.Categories.Decoration)
            {
                continue;
            }

            var container = new TradeShipProductContainer
            {
                category = category,
                productId = mstShop.MstFacility.Id
            };

            var product = new TradeShipStagingProductContainerModel(container);
            products.Add(product);
        }

        return products;
    }

    private void SetItemBar(string title)
    {
        itemBar.SetActive(false);
        itemBarTitleOnly.SetActive(true);
        itemBarTitleOnlyLabel.text = title;
    }

    private void SetItemBar(string title, int count, int capacity)
    {
        itemBar.SetActive(true);
        itemBarTitleOnly.SetActive(false);
        // A capacity of 0 gives Infinity, or NaN when count is also 0, because the division is
        // done in float and does not throw.
        var rate = (float)count / (float)capacity;
        itemBarTitleLabel.text = title;
        itemBarSlider.SetValue(rate);
        itemCountLabel.text = string.Format("{0}/{1}", count, capacity);
    }

    private void SetupProductScrollView(List<TradeShipStagingProductContainerModel> containers)
    {
        currentContainers = containers;

        // Elements are filled lazily through InitElementAtIndex, which reads from the
        // currentContainers field set above.
        productScrollView.Initialize<TradeShipUserInventoryElement>(currentContainers.Count, productElementPrefab.gameObject,
            scrollViewDispCount, InitElementAtIndex);
    }

    private void InitElementAtIndex(int index, TradeShipUserInventoryElement element)
    {
        // Count is evaluated twice per element, once for the nonzero flag and once for the number
        // shown.
        element.Initialize(currentContainers[index],
            Count(currentContainers[index]) != 0,
            OnSelect,
            Count(currentContainers[index]),
            IsCurrentSelect(currentContainers[index]),
            IsMoneyDeco(currentContainers[index]));
    }

    //currentSelect用のコンテナー比較
    private bool IsCurrentSelect(TradeShipStagingProductContainerModel product)
    {
        // Content is compared instead of references because Add and Remove rebuild the lists with
        // new model instances, so a stored reference would stop matching.
        if (currentSelect == null)
        {
            return false;
        }

        //内容を比較する
        if (currentSelect.Category == product.Category
            && currentSelect.ProductId == product.ProductId
            && currentSelect.ProductSubId == product.ProductSubId)
        {
            return true;
        }

        return false;
    }

    public void SetCurrentSelect(TradeShipStagingProductContainerModel currentSelect)
    {
        this.currentSelect = currentSelect;
        RefleshView();
    }

    public void RefleshView()
    {
        //currentSelectが無い場合：そのまま返す
        if (currentSelect == null)
        {
            return;
        }

        // Animal, Facility and TreeFacility change no tab but still reach RefleshCurrentShowIndex;
        // an unknown category throws.
        switch (currentSelect.Category)
        {
            case Model.MstCityProduct.Category.Item:
                if (currentSelect.MstItem.Stored == Model.ItemStoreType.InBarn)
                {
                    barnButton.Set(true, true);
                    ActivateBarnTab();
                    // FindIndex gives -1 when the item has no entry, for example when its clone
                    // amount is 0 and CreateItemProducts left it out.
                    productScrollView.ShowIndexItem(barnProducts.FindIndex(products => products.ProductId == currentSelect.ProductId));
                }
                else
                {
                    siloButton.Set(true, true);
                    ActivateSiloTab();
                    productScrollView.ShowIndexItem(siloProducts.FindIndex(products => products.ProductId == currentSelect.ProductId));
                }

                break;
            case Model.MstCityProduct.Category.Costume:
                costumeButton.Set(true, true);
                ActivateCostumeTab();
                // Costumes must also match the color, since one costume can have an entry for each
                // color.
                productScrollView.ShowIndexItem(costumeProducts.FindIndex(products =>
                    products.ProductId == currentSelect.ProductId && products.ProductSubId == currentSelect.ProductSubId));
                break;
            case Model.MstCityProduct.Category.Animal:
                break;
            case Model.MstCityProduct.Category.Facility:
                break;
            case Model.MstCityProduct.Category.TreeFacility:
                break;
            case Model.MstCityProduct.Category.DecorationFacility:
                decoButton.Set(true, true);
                ActivateDecoTab();
                productScrollView.ShowIndexItem(decoProducts.FindIndex(products => products.ProductId == currentSelect.ProductId));
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        productScrollView.RefleshCurrentShowIndex();
    }

    private bool IsMoneyDeco(TradeShipStagingProductContainerModel product)
    {
        // True for deco entries the clone holds none of, meaning shop listings the user does not
        // own.
        return (product.Category == Model.MstCityProduct.Category.DecorationFacility && Count(product) == 0);
    }

    public void Add(TradeShipStagingProductContainerModel product)
    {
        // Each case adds one unit to the clone. An amount of exactly 1 afterwards means the entry
        // was missing, so its tab list is rebuilt. For example, 0 to 1 rebuilds the list, while 3
        // to 4 leaves the redraw to RefleshView.
        switch (product.Category)
        {
            case Model.MstCityProduct.Category.Item:
                userItemsCopy.ObtainItem(product.MstItem.Id, 1);

                if (userItemsCopy.AmountOfItem(product.MstItem.Id) == 1)
                {
                    if (product.MstItem.Stored == Model.ItemStoreType.InBarn)
                    {
                        barnProducts = CreateItemProducts(userItemsCopy.BarnItems());
                        SetupProductScrollView(barnProducts);
                    }
                    else
                    {
                        siloProducts = CreateItemProducts(userItemsCopy.SiloItems());
                        SetupProductScrollView(siloProducts);
                    }
                }

                break;
            case Model.MstCityProduct.Category.Costume:
                userCostumeCopy.IncreaseAmount(product.MstCostume, product.MstCostumeColor, 1);

                if (userCostumeCopy.AmountOfColor(product.MstCostume, product.MstCostumeColor) == 1)
                {
                    costumeProducts = CreateCostumeProducts(userCostumeCopy);
                    SetupProductScrollView(costumeProducts);
                }

                break;
            case Model.MstCityProduct.Category.Animal:
                break;
            case Model.MstCityProduct.Category.Facility:
                break;
            case Model.MstCityProduct.Category.TreeFacility:
                break;
            case Model.MstCityProduct.Category.DecorationFacility:
                // The deco list comes from shop data rather than clone amounts, but it is still
                // rebuilt and reinitialized when the amount reaches 1.
                userFacilitiesCopy.IncreaseAmount(product.MstFacility.Id, 1);

                if (userFacilitiesCopy.AmountOfFacility(product.MstFacility.Id) == 1)
                {
                    decoProducts = CreateFacilityProducts(Model.MstCityProduct.Category.DecorationFacility);
                    SetupProductScrollView(decoProducts);
                }

                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        RefleshView();
    }

    public void Remove(TradeShipStagingProductContainerModel product)
    {
        // Mirrors Add. An amount of 0 after removing one unit means the entry must drop out of the
        // item and costume lists, so the tab list is rebuilt.
        switch (product.Category)
        {
            case Model.MstCityProduct.Category.Item:
                userItemsCopy.UseItem(product.MstItem.Id, 1);

                if (userItemsCopy.AmountOfItem(product.MstItem.Id) == 0)
                {
                    if (product.MstItem.Stored == Model.ItemStoreType.InBarn)
                    {
                        barnProducts = CreateItemProducts(userItemsCopy.BarnItems());
                        SetupProductScrollView(barnProducts);
                    }
                    else
                    {
                        siloProducts = CreateItemProducts(userItemsCopy.SiloItems());
                        SetupProductScrollView(siloProducts);
                    }
                }

                break;
            case Model.MstCityProduct.Category.Costume:
                userCostumeCopy.DecreaseAmount(product.MstCostume, product.MstCostumeColor, 1);

                if (userCostumeCopy.AmountOfColor(product.MstCostume, product.MstCostumeColor) == 0)
                {
                    costumeProducts = CreateCostumeProducts(userCostumeCopy);
                    SetupProductScrollView(costumeProducts);
                }

                break;
            case Model.MstCityProduct.Category.Animal:
                break;
            case Model.MstCityProduct.Category.Facility:
                break;
            case Model.MstCityProduct.Category.TreeFacility:
                break;
            case Model.MstCityProduct.Category.DecorationFacility:
                userFacilitiesCopy.DecreaseAmount(product.MstFacility.Id, 1);

                if (userFacilitiesCopy.AmountOfFacility(product.MstFacility.Id) == 0)
                {
                    decoProducts = CreateFacilityProducts(Model.MstCityProduct.Category.DecorationFacility);
                    SetupProductScrollView(decoProducts);
                }

                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        RefleshView();
    }

    /// <summary>
    /// Animal always gives 0. Facility, TreeFacility and DecorationFacility all read the same
    /// stored-facility clone.
    /// </summary>
    public int Count(TradeShipStagingProductContainerModel product)
    {
        var count = 0;

        switch (product.Category)
        {
            case Model.MstCityProduct.Category.Item:
                count = userItemsCopy.AmountOfItem(product.MstItem.Id);
                break;
            case Model.MstCityProduct.Category.Costume:
                count = userCostumeCopy.AmountOfColor(product.MstCostume, product.MstCostumeColor);
                break;
            case Model.MstCityProduct.Category.Animal:
                break;
            case Model.MstCityProduct.Category.Facility:
            case Model.MstCityProduct.Category.TreeFacility:
            case Model.MstCityProduct.Category.DecorationFacility:
                count = userFacilitiesCopy.AmountOfFacility(product.MstFacility.Id);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return count;
    }

    /// <summary>
    /// Forwards the element's staging model to the callback given to Initialize; a null callback is
    /// ignored.
    /// </summary>
    private void OnSelect(TradeShipUserInventoryElement selectElement)
    {
        if (onSelect != null)
        {
            onSelect(selectElement.StagingProductContainer);
        }
    }

    #region Buttons

    public void OnSelectBarnTab()
    {
        ActivateBarnTab();
    }

    public void OnSelectSiloTab()
    {
        ActivateSiloTab();
    }

    public void OnSelectCostumeTab()
    {
        ActivateCostumeTab();
    }

    public void OnSelectFacilityTab()
    {
        //1.20.0リリースでは無し
    }

    public void OnSelectDecoTab()
    {
        ActivateDecoTab();
    }

    #endregion Buttons
}
