/*
 * Shows the city's trust points and one of three views, all cleared first. It shows received when
 * the order was received in this city, failed when trust is exactly zero, and normal otherwise.
 */
using UnityEngine;

/// <summary>
/// 貿易船依頼受け取り画面の街の信頼度アイコン
/// </summary>
public class TradeShipCityTrustIcon : MonoBehaviour {

    [SerializeField] GameObject normalView;
    [SerializeField] GameObject receivedView;
    [SerializeField] GameObject failedView;

    [SerializeField] UILabel trustPointLabel;

    public void Initialize(TradeShipCityModel city, TradeShipCityOrderModel order) {
        trustPointLabel.text = Localization.Format("TradeShip.CityOrder.TrustPoint", city.TrustPoint);

        normalView.SetActive(false);
        receivedView.SetActive(false);
        failedView.SetActive(false);

        // Received takes priority, so a city with zero trust still shows received for its own
        // order.
        if(order != null && city.MstCity == order.MstCityOrder.ReceivedMstCity) {
            receivedView.SetActive(true);
        }else if(city.TrustPoint == 0) {
            failedView.SetActive(true);
        }else {
            normalView.SetActive(true);
        }
    }
}
