/*
 * Shows the order the ship holds while docked at the city where it was received. Initialize starts
 * a per-second countdown to the order's end time, tied to this object's lifetime. It adds a detail
 * widget and one order sheet element, and clicking that element opens the city order detail window
 * for the same city and order.
 */
using System;
using UnityEngine;
using UniRx;


/// <summary>
/// 街の依頼(依頼中)
/// </summary>
public class TradeShipCityOrderInOrderPanel : MonoBehaviour {

    [SerializeField] Prefab oderSheetElementPrefab;
    [SerializeField] Prefab orderDetailWidgetPrefab;

    [SerializeField] Transform orderElementRoot;
    [SerializeField] Transform orderDetailWidgetRoot;

	[SerializeField] UILabel secondsUntilEndLabel;

	public void Initialize(TradeShipCityModel city, TradeShipCityOrderModel cityOrder) {
		// なんとも無理やりだがここで購読解除処理を追加しとく
		AlrezoObservable.EverySecondUntil(cityOrder.EndAt).Subscribe(ApplySecondsUntilEndLabel).AddTo(this);

        Model.MstCityOrder mstCityOrder = cityOrder.MstCityOrder;
        var detailWidget = orderDetailWidgetPrefab.InstantiateTo<TradeShipCityOrderDetailWidget>(orderDetailWidgetRoot);
        detailWidget.Initialize(mstCityOrder, city);

        var sheetElement = oderSheetElementPrefab.InstantiateTo<TradeShipCityOrderSheetElement>(orderElementRoot.transform);
        // The clicked element argument is ignored; city and mstCityOrder are captured from this
        // call.
        sheetElement.Initialize(city, mstCityOrder.MstCityOrderSheet, mstCityOrder, _ => {
            var cityOrderDetailWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<CityOrderDetailWindow>();
            cityOrderDetailWindow.Initialize(city, mstCityOrder);
        });
	}

	private void ApplySecondsUntilEndLabel(int seconds) {
        secondsUntilEndLabel.text = Localization.Format("TradeShip.CityOrder.SecondsUntilEnd", TradeDecorator.GetTradeTimeText(seconds));
	}
}
