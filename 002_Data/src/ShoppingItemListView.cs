/*
 * Lists shoppable products in a grid of ShoppingItem cells and reports the user's choice. One
 * Initialize overload fills the grid with inventory items of a single store type; the other adds
 * costumes plus an optional princess-order cell. Tapping an item marks it with a cursor and calls
 * the supplied callback. Costume and princess cells instead open a color picker, and each color
 * chosen there is forwarded together with the current selection. Holding a costume shows a detail
 * popup until release. A new picker replaces any open one, and disabling the view closes it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Model;

public class ShoppingItemListView : MonoBehaviour {

	[SerializeField]
	private Prefab inventoryItemPrefab = null;

	[SerializeField]
	private UIGrid grid = null;

	[SerializeField]
	private UIScrollView scrollView = null;

	private ItemCollection items;
	private CostumeItemCollection costumes;
	private List<ShoppingItem> shoppingItems = new List<ShoppingItem>();
	private Action<ShoppingItem, Model.MstItem> onSelect;
	private Action<ShoppingItem, MstCostume, MstCostumeColor> onCostumeSelect;
	private ShoppingItem currentSelection;
	private MstCostumeColor currentColor;
	private CostumeColorPicker picker;
	private CostumeDetailView detailView;

	private BaseUI detailViewRootUI = null;

	/// <summary>
	/// Becomes true once either overload has run; ShoppingWindow uses this to build each tab only
	/// on first use.
	/// </summary>
	public bool IsInitialize {
		get { return items != null || costumes != null; }
	}

	public void Initialize(ItemCollection inventry, Model.ItemStoreType storeType, Action<ShoppingItem, Model.MstItem> onSelect) {
		items = FilterAndCreateItem(inventry, storeType);
		this.onSelect = onSelect;

		var gridSize = new Vector2(grid.cellWidth, grid.cellHeight);
		foreach (var item in items) {
			// 要求LV取得
			var itemRecipe = MstItemRecipe.FindByMstItemId(item.mstItemId);
			var requiredLevel = itemRecipe == null ? 0 : itemRecipe.RequiredLevel;
			var obj = InstantiateItem(requiredLevel, item.mstItemId);
			obj.Initialize(item, gridSize);
			obj.OnTap = OnSelect;
			shoppingItems.Add(obj);
		}

		grid.Reposition();
		// grid.Reposition()だけだと反映されないことがあった。
		grid.repositionNow = true;
		scrollView.ResetPosition();
	}

	public void Initialize(CostumeItemCollection inventry, Action<ShoppingItem, MstCostume, MstCostumeColor> onSelect) {
		costumes = FilterAndCreateItem(inventry);
		onCostumeSelect = onSelect;

		// Costumes start from the first master color until a different item is picked.
		ResetColor();

		var gridSize = new Vector2(grid.cellWidth, grid.cellHeight);
		foreach (var item in costumes) {
			var obj = InstantiateItem(item.MstCostume.Rarity, item.MstCostume.Id);
			obj.Initialize(item, gridSize);
			obj.OnTap = OnCostumeSelect;
			obj.OnLongPress = OnLongPressItem;
			shoppingItems.Add(obj);
		}
		CreatePrincessItem();

		grid.Reposition();
		// grid.Reposition()だけだと反映されないことがあった。
		grid.repositionNow = true;
		scrollView.ResetPosition();
	}

	/// <summary>
	/// On press the picker closes and the detail popup opens; on release the popup closes.
	/// </summary>
	private void OnLongPressItem(ShoppingItem item, bool isDown) {
		if (isDown) {
			ClosePicker();
			OpenCostumeDetailView(item);
		} else {
			if (detailView != null) { detailView.Close(); }
		}
	}

	private void OpenCostumeDetailView(ShoppingItem item) {
		// Does nothing while detailView already holds a view.
		if (detailView != null) { return; }

		detailView = SingletonBehaviour<UIManager>.Instance.GenerateUI<CostumeDetailView>("CostumeDetailView");

		// 取得処理
		if (detailViewRootUI == null) {
			// The parent BaseUI is looked up once and cached; the popup is attached to it and
			// drawn two depth steps higher.
			detailViewRootUI = GetComponentInParent<BaseUI>();
		}

		detailViewRootUI.AddChild(detailView, true);
		detailView.BaseDepth += 2;

		// 必要なパラメータ
		var mstCostume = item.CostumeItem.MstCostume;
		detailView.Initialize(mstCostume, item.transform, CostumeDetailView.ShowType.Description);
		var itemY = UIManager.WorldToScreenPoint(item.transform.position).y;
		// Items in the lower half of the screen get an upward offset and items in the upper half a
		// downward one.
		if (itemY < Screen.height/2) {
			detailView.offset = new Vector3(0f, 166f, 0f);
		} else {
			detailView.offset = new Vector3(0f, -164f, 0f);
		}

		detailView.Open();
	}

	private void CreatePrincessItem() {
		var princessOrder = SingletonBehaviour<OrderBoardManager>.Instance.GetPrincessOrder();
		// No cell is added unless a princess order exists and is enabled.
		if (princessOrder == null || !princessOrder.IsEnabled) return;

		var gridSize = new Vector2(grid.cellWidth, grid.cellHeight);
		var obj = InstantiateItem(0, 0);
		obj.InitializePrincess(gridSize);
		obj.OnTap = OnPrincessTap;
		shoppingItems.Add(obj);
	}

	private void ResetColor() {
		// Requires at least one master costume color.
		currentColor = Game.Mst.CostumeColors[0];
	}

	public void SetCurrentItem(ShoppingItem item) {
		// An item that is not in this list, including null, leaves the selection and cursors
		// unchanged.
		if (shoppingItems.Contains(item)) {
			currentSelection = item;
			UpdateSelection();
		}
	}

	private ShoppingItem InstantiateItem(int level, int id) {
		var obj = Util.InstantiateTo<ShoppingItem>(grid.gameObject, inventoryItemPrefab);
		// Level and id are zero-padded to four digits: level 5 with id 123 gives "0005_0123_" plus
		// the prefab's name. Costumes pass rarity as the level, and the princess cell passes 0 and
		// 0.
		obj.name = string.Format("{0:0000}_{1:0000}_{2}", level, id, obj.gameObject.name);
		return obj;
	}

	/// <summary>
	/// Walks the master products rather than the inventory. It keeps products available for
	/// shopping whose item belongs to this store, has a recipe, and needs no more than the user's
	/// level. It then adds the matching inventory entry and returns the result sorted by type.
	/// </summary>
	private ItemCollection FilterAndCreateItem(ItemCollection items, ItemStoreType storeType) {
		var itemView = new ItemCollection();
		foreach (var product in MstProduct.Items) {
			if (!product.IsAvailableForShopping) { continue; }
			var mstItem = product.MstItem;
			if (mstItem == null) { continue; }
			if (mstItem.Stored != storeType) { continue; }

			var itemRecipe = MstItemRecipe.FindByMstItemId(mstItem.Id);
			if (itemRecipe == null) { continue; }
			if (itemRecipe.RequiredLevel > Game.User.Level) { continue; }

			itemView.Add(items.FindByMstID(mstItem.Id));
		}

		return itemView.TypeSort();
	}

	/// <summary>
	/// Same walk for costumes, keeping those activated by the user's rank level; the result is left
	/// unsorted.
	/// </summary>
	private CostumeItemCollection FilterAndCreateItem(CostumeItemCollection items) {
		var itemView = new CostumeItemCollection();
		foreach (var product in MstProduct.Costumes) {
			if (!product.IsAvailableForShopping) { continue; }
			var mstCostume = product.MstCostume;
			if (mstCostume == null) { continue; }

			if (!mstCostume.IsActivatedByRank(Game.User.Rank.Level)) { continue; }

			itemView.Add(items.FindByMstCostume(mstCostume));
		}
		return itemView;
	}

	private void UpdateSelection() {
		foreach (var item in shoppingItems) {
			item.SetActiveSelectCursor(currentSelection == item);
		}
	}

	private void OnSelect(ShoppingItem shoppingItem) {
		SetCurrentItem(shoppingItem);
		onSelect(shoppingItem, shoppingItem.Item.Mst);
	}

	private void OnCostumeSelect(ShoppingItem shoppingItem) {
		// Tapping the already selected cell while its picker is open only closes the picker.
		if (currentSelection == shoppingItem && picker != null) {
			picker.Close();
			return;
		}

		// 他のアイテムを選択したときは、色を初期化する
		if (currentSelection != shoppingItem) { ResetColor(); }

		SetCurrentItem(shoppingItem);

		if (picker != null) {
			picker.Close();
		}

		picker = SingletonBehaviour<UIManager>.Instance.GenerateUI<CostumeColorPicker>();
		picker.Initialize(shoppingItem.CostumeItem, scrollView.panel, shoppingItem);
		picker.offset = new Vector2(0f, 60f);
		picker.OnColorSelected = OnColorChange;
		picker.Open();
		// Preselects the picker entry for this costume in the current color, so a color kept from
		// an earlier pick stays chosen.
		var first = new CostumeTuple(shoppingItem.CostumeItem.MstCostume, currentColor);
		picker.SelectAt(picker.IndexOf(t => t.Tuple == first));
	}

	private void OnPrincessTap(ShoppingItem shoppingItem) {
		if (currentSelection == shoppingItem && picker != null) {
			picker.Close();
			return;
		}

		SetCurrentItem(shoppingItem);

		var princessOrder = SingletonBehaviour<OrderBoardManager>.Instance.GetPrincessOrder();
		// Order products whose costume is not in the filtered costume list are dropped; each
		// remaining one becomes a picker entry with its order amount.
		var pickerCostumes = princessOrder.Products.Where(p => (this.costumes.FindByMstCostume(p.MstCostume) != null)).Select(p => {
			var costume = this.costumes.FindByMstCostume(p.MstCostume);
			return new CostumeColorPicker.PickerCostume(costume.ItemTuple(p.MstCostumeColor), p.Amount);
		}).ToList();

		if (picker != null) {
			picker.Close();
		}

		// Needs at least one product in the order; the first product is the one preselected.
		var order = princessOrder.Products[0];
		picker = SingletonBehaviour<UIManager>.Instance.GenerateUI<CostumeColorPicker>();
		picker.Initialize(pickerCostumes, scrollView.panel, shoppingItem);
		picker.offset = new Vector2(0f, 60f);
		picker.OnColorSelected = OnColorChange;
		picker.Open();
		var first = new CostumeTuple(order.MstCostume, order.MstCostumeColor);
		picker.SelectAt(picker.IndexOf(t => t.Tuple == first));
	}

	/// <summary>
	/// The chosen color is stored so that retapping the same costume keeps it, and it is reported
	/// against whichever cell is currently selected.
	/// </summary>
	private void OnColorChange(MstCostume mstCostume, MstCostumeColor mstColor) {
		currentColor = mstColor;
		onCostumeSelect(currentSelection, mstCostume, mstColor);
	}

	public void ClosePicker() {
		if (picker != null) {
			picker.Close();
		}
	}

	/// <summary>
	/// Closing the picker here stops it from staying on screen when another tab deactivates this
	/// view.
	/// </summary>
	void OnDisable() {
		ClosePicker();
	}
}
