/*
 * Wraps the server's trade-ship product-container endpoints under one base path. Each method turns
 * its arguments into a WWWForm and sends it through an inherited ServerApi helper (Patch, or
 * Delete for discard). Most calls resolve with the updated container list. Sell resolves with
 * Unit, and the fuel purchases resolve with the TradeShip. No state is kept between calls, so any
 * order of calls is up to the caller.
 */
using UniRx;
using UniPromise;
using System;
using System.Collections.Generic;
using Model;
using Data;
using UnityEngine;

namespace Api
{
	public class TradeShipProductContainerApi : ServerApi
	{
		/// <summary>
		/// Every endpoint in this class is this prefix plus a suffix, such as "/edit" or
		/// "/fuel/buy".
		/// </summary>
		static readonly string basePath = "/api/trade_ship/product_containers";
		/// <summary>
		/// Adds and removes containers in one request and resolves with the list the server
		/// returns.
		/// </summary>
		public static Promise<List<TradeShipProductContainer>> Edit(List<TradeShipProductContainer> addContainers, List<int> removeContainerIds)
		{
			WWWForm param = new WWWForm ();
			// Each added container gets its own numeric index in the key. For two containers the
			// keys are add_containers[0][category] and add_containers[1][category], so each one's
			// fields stay grouped.
			for (int i = 0; i < addContainers.Count; i++) {
				var container = addContainers [i];
				param.AddField (String.Format ("add_containers[{0}][category]", i), (int)container.category);
				// Product and sub-product ids are sent only when they have a value. A container
				// with only a category sends just its category key.
				if (container.productId.HasValue) {
					param.AddField (String.Format ("add_containers[{0}][product_id]", i), (int)container.productId.Value);
				}
				if (container.productSubId.HasValue) {
					param.AddField (String.Format ("add_containers[{0}][product_sub_id]", i), (int)container.productSubId.Value);
				}
			}
			// Removal ids all share one repeated array key, one field per id. An empty list adds
			// no field.
			removeContainerIds.ForEach ((int id) => param.AddField ("remove_container_ids[]", id));

			return Patch<List<TradeShipProductContainer>> (basePath + "/edit", param);
		}
		/// <summary>
		/// Trades the given containers for a city product. The product's Id, the amount, money,
		/// crystal and the container ids all go in one form.
		/// </summary>
		public static Promise<List<TradeShipProductContainer>> Exchange(Model.MstCityProduct cityProduct, int amount, List<int> exchangeContainerIds, int money, int crystal, int? costumeColorId)
		{
			WWWForm param = new WWWForm ();
			param.AddField ("mst_city_product_id", cityProduct.Id);
			param.AddField ("amount", amount);
			exchangeContainerIds.ForEach ((int id) => param.AddField ("exchange_container_ids[]", id));
			param.AddField ("money", money);
			param.AddField ("crystal", crystal);
			// The costume colour field is left out when no colour is given.
			if (costumeColorId.HasValue) {
				param.AddField ("mst_costume_color_id", costumeColorId.Value);
			}
			return Patch<List<TradeShipProductContainer>> (basePath + "/exchange", param);
		}
		public static Promise<List<TradeShipProductContainer>> Lock(List<int> lockContainerIds)
		{
			WWWForm param = new WWWForm ();
			lockContainerIds.ForEach ((int id) => param.AddField ("lock_container_ids[]", id));

			return Patch<List<TradeShipProductContainer>> (basePath + "/lock", param);
		}
		/// <summary>
		/// Sends the ids through the Delete helper rather than Patch, with the ids in the form.
		/// </summary>
		public static Promise<List<TradeShipProductContainer>> Discard(List<int> discardContainerIds)
		{
			WWWForm param = new WWWForm ();
			discardContainerIds.ForEach ((int id) => param.AddField ("discard_container_ids[]", id));
			return Delete<List<TradeShipProductContainer>> (basePath + "/discard", param);
		}
		/// <summary>
		/// Only completion matters here; AsUnit drops the response body.
		/// </summary>
		public static Promise<Unit> Sell(List<int> sellContainerIds)
		{
			WWWForm param = new WWWForm ();
			sellContainerIds.ForEach ((int id) => param.AddField ("sell_container_ids[]", id));
			return Patch (basePath + "/sell", param).AsUnit ();
		}
		public static Promise<List<TradeShipProductContainer>> Buy(int mstCityProductId, int amount, int? mstCostumeColorId)
		{
			WWWForm param = new WWWForm ();
			param.AddField ("mst_city_product_id", mstCityProductId);
			param.AddField ("amount", amount);
			if (mstCostumeColorId.HasValue) {
				param.AddField ("mst_costume_color_id", mstCostumeColorId.Value);
			}
			return Patch<List<TradeShipProductContainer>> (basePath + "/buy", param);
		}
		/// <summary>
		/// Builds the same fields as Buy and differs only in the "/buy_with_crystal" suffix.
		/// </summary>
		public static Promise<List<TradeShipProductContainer>> BuyWithCrystal(int mstCityProductId, int amount, int? mstCostumeColorId)
		{
			WWWForm param = new WWWForm();
			param.AddField("mst_city_product_id", mstCityProductId);
			param.AddField("amount", amount);
			if (mstCostumeColorId.HasValue)
			{
				param.AddField("mst_costume_color_id", mstCostumeColorId.Value);
			}
			return Patch<List<TradeShipProductContainer>>(basePath + "/buy_with_crystal", param);
		}
		/// <summary>
		/// Fuel purchases resolve with the TradeShip instead of a container list. They use the
		/// "/fuel" sub-path.
		/// </summary>
		public static Promise<TradeShip> FuelBuy(int mstCityProductId, int amount, int? mstCostumeColorId)
		{
			WWWForm param = new WWWForm ();
			param.AddField ("mst_city_product_id", mstCityProductId);
			param.AddField ("amount", amount);
			if (mstCostumeColorId.HasValue) {
				param.AddField ("mst_costume_color_id", mstCostumeColorId.Value);
			}
			return Patch<TradeShip> (basePath + "/fuel/buy", param);
		}
		public static Promise<TradeShip> FuelBuyWithCrystal(int mstCityProductId, int amount, int? mstCostumeColorId)
		{
			WWWForm param = new WWWForm ();
			param.AddField ("mst_city_product_id", mstCityProductId);
			param.AddField ("amount", amount);
			if (mstCostumeColorId.HasValue) {
				param.AddField ("mst_costume_color_id", mstCostumeColorId.Value);
			}
			return Patch<TradeShip> (basePath + "/fuel/buy_with_crystal", param);
		}
	}
}
