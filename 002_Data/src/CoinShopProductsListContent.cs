/*
 * Drives the coin shop's product picker. A tab bar filters the current city's coin-shop products
 * into a scroll list. Picking a costume opens a color picker, and any other product goes straight
 * to an amount panel; choosing a color then leads to the same panel, with the color id kept as the
 * sub id. The panel reads the order size from an amount view capped at the ship's free avatar
 * containers, shows unit and total price, and marks the total when it exceeds the ship's money.
 * Initialize must run first because it binds the ship and creates the selector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model;
using UnityEngine;

/// <summary>
/// コインショップの商品選択リストのContent
/// </summary>
public class CoinShopProductsListContent : MonoBehaviour
{
	[SerializeField] private UITabBar tabBar;
	[SerializeField] private TradeCityIcon cityFlagIcon;
	[SerializeField] private ProductListViewItems productListContent;
	[SerializeField] private ProductAmountViewItems prodectAmountContent;
	[SerializeField] private SetAmountView amountView;

	private const int minAmount = 1;
	private const int defaultAmount = 1;

	private TradeShipModel tradeShip;
	private ProductTabCategory currentTabCategory;
	private List<MstCityProduct> currentTabProducts;
	private SingleSelector<MstCityProduct> productSelector;
	private CostumeColorPicker costumeColorPicker;
	private int? selectingProductSubId;

	public MstCityProduct SelectingProduct => productSelector.Selected;
	public int ProductOrderAmount => amountView.NumCount;
	/// <summary>
	/// Unit price is recomputed from the selected product on every read; TotalPrice multiplies it
	/// by the amount view's count, e.g. 3 units at 120 coins give 360.
	/// </summary>
	public int ProductOrderPrice => TradeDecorator.CalculateCoinShopPrice(productSelector.Selected);

	public int TotalPrice => ProductOrderAmount * ProductOrderPrice;

	/// <summary>
	/// Chosen costume color id; it stays null for non-costume products and is cleared whenever the
	/// selection is dropped or the amount panel closes.
	/// </summary>
	public int? SelectingProductSubId => selectingProductSubId;

	/// <summary>
	/// Owner callbacks: amount changed, product selected with its current amount, and amount panel
	/// closed.
	/// </summary>
	public Action<int> onChangeAmount;
	public Action<MstCityProduct, int> onSelectProduct;
	public Action onCloseProductAmountView;
	
	public void Initialize()
	{
		tradeShip = Game.User.TradeShip;

		productSelector = new SingleSelector<MstCityProduct>();
		// Starts on the in-barn tab; OnChangeTab compares against this field, so it must match the
		// tab selected below.
		currentTabCategory = ProductTabCategory.InBarn;

		cityFlagIcon.MstCity = Game.User.TradeShip.CurrentCity.MstCity;

		tabBar.Initialize(OnChangeTab);
		tabBar.SelectTab((int) ProductTabCategory.InBarn);
		ChangeScrollViewItems();
		InitializeAmountView();
		// Closing here shows the list panel, resets the amount to the default, clears any
		// selection and rebuilds the list again.
		CloseProductAmountView();
	}

	/// <summary>
	/// Rebuilds the list from the current tab's products, or shows the empty label instead; every
	/// element is created unselected, so a rebuild also drops any highlighted entry.
	/// </summary>
	private void ChangeScrollViewItems()
	{
		currentTabProducts = GetCurrentTabProducts();
		productListContent.scrollView.gameObject.SetActive(true);
		productListContent.emptyLabel.gameObject.SetActive(false);

		if (currentTabProducts.IsEmpty())
		{
			productListContent.emptyLabel.gameObject.SetActive(true);
			productListContent.scrollView.gameObject.SetActive(false);
			return;
		}

		// ボタンが生成された時のイベント
		var dataLoaded = new Action<int, TradeCityProductElement>((index, element) =>
		{
			// setされるタブとしては売却の場合のタブのみ選択選択状態になるのであとはselectがfalse
			element.Initialize(Game.User.TradeShip.CurrentCity, currentTabProducts[index], false, OnSelectProduct);

			// サイズ感がでかくコインショップだとfit出来ないのでscaleだけ変更
			element.transform.localScale = new Vector2(0.8f, 0.8f);
		});

		// ondataloadedのContentに流し込むとかになるけどダルいのでこっちで返させる
		productListContent.scrollView.Initialize(currentTabProducts.Count, productListContent.itemPrefab.gameObject, 15,
			dataLoaded);
	}

	/// <summary>
	/// Items are split by storage place (barn or silo); costumes and decorations have their own
	/// tabs; an unknown tab value returns the full list unfiltered.
	/// </summary>
	private List<MstCityProduct> GetCurrentTabProducts()
	{
		var allProducts = Game.User.TradeShip.CurrentCity.MstCity.CoinShopProducts;
		switch (currentTabCategory)
		{
			case ProductTabCategory.InBarn:
				return allProducts.Where(p => p.IsItem)
					.Where(p => p.MstItem.Stored == ItemStoreType.InBarn)
					.ToList();

			case ProductTabCategory.Silo:
				return allProducts.Where(p => p.IsItem)
					.Where(p => p.MstItem.Stored == ItemStoreType.InSilo)
					.ToList();

			case ProductTabCategory.Costume:
				return allProducts.Where(p => p.IsCostume).ToList();

			case ProductTabCategory.DecorationFacility:
				return allProducts.Where(p => p.IsDecoration).ToList();

			default:
				return allProducts;
		}
	}

	private void OnChangeTab(int index)
	{
		var category = (ProductTabCategory) index;
		// Reselecting the active tab does nothing, so an open amount panel is kept.
		if (currentTabCategory == category) return;

		tabBar.SelectTab((int) category);
		currentTabCategory = category;
		ChangeScrollViewItems();
		CloseProductAmountView();
	}

	/// <summary>
	/// Called when a list element toggles. Costumes go to the color picker first and notify the
	/// owner only after a color is chosen; other products open the amount panel and notify at once
	/// with the current amount.
	/// </summary>
	private void OnSelectProduct(MstCityProduct cityProduct, bool selectState)
	{
		if (selectState)
		{
			productSelector.Select(cityProduct);
		}
		else
		{
			productSelector.Unselect();
			selectingProductSubId = null;
		}

		if (cityProduct.IsCostume)
		{
			OpenCostumeColorPicker();
		}
		else
		{
			OpenProductAmountView();
			onSelectProduct?.Invoke(productSelector.Selected, ProductOrderAmount);
		}
	}

	private void OpenCostumeColorPicker()
	{
		var selectCostumeModel = new CostumeItemModel(productSelector.Selected.MstCostume);
		// Only one picker is kept: any previous one is closed before the reference is replaced.
		if (costumeColorPicker != null)
		{
			costumeColorPicker.Close();
		}

		costumeColorPicker = SingletonBehaviour<UIManager>.Instance.GenerateUI<CostumeColorPicker>();
		var halftone = SingletonBehaviour<UIManager>.Instance.GenerateUI<Halftone>("Halftone");
		halftone.transform.parent = costumeColorPicker.transform;
		Util.Normalize(halftone.transform);
		// The halftone is parented under the picker and drawn one depth below it, so it dims the
		// background while the picker stays on top.
		halftone.BaseDepth = costumeColorPicker.MaxDepth - 1;
		halftone.BaseRenderQueue = costumeColorPicker.MaxDepth - 1;
		// Tapping the halftone cancels: the picker closes, selection and color id are cleared, and
		// the list is rebuilt so no element stays highlighted.
		halftone.OnClicked = () =>
		{
			costumeColorPicker.Close();
			productSelector.Unselect();
			selectingProductSubId = null;
			ChangeScrollViewItems();
		};
		halftone.buttonSe.enabled = false;
		costumeColorPicker.Initialize(selectCostumeModel, productListContent.scrollView.panel, this);

		//色選択
		costumeColorPicker.OnColorSelected = (costume, color) =>
		{
			costumeColorPicker.Close();
			// The color id is stored before the amount panel opens, because the panel uses it to
			// load the colored thumbnail.
			selectingProductSubId = color.Id;
			OpenProductAmountView(color.Id);
			onSelectProduct?.Invoke(productSelector.Selected, ProductOrderAmount);
			ChangeScrollViewItems();
		};
		costumeColorPicker.ResetSelectColor();
		costumeColorPicker.Open();
	}

	private void OpenProductAmountView(int? costumeColorId = null)
	{
		var product = productSelector.Selected;
		productListContent.viewObject.SetActive(false);
		prodectAmountContent.viewObject.SetActive(true);
		// The amount view is rebuilt on each open, so its limit follows the current number of free
		// containers.
		InitializeAmountView();
		UpdateProductAmountView();

		if (product.IsCostume)
		{
			var costumeColor = product.MstCostume.Colors.FindById(costumeColorId.Value);
			prodectAmountContent.itemIcon.Load(product.MstCostume.ThumbnailPath(costumeColor));
		}
		else
		{
			prodectAmountContent.itemIcon.Load(productSelector.Selected.ImagePath);
		}

		// 表示のif分。情報はviewの所持側に与えるものもあるのでちごう
		if (Game.User.TradeShip.CurrentCity.FriendshipLevel > 0)
		{
			prodectAmountContent.discountContent.SetActive(true);
			prodectAmountContent.localPriceLabel.gameObject.SetActive(false);
			prodectAmountContent.beforePriceLabel.text = $"[s] {product.LocalPrice} [/s]";
			prodectAmountContent.afterPriceLabel.text = ProductOrderPrice.ToString();
		}
		else
		{
			prodectAmountContent.discountContent.SetActive(false);
			prodectAmountContent.localPriceLabel.gameObject.SetActive(true);
			prodectAmountContent.localPriceLabel.text = ProductOrderPrice.ToString();
		}
	}

	public void CloseProductAmountView()
	{
		productListContent.viewObject.SetActive(true);
		prodectAmountContent.viewObject.SetActive(false);
		amountView.SetAmount(defaultAmount);
		selectingProductSubId = null;
		productSelector.Unselect();
		ChangeScrollViewItems();
		onCloseProductAmountView?.Invoke();
	}

	/// <summary>
	/// 数量選択viewのセットアップ
	/// </summary>
	private void InitializeAmountView()
	{
		// Free slots are capacity minus containers held by avatars, e.g. capacity 10 with 4 taken
		// allows 1 to 6; the same value is passed as both count and maximum.
		var containerCount = tradeShip.ContainerCapacity - tradeShip.AvatarContainers.Count;
		var maxCount = containerCount;
		amountView.Initialize(minAmount, containerCount, maxCount,
			defaultAmount, OnUpdateProductAmount);
	}

	// amount更新系
	private void OnUpdateProductAmount()
	{
		onChangeAmount?.Invoke(ProductOrderAmount);
		UpdateProductAmountView();
	}

	private void UpdateProductAmountView()
	{
		// 合計金額表記
		var priceText = TotalPrice.ToString();
		// Only a total strictly above the ship's money gets the warning tag; an equal total shows
		// plain.
		if (TotalPrice > tradeShip.CurrentMoney)
		{
			priceText = TradeDecorator.WarningTag(priceText);
		}

		prodectAmountContent.totalPriceLabel.text = priceText;
	}

	public void OnBackButton()
	{
		CloseProductAmountView();
	}

	/// <summary>
	/// Resets to the default amount and runs the same path as a user edit, so listeners and the
	/// total label update.
	/// </summary>
	public void RefreshProductAmountView()
	{
		amountView.SetAmount(defaultAmount);
		OnUpdateProductAmount();
	}

	public enum ProductTabCategory
	{
		InBarn,
		Silo,
		Costume,
		DecorationFacility
	}

	/// <summary>
	/// viewObject in each group is the root toggled when switching between list and amount panels.
	/// </summary>
	[Serializable]
	private struct ProductListViewItems
	{
		public Prefab itemPrefab;
		public UIMultiColumnRollScrollView scrollView;
		public UILabel emptyLabel;
		public GameObject viewObject;
	}

	[Serializable]
	private struct ProductAmountViewItems
	{
		public SpriteIcon itemIcon;
		public UILabel totalPriceLabel;

		public UILabel localPriceLabel;

		public UILabel beforePriceLabel;
		public UILabel afterPriceLabel;
		public GameObject discountContent;

		public GameObject viewObject;
	}
}
