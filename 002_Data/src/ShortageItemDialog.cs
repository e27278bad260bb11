/*
 * Shows a crystal-purchase dialog listing the items or costumes the user lacks and the crystal
 * price to cover the shortfall. Each factory falls back to a localized detail text, creates the
 * window through ConfirmWindow, and calls one of three Initialize overloads. That overload adds a
 * grid entry per required item or costume, sums the price into needCrystalNum, repositions the
 * grid and passes the total to the UseDiamondWindow Initialize for display. The single-item and
 * single-costume factories wrap their argument in a one-entry dictionary and reuse the dictionary
 * form.
 */
using System.Collections.Generic;
using UnityEngine;
using Modl = Model;

public class ShortageItemDialog : UseDiamondWindow {

	[SerializeField] UIGrid grid;
	[SerializeField] Prefab ingredientItemPrefab;
	[SerializeField] Prefab InventoryCostumeItemPrefab;
	/// <summary>
	/// Total crystal cost of the shortfall, reset to 0 and rebuilt by each Initialize overload,
	/// read through NeedCrystalAmount.
	/// </summary>
	private int needCrystalNum;

	public int NeedCrystalAmount {
		get { return needCrystalNum; }
	}

	public static ShortageItemDialog GenerateYesNo(string noticeMessage, 
		MstItemRecipe recipe, string detailText = "") {
		// An empty or omitted detailText falls back to the localized default; every factory keeps
		// this rule.
		if (string.IsNullOrEmpty(detailText)) {
			detailText = Localization.Get("ShortageItemDialog.Message");
		}
		var d = ConfirmWindow.GenerateYesNo<ShortageItemDialog>(detailText);
		d.Initialize(noticeMessage, recipe);
		return d;
	}

	public static ShortageItemDialog GenerateYesNo(string noticeMessage, 
		Dictionary<ItemModel, int> itemRequireAmountList, string detailText = "") {
		if (string.IsNullOrEmpty(detailText)) {
			detailText = Localization.Get("ShortageItemDialog.Message");
		}
		var d = ConfirmWindow.GenerateYesNo<ShortageItemDialog>(detailText);
		d.Initialize(noticeMessage, itemRequireAmountList);
		return d;
	}

	public static ShortageItemDialog GenerateYesNo(string noticeMessage, 
		ItemModel itemModel, int amount, string detailText = "") {
		Dictionary<ItemModel, int> itemRequireAmountList = new Dictionary<ItemModel, int>();
		itemRequireAmountList.Add(itemModel, amount);
		return GenerateYesNo(noticeMessage, itemRequireAmountList, detailText);
	}

	public static ShortageItemDialog GenerateYesNo(string noticeMessage, 
		Dictionary<KeyValuePair<int, int>, int> costumeRequireAmountList, string detailText = "") {
		if (string.IsNullOrEmpty(detailText)) {
			detailText = Localization.Get("ShortageItemDialog.Message");
		}
		var d = ConfirmWindow.GenerateYesNo<ShortageItemDialog>(detailText);
		d.Initialize(noticeMessage, costumeRequireAmountList);
		return d;
	}

	public static ShortageItemDialog GenerateYesNo(string noticeMessage, int mstCostumeId, int mstCostumeColorId, int amount, string detailText = "") {
		Dictionary<KeyValuePair<int, int>, int> costumeRequireAmountList = new Dictionary<KeyValuePair<int, int>, int>();
		// Costume keys pair the costume id with the color id, so one costume in two colors makes
		// two separate entries.
		costumeRequireAmountList.Add(new KeyValuePair<int, int>(mstCostumeId, mstCostumeColorId), amount);
		return GenerateYesNo(noticeMessage, costumeRequireAmountList, detailText);
	}

	public static ShortageItemDialog Generate(string noticeMessage, string okString, string cancelString, 
		MstItemRecipe recipe, string detailText = "") {		if (string.IsNullOrEmpty(detailText)) {
			detailText = Localization.Get("ShortageItemDialog.Message");
		}
		var d = ConfirmWindow.Generate<ShortageItemDialog>(detailText, okString, cancelString);
		d.Initialize(noticeMessage, recipe);
		return d;
	}

	public static ShortageItemDialog Generate(string noticeMessage, string okString, string cancelString, 
		Dictionary<ItemModel, int> itemRequireAmountList, string detailText = "") {
		if (string.IsNullOrEmpty(detailText)) {
			detailText = Localization.Get("ShortageItemDialog.Message");
		}
		var d = ConfirmWindow.Generate<ShortageItemDialog>(detailText, okString, cancelString);
		d.Initialize(noticeMessage, itemRequireAmountList);
		return d;
	}

	public static ShortageItemDialog Generate(string noticeMessage, string okString, string cancelString, 
		Dictionary<KeyValuePair<int, int>, int> costumeRequireAmountList, string detailText = "") {
		if (string.IsNullOrEmpty(detailText)) {
			detailText = Localization.Get("ShortageItemDialog.Message");
		}
		var d = ConfirmWindow.Generate<ShortageItemDialog>(detailText, okString, cancelString);
		d.Initialize(noticeMessage, costumeRequireAmountList);
		return d;
	}

	/// <summary>
	/// Only ingredients the user doesn't have enough of are listed and priced; if all are covered
	/// the grid stays empty and the total stays 0.
	/// </summary>
	void Initialize(string noticeMessage, MstItemRecipe recipe) {
		var ingredients = recipe.Ingredients;
		needCrystalNum = 0;
		for (var i = 0; i < ingredients.Count; ++i) {
			var itemModel = Game.User.Items.FindByMstID(ingredients[i].MstItemId);
			var ingredientAmount = ingredients[i].Amount;
			if (!itemModel.IsEnough(ingredientAmount)) {
				CreateIngredientItems(itemModel, ingredientAmount);
				// For example, 5 needed, 2 owned and 30 crystals each gives (5 - 2) * 30 = 90.
				needCrystalNum += CalculatePrice(itemModel, ingredientAmount);
			}
		}
		// Repositions once, after all entries are added, so the grid lays them out together.
		grid.Reposition();
		Initialize(needCrystalNum, noticeMessage);
	}

	/// <summary>
	/// Every entry is listed and priced here, with no IsEnough check as in the recipe form.
	/// </summary>
	void Initialize(string noticeMessage, Dictionary<ItemModel, int> itemRequireAmountList) {
		needCrystalNum = 0;
		foreach (var t in itemRequireAmountList) {
			CreateIngredientItems(t.Key, t.Value);
			needCrystalNum += CalculatePrice(t.Key, t.Value);
		}
		grid.Reposition();
		Initialize(needCrystalNum, noticeMessage);
	}

	void Initialize(string noticeMessage, Dictionary<KeyValuePair<int, int>, int> costumeRequireAmountList) {
		needCrystalNum = 0;
		var userCostumeCollection = Game.User.Costumes;
		foreach (var t in costumeRequireAmountList) {
			var mstCostume = Game.Mst.Costumes.FetchById(t.Key.Key);
			var mstCostumeColor = Game.Mst.CostumeColors.FetchById(t.Key.Value);
			var costumeItemModel = userCostumeCollection.FindByMstCostume(mstCostume);

			var inventoryCostumeItem = Util.InstantiateTo<InventoryCostumeItem>(grid.gameObject, InventoryCostumeItemPrefab);
			inventoryCostumeItem.Initialize(costumeItemModel, mstCostumeColor);
			// The label shows the missing count, required minus owned in that color: 3 required
			// and 1 owned shows 2.
			inventoryCostumeItem.SetAmountLabelText(t.Value - costumeItemModel.AmountOfColor(mstCostumeColor));
			inventoryCostumeItem.SetColor(Color.white);
			// Priced with the same missing count times the costume's per-unit crystal cost from
			// its master record.
			needCrystalNum += (t.Value - costumeItemModel.AmountOfColor(mstCostumeColor)) * costumeItemModel.MstCostume.Crystal;
		}
		grid.Reposition();
		Initialize(needCrystalNum, noticeMessage);
	}

	void CreateIngredientItems(ItemModel itemModel, int ingredientAmount) {
		var item = Util.InstantiateTo<IngredientItem>(grid.gameObject, ingredientItemPrefab);
		item.Initialize(itemModel, ingredientAmount);
		item.SetIconColor(Color.white);
	}

	/// <summary>
	/// Missing amount times the item's per-unit crystal cost from its master record.
	/// </summary>
	int CalculatePrice(ItemModel itemModel, int ingredientAmount) {
		return (ingredientAmount - itemModel.amount) * itemModel.Mst.Crystal;
	}
}
