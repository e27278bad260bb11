/*
 * Builds the item list for the shop and storage screens. GetSortedList picks its source: the
 * user's stored facilities when no layout is being edited, otherwise master shops that have stock
 * in the edited layout. It then keeps the categories enabled in the static sortInfo, filters by
 * series and orders by sortInfo.type. Other methods list the series the user owns and compute bulk
 * prices from a ShopReserveBuyItem. sortInfo is one shared instance, so settings copied in with
 * Update apply to every later GetSortedList call.
 */
using System;
using System.Collections.Generic;

using UniLinq;

using UnityEngine;

public static class ShopDecorator
{
	public static SortInfo sortInfo = new SortInfo();

	public class SortInfo
	{
		/// <summary>
		/// Update does not copy this flag; it keeps its own value.
		/// </summary>
		public bool isDetailScroll = true;

		public bool isDeco;
		public bool isTrophy;
		public bool isFloor;
		public bool isFence;

		public SortType type;
		public int seriesId;

		public SortInfo()
		{
			type      = SortType.Default;
			// -1 means no series filter, because only values of 0 or more filter the list.
			seriesId  = -1;
			isDeco    = true;
			isTrophy  = true;
			isFloor   = true;
			isFence   = true;
		}

		public void Update(SortInfo info)
		{
			type      = info.type;
			seriesId  = info.seriesId;
			isDeco    = info.isDeco;
			isTrophy  = info.isTrophy;
			isFloor   = info.isFloor;
			isFence   = info.isFence;
		}
	}

	public enum SortType { Use, Get, GetDesc, Default }


	public static List<Model.MstShop> GetSortedList()
	{
		List<Model.MstShop> list = new List<Model.MstShop>();

		List<Model.MstShop> shops = null;
		Model.LayoutModel layout = IngameController.Layout.EditTarget;
		if (layout == null)
		{
			// アイテム一覧.
			var storedFacilities = Game.User.StoredFacilities;
			// Stored facilities that have no matching shop are dropped.
			shops = storedFacilities.Select(order => Model.MstShop.FindByFacilityID(order.mstFacilityId))
									.Where(order => order != null).ToList();
		}
		else
		{
			// ショップ一覧.
			shops = Game.Mst.Shops.Where(s => layout.FindStocks(s.MstFacility.Id).Count > 0).ToList();
		}

		// カテゴリーの先頭サブカテゴリでソート.
		if(sortInfo.isDeco) {
			// Decoration shops come first, except trophies, fences and roads, which are added as
			// their own groups.
			list.AddRange(
				shops.Where(i => i.IsDecoration)
				.Where(i => !list.Contains(i))
				.Where(i => i.SubCategory != Model.MstShop.SubCategories.Trophy)
				.Where(i => i.SubCategory != Model.MstShop.SubCategories.Fence)
				.Where(i => i.SubCategory != Model.MstShop.SubCategories.Road)
				.Where(i => !list.Contains(i))
			);
		}

		// Each later group adds only shops not already in the list, in the order trophy, fence,
		// then road (controlled by isFloor).
		if (sortInfo.isTrophy) {
			list.AddRange(
				shops.Where(i => i.SubCategory == Model.MstShop.SubCategories.Trophy)
				.Where(i => !list.Contains(i))
			);
		}

		if(sortInfo.isFence) {
			list.AddRange(
				shops.Where(i => i.SubCategory == Model.MstShop.SubCategories.Fence)
				.Where(i => !list.Contains(i))
			);
		}

		if(sortInfo.isFloor) {
			list.AddRange(
				shops.Where(i => i.SubCategory == Model.MstShop.SubCategories.Road)
				.Where(i => !list.Contains(i))
			);
		}

		// The series filter runs after grouping, on the combined list.
		if (sortInfo.seriesId >= 0) {
			list = list.Where(i => i.MstSeriesId == sortInfo.seriesId).ToList();
		}


		switch (sortInfo.type)
		{
			case SortType.Get:
				return list.OrderBy(i =>
					{
						// The sort key is the first stored record whose facility id equals the
						// shop's PurchasableId; a shop without one sorts with a default GameTime.
						var order = Game.User.StoredFacilities.Where(s => s.mstFacilityId == i.PurchasableId).FirstOrDefault();
						return order != null ? order.createdAt : new GameTime();
					}).ToList();

			case SortType.GetDesc:
				return list.OrderByDescending(i =>
					{
						var order = Game.User.StoredFacilities.Where(s => s.mstFacilityId == i.PurchasableId).FirstOrDefault();
						return order != null ? order.createdAt : new GameTime();
					}).ToList();

			// Use sorts by updatedAt, newest first, while Get and GetDesc sort by createdAt.
			case SortType.Use:
				return list.OrderByDescending(i =>
					{
						var order = Game.User.StoredFacilities.Where(s => s.mstFacilityId == i.PurchasableId).FirstOrDefault();
						return order != null ? order.updatedAt : new GameTime();
					}).ToList();

			default:
				// Default drops the grouping order and sorts by Id.
				return list.OrderBy(i => i.Id).ToList();
		}
	}

	public static List<Model.MstSeries> GetHavingMstSeriesList()
	{
		var mstShops = Game.Mst.Shops;
		var mstSeries = Game.Mst.Series;
		var facilities = Game.User.StoredFacilities;

		List<Model.MstShop> haveShops = mstShops.Where(
			s => facilities.Exists(
				f => f.mstFacilityId == s.PurchasableId
			)
		).ToList();

		List<Model.MstSeries> haveSeriess = new List<Model.MstSeries>();
		foreach (var item in haveShops) {
			// Clears any null added when a series id was missing from master data, before Exists
			// reads s.Id.
			haveSeriess.RemoveAll(s => s == null);
			if (!haveSeriess.Exists(s => s.Id == item.MstSeriesId)) {
				haveSeriess.Add(mstSeries.Find(s => s.Id == item.MstSeriesId));
			}
		}

		return haveSeriess;
	}

	public static int CalcBulkMoneyPrice(int amount, Model.MstShop shop)
	{
		var cartItem = new ShopReserveBuyItem(null, shop);
		// A shop without a money price gives -1 instead of a total; e.g. Money 100 and amount 3
		// give 300.
		if (cartItem.Money <= 0) {
			return -1;
		}
		return cartItem.Money * amount;
	}

	public static int CalcBulkCrystalPrice(int amount, Model.MstShop shop)
	{
		var cartItem = new ShopReserveBuyItem(null, shop);
		if (cartItem.Crystal <= 0) {
			return -1;
		}
		return cartItem.Crystal * amount;
	}
}
