/*
 * Holds a user's owned items as a list and answers storage and recipe questions over it. Amount,
 * capacity, obtain, use and recipe checks all go through FindByMstID. When an ID is missing,
 * FindByMstID appends a zero-amount placeholder, so merely reading can grow the list. Silo and
 * barn totals sum the amounts in the filtered, type-sorted views, and CanObtain compares those
 * totals with the facility capacities held on Game.User. Add and Remove hide the List versions, so
 * they apply only when called through an ItemCollection reference; the base constructor, AddRange
 * and TypeSort bypass them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using Model;

/// <summary>
/// ユーザーアイテムのコレクション
/// </summary>
public class ItemCollection : List<ItemModel>
{
	//MARK: - Initializers
	public ItemCollection()
	{
	}

	public ItemCollection(IEnumerable<ItemModel> models) : base(models)
	{
	}

	//MARK: - Methd
	new public void Add(ItemModel model)
	{
		if (model == null) {
			return;
		}
		// Removing first means an equal entry is never held twice through this method; adding the
		// same model again moves it to the end instead.
		Remove (model); // すでにコレクション内にある場合に削除
		base.Add (model);
	}

	new public void Remove(ItemModel model)
	{
		if (model == null) {
			return;
		}
		base.Remove (model);
	}

	//MARK: - methods
	/// <summary>
	/// アイテムIDから検索する
	/// なければ0個で作成する
	/// </summary>
	/// <param name="mstItemID">MstItemID.</param>
	public ItemModel FindByMstID(int mstItemID)
	{
		// Returns the first match, so if several entries share an ID, the later ones are never
		// reached here.
		var model = Find (i => {
			return i.mstItemId == mstItemID;
		});
		// A missing ID yields a new entry with amount 0 and the ungained flag set, and that entry
		// is added to this collection, so the method never returns null.
		if (model == null) {
			model = new ItemModel () {
				mstItemId = mstItemID,
				amount = 0,
				IsUngained = true,
			};
			Add (model);
		}
		return model;
	}

	public int AmountOfItem(int mstItemId){
		return FindByMstID (mstItemId).amount;
	}

	/// <summary>
	/// それぞれで所持可能なアイテムの数を取得して比較する
	/// </summary>
	/// <returns><c>true</c>, if obtain was caned, <c>false</c> otherwise.</returns>
	/// <param name="mstItem">Mst item.</param>
	/// <param name="amount">Amount.</param>
	public bool CanObtain(Model.MstItem mstItem, int amount)
	{
		var itemModel = FindByMstID (mstItem.Id);
		int capacity = 0;
		int count = 0;
		// Only InBarn items count against the barn; every other store type is checked against the
		// silo. Example: silo capacity 50 with 30 and 15 stored gives 45, so amount 5 passes (50
		// <= 50) and 6 fails.
		if (itemModel.Mst.Stored == ItemStoreType.InBarn) {
			// バーン
			capacity = Game.User.Facilities.Barn.Capacity;
			count = BarnCount();
		} else {
			// サイロ
			capacity = Game.User.Facilities.Silo.Capacity;
			count = SiloCount();
		}
		return (count + amount <= capacity);
	}

	/// <summary>
	/// アイテムIDで取得し、数量を増やす（購入）
	/// </summary>
	/// <param name="mstItemID">MstItemID.</param>
	/// <param name="amount">Amount.</param>
	public void ObtainItem(int mstItemID, int amount)
	{
		var model = FindByMstID (mstItemID);
		model.IncreaseAmount (amount);
	}

	/// <summary>
	/// アイテムIDで取得し、数量を減らす（消費）
	/// </summary>
	/// <param name="mstItemID">MstItemID.</param>
	/// <param name="amount">Amount.</param>
	public void UseItem(int mstItemID, int amount)
	{
		var model = FindByMstID (mstItemID);
		// When stock is short, this only logs an error and leaves the amount unchanged; the caller
		// gets no return value that signals the failure.
		if (model == null || !model.IsEnough (amount)) {
			UnityEngine.Debug.LogError ("item is not enough !");
			return;
		}
		model.DecreaseAmount (amount);
	}

    public int SiloCount()
	{
		var n = 0;
		// Sums amounts rather than entries, so a single entry holding 20 counts as 20.
		foreach (var item in SiloItems()) {
			n += item.amount;
		}
		return n;
	}

	public int BarnCount()
	{
		var n = 0;
		foreach (var item in BarnItems()) {
			n += item.amount;
		}
		return n;
	}

	public int WorkshopCount()
	{
		// Unlike the silo and barn counts, this counts entries regardless of their amounts.
		return WorkshopItems().Count;
	}

	public bool IsEnough(MstItemRecipe mstItemRecipe)
	{
		// Stops at the first short ingredient, and a recipe with no ingredients is always enough.
		// Ingredients the user lacks get placeholder entries with amount 0.
		foreach (var ingredient in mstItemRecipe.Ingredients) {
			var userItem = FindByMstID (ingredient.MstItemId);
			if (!userItem.IsEnough(ingredient.Amount)) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// サイロのアイテムを取得
	/// </summary>
	public List<ItemModel> SiloItems()
	{
		var models = base.FindAll (i => {
			return i.Mst.Stored == ItemStoreType.InSilo;
		});
		return TypeSort(models);
	}

	/// <summary>
	/// バーンのアイテムを取得
	/// </summary>
	public List<ItemModel> BarnItems()
	{
		var models = base.FindAll (i => {
			return i.Mst.Stored == ItemStoreType.InBarn;
		});
		return TypeSort(models);
	}

	/// <summary>
	/// 作業場のアイテムを取得
	/// </summary>
	public List<ItemModel> WorkshopItems()
	{
		return base.FindAll (i => {
			return i.Mst.Stored == ItemStoreType.InCostumeCabin || i.Mst.Stored == ItemStoreType.InEvtCostumeCabin;
		});
	}

    /// <summary>
    /// アイテムをタイプ毎にソート
    /// </summary>
    public ItemCollection TypeSort(IEnumerable<ItemModel> items = null)
	{
        // With no argument, a copy of this collection is sorted, so the caller's own list order is
        // untouched.
        items = items ?? new ItemCollection(this);

        var sortedCollection = new ItemCollection();

        // Groups follow this fixed type order, each ascending by master item ID. An item whose
        // type is none of these seven is dropped from the result, and each line enumerates the
        // input again.
        sortedCollection.AddRange(items.Where(i => i.Mst.Type == "Mst::LandItem").OrderBy(i => i.mstItemId));
        sortedCollection.AddRange(items.Where(i => i.Mst.Type == "Mst::ExpansionItem").OrderBy(i => i.mstItemId));
        sortedCollection.AddRange(items.Where(i => i.Mst.Type == "Mst::ToolItem").OrderBy(i => i.mstItemId));
		sortedCollection.AddRange(items.Where(i => i.Mst.Type == "Mst::ProduceItem").OrderBy(i => i.mstItemId));
        sortedCollection.AddRange(items.Where(i => i.Mst.Type == "Mst::RingItem").OrderBy(i => i.mstItemId));
        sortedCollection.AddRange(items.Where(i => i.Mst.Type == "Mst::AbilityItem").OrderBy(i => i.mstItemId));
        sortedCollection.AddRange(items.Where(i => i.Mst.Type == "Mst::SkillItem").OrderBy(i => i.mstItemId));

		return sortedCollection;
	}

	/// <summary>
	/// クローンを返す
	/// </summary>
	/// <returns>The clone.</returns>
	public ItemCollection Clone()
	{
		// Each entry becomes a new model with the same ID, amount, master ID and ungained flag.
		// The cached master record is not copied and is loaded again on first access.
		var clone = new ItemCollection ();
		foreach (var item in this) {
			var newItem = new ItemModel () {
				id = item.id,
                amount = item.amount,
                mstItemId = item.mstItemId,
				IsUngained = item.IsUngained,
			};
			clone.Add (newItem);
		}
		return clone;
	}
}
