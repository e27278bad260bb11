/*
 * Chooses which order panel to show for a city. Initialize shows a loading icon, hides the trust
 * icon and asks the order controller to prepare orders. Once that completes, it removes the
 * loading icon and subscribes to the ship's current order. Each value refreshes the trust icon and
 * picks a panel: no order gives Receive, an order received here gives InOrder, an order bound here
 * gives Deliver, and anything else gives OtherCity. Both subscriptions are tied to this object's
 * lifetime.
 */
using UnityEngine;
using UniRx;
using Model;

public class TradeShipCityOrderWidget : MonoBehaviour {
    [SerializeField] TradeShipCityTrustIcon trustIcon;

    [SerializeField] Transform loadingIconRoot;

    // 依頼の機能
    [SerializeField] TradeShipCityOrderReceivePanel receivePanel;
    [SerializeField] TradeShipCityOrderInOrderPanel inOrderPanel;
    [SerializeField] GameObject otherCityPanel;
    [SerializeField] TradeShipCityOrderDeliverPanel deliverPanel;

    TradeShipModel tradeShip;
    TradeShipCityModel city;

    enum OrderPanel {
        Loading,
        Receive,
        InOrder,
        OtherCity,
        Deliver
    }

    /// <summary>
    /// Hides all four panels, then shows the chosen one. Loading has no case, so it leaves
    /// everything hidden.
    /// </summary>
    OrderPanel CurrentPanel {
        set {

            receivePanel.gameObject.SetActive(false);
            inOrderPanel.gameObject.SetActive(false);
            otherCityPanel.SetActive(false);
            deliverPanel.gameObject.SetActive(false);

            switch(value) {
                case OrderPanel.Receive:
                    receivePanel.gameObject.SetActive(true);
                    break;
                case OrderPanel.InOrder:
                    inOrderPanel.gameObject.SetActive(true);
                    break;
                case OrderPanel.OtherCity:
                    otherCityPanel.SetActive(true);
                    break;
                case OrderPanel.Deliver:
                    deliverPanel.gameObject.SetActive(true);
                    break;
            }
        }
    }

    /// <summary>
    /// 情報表示部に渡された city の依頼情報を表示する
    /// </summary>
    public void Initialize(TradeShipModel tradeShip, TradeShipCityModel city) {
        this.tradeShip = tradeShip;
        this.city = city;

        var loading = LoadingIcon.InstantiateTo(loadingIconRoot, false);

        // 信頼度の表示は依頼の受け渡しが完了したのち
        trustIcon.gameObject.SetActive(false);

        TradeManager.OrderController.PrepareOrder().Done(_ => {
            loading.Destroy();
            tradeShip.CityOrder.Subscribe(
                order => Apply(order)
            ).AddTo(this);
        }).AddTo(this);
    }

    void Apply(TradeShipCityOrderModel order) {
        trustIcon.gameObject.SetActive(true);
        trustIcon.Initialize(city, order);


        if (order != null) {
            // Compares against the ship's current city, not the city field. Received city is
            // checked before destination, so when both match, InOrder is shown.
            if (tradeShip.CurrentCity.MstCity == order.MstCityOrder.ReceivedMstCity) {
                CurrentPanel = OrderPanel.InOrder;
                inOrderPanel.Initialize(city, order);
            } else if (tradeShip.CurrentCity.MstCity == order.MstCityOrder.DestinationMstCity) {
                CurrentPanel = OrderPanel.Deliver;
                // The received city is read from the ship's current order value, not from the
                // order argument.
                var receivedCity = tradeShip.CityOrder.Value.ReceivedCity;
                deliverPanel.Initialize(receivedCity, order);
            } else {
                CurrentPanel = OrderPanel.OtherCity;
            }
        } else {
            CurrentPanel = OrderPanel.Receive;
            receivePanel.Initialize(tradeShip, city);
        }
    }
}
