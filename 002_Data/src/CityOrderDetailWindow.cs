/*
 * Fills a detail window for one city order from its master record. Both city icons and name labels
 * come from the order's received and destination cities. The reward widget gets the passed city
 * model with the order sheet, and the product widget gets the whole order.
 */
using Model;
using UniRx;
using UnityEngine;

public class CityOrderDetailWindow : WindowUI
{
    [SerializeField]
    private TradeCityIcon receivedCityIcon;

    [SerializeField]
    private TradeCityIcon destinationCityIcon;

    [SerializeField]
    private UILabel receivedCityNameLabel;

    [SerializeField]
    private UILabel destinationCityNameLabel;

    [SerializeField]
    private TradeShipCityOrderRewardWidget cityOrderReward;

    [SerializeField]
    private TradeShipCityOrderProductWidget products;

    public void Initialize(TradeShipCityModel city, MstCityOrder mstCityOrder)
    {
        receivedCityIcon.MstCity = mstCityOrder.ReceivedMstCity;
        destinationCityIcon.MstCity = mstCityOrder.DestinationMstCity;

        receivedCityNameLabel.text = mstCityOrder.ReceivedMstCity.Name;
        destinationCityNameLabel.text = mstCityOrder.DestinationMstCity.Name;

        cityOrderReward.Initialize(city, mstCityOrder.MstCityOrderSheet);

        products.Initialize(mstCityOrder);
    }
}
