/*
 * Client calls made while the trade ship is in a city: buying souvenirs, enhancing products,
 * buying fuel and activating a city. Each builds a WWWForm from its arguments and returns the
 * ServerApi promise, typed where the server reply is used and reduced to Unit otherwise.
 */
using System.Collections.Generic;
using Data;
using Model;
using UnityEngine;
using UniRx;
using UniRx.Async.Triggers;
using UniPromise;

namespace Api
{
  public class TradeShipCityApi : ServerApi
  {
    static readonly string basePath = "/api/trade_ship/city";

    public static UniPromise.Promise<UniRx.Unit> PurchaseSouvenir(int mstCitySouvenirId, int amount)
    {
      var param = new WWWForm();
      param.AddField("mst_city_souvenir_id", mstCitySouvenirId);
      param.AddField("amount", amount);

      // Souvenir purchases return no data to the caller.
      return ServerApi.Post(basePath + "/purchase_souvenir", param).AsUnit();
    }

    public static UniPromise.Promise<Data.TradeEnhanceResult> Enhance(int mstEnhanceProductId, int? mstEnhanceToolId, bool withCrystal, int amount)
    {
      var param = new WWWForm();
      param.AddField("mst_enhance_product_id", mstEnhanceProductId);
      param.AddField("amount", amount);

      // The tool is optional; null leaves mst_enhance_tool_id out.
      if (mstEnhanceToolId != null)
      {
        param.AddField("mst_enhance_tool_id", mstEnhanceToolId.Value);
      }

      // with_crystal is sent only when true.
      if (withCrystal)
      {
        param.AddField("with_crystal", "true");
      }

      return ServerApi.Patch<Data.TradeEnhanceResult>(basePath + "/enhance", param);
    }

    public static Promise<Data.TradeShip> ChargeFuel(Model.MstCityProduct cityProduct, int amount, List<int> exchangeContainerIds, int money, int crystal)
    {
      var param = new WWWForm();
      param.AddField("mst_city_product_id", cityProduct.Id);
      param.AddField("amount", amount);
      // Each id adds one exchange_container_ids[] entry. Money and crystal are always sent, zeros
      // included.
      exchangeContainerIds.ForEach(id => param.AddField("exchange_container_ids[]", id));
      param.AddField("money", money);
      param.AddField("crystal", crystal);

      return ServerApi.Patch<Data.TradeShip>(basePath + "/charge_fuel", param);
    }

    public static Promise<Unit> Activate(int mstCityId)
    {
      var param = new WWWForm();
      param.AddField("mst_city_id", mstCityId);

      // The reply is dropped to Unit.
      return ServerApi.Patch(basePath + "/activate", param).AsUnit();
    }
  }
}
