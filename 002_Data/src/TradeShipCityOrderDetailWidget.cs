/*
 * Fills four labels with an order's destination, trust-adjusted compensation money, required free
 * containers and formatted time limit. A null order sets every label to "-", which is how a sheet
 * without an order is shown.
 */
using UnityEngine;
using UniRx;

/// <summary>
/// 依頼受け取りに表示する納品物と依頼情報
/// </summary>
public class TradeShipCityOrderDetailWidget : MonoBehaviour {
    [SerializeField] UILabel destinationLabel;
    [SerializeField] UILabel compensationMoneyLabel;
    [SerializeField] UILabel requiredFreeContainersLabel;
    [SerializeField] UILabel timeLimitLabel;

    public void Initialize(Model.MstCityOrder mstCityOrder, TradeShipCityModel city) {
        if(mstCityOrder != null) {
            
            destinationLabel.text = mstCityOrder.DestinationMstCity.Name;

            var mstOrderSheet = mstCityOrder.MstCityOrderSheet;
            compensationMoneyLabel.text = mstOrderSheet.CompensationMoneyWithTrust(city).ToString();
            requiredFreeContainersLabel.text = mstOrderSheet.RequiredFreeContainers.ToString();
            // TimeLimit is cut to whole seconds before formatting, e.g. 90.7 seconds becomes 90.
            timeLimitLabel.text = Localization.Format("TradeShip.CityOrder.TimeLimit", TradeDecorator.GetTradeTimeText((int)mstOrderSheet.TimeLimit.TotalSeconds));
        }
        else {
            destinationLabel.text = "-";
            compensationMoneyLabel.text = "-";
            requiredFreeContainersLabel.text = "-";
            timeLimitLabel.text = "-";
        }
    }
}
