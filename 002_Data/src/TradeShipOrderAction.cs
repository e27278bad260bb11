/*
 * Handles city order requests for the trade ship, and each success updates the shared ship model.
 * Show refreshes the order state of every city, while the other calls replace the whole ship from
 * the response.
 */
using Api;
using Data;
using Model;
using UniRx;
using UniPromise;

public class TradeShipOrderAction
{
    private TradeShipModel tradeShip;

    public TradeShipOrderAction(UserModel user)
    {
        tradeShip = user.TradeShip;
    }

    public Promise<Unit> Show()
    {
        return TradeShipCityOrderApi.Show().Done(d =>
        {
            // Only the city whose id matches the response takes the order data. Every other city
            // has its order cleared, so stale orders do not linger on other cities.
            foreach (var city in tradeShip.Cities)
            {
                if (city.MstCity.Id == d.mstCityId)
                {
                    city.Update(d);
                }
                else
                {
                    city.ClearOrder();
                }
            }
        }).AsUnit();
    }

    public Promise<Unit> Receive(Model.MstCityOrder mstCityOrder)
    {
        return TradeShipCityOrderApi.Receive(mstCityOrder.Id).Done(d => tradeShip.UpdateTradeShip(d))
           .AsUnit();
    }

    public Promise<Unit> Deliver()
    {
        return TradeShipCityOrderApi.Deliver().Done(d => tradeShip.UpdateTradeShip(d))
           .AsUnit();
    }

    public Promise<Unit> DeliverWithCrystal()
    {
        return TradeShipCityOrderApi.DeliverWithCrystal().Done(d => tradeShip.UpdateTradeShip(d))
           .AsUnit();
    }

    public Promise<Unit> Fail()
    {
        return TradeShipCityOrderApi.Fail().Done(d => tradeShip.UpdateTradeShip(d))
           .AsUnit();
    }
}
