/*
 * Shows, receives and settles city orders for the trade ship; every method except Show returns the
 * updated TradeShip.
 */
using Data;
using UnityEngine;
using UniRx;
using UniPromise;

namespace Api
{
  public class TradeShipCityOrderApi : ServerApi
  {
    const string BasePath = "/api/trade_ship/city_order";

    public static UniPromise.Promise<TradeShipCity> Show()
    {
      // BasePath is read only here, and the other methods spell out the full path, so changing
      // BasePath moves Show alone.
      return ServerApi.Get<TradeShipCity>(BasePath);
    }

    public static UniPromise.Promise<TradeShip> Receive(int mstCityOrderId)
    {
      var param = new WWWForm();
      // Only the chosen order id is sent.
      param.AddField("mst_city_order_id", mstCityOrderId);

      return ServerApi.Post<TradeShip>("/api/trade_ship/city_order/receive", param);
    }

    public static UniPromise.Promise<TradeShip> Deliver()
    {
      // Deliver, DeliverWithCrystal and Fail send no form and differ only in path.
      return ServerApi.Patch<TradeShip>("/api/trade_ship/city_order/deliver");
    }

    public static UniPromise.Promise<TradeShip> DeliverWithCrystal()
    {
      return ServerApi.Patch<TradeShip>("/api/trade_ship/city_order/deliver_with_crystal");
    }

    public static UniPromise.Promise<TradeShip> Fail()
    {
      return ServerApi.Patch<TradeShip>("/api/trade_ship/city_order/fail");
    }
  }
}
