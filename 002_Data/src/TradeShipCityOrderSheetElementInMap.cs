/*
 * Map-view icon for an order in progress, showing its volume and its origin and destination
 * cities. A label counts down each second until the order's end time. Initialize stores the origin
 * city and order, takes MstCityOrderSheet from the order, draws the view, then starts the
 * countdown tied to this object's lifetime. Clicking plays the tap animation and opens the order
 * detail window.
 */
using System;
using UnityEngine;
using UniRx;

/// <summary>
/// TradeShipState.Map の 右下 TradeShipCityOrderWidget.OrderPanel.InOrder で表示される依頼アイコン
/// </summary>
public class TradeShipCityOrderSheetElementInMap : MonoBehaviour {
    [SerializeField] TradeCityIcon fromCityIcon;
    [SerializeField] TradeCityIcon toCityIcon;

    [SerializeField] UILabel timeLabel;
	[SerializeField] TradeShipCityOrderDifficultyWidget difficulty;
	[SerializeField] Animator tapAnimator;

    public Model.MstCityOrderSheet MstCityOrderSheet { get; private set; }
    TradeShipCityModel fromCity;
    Model.MstCityOrder mstCityOrder;

    public void Initialize(TradeShipCityOrderModel cityOrder, TradeShipCityModel fromCity, Model.MstCityOrder mstCityOrder) {
        this.fromCity = fromCity;
        this.mstCityOrder = mstCityOrder;
        MstCityOrderSheet = mstCityOrder.MstCityOrderSheet;

        SetupView();

        AlrezoObservable.EverySecondUntil(cityOrder.EndAt).Subscribe(ApplySecondsUntilEndLabel).AddTo(this);
    }

	private void SetupView() {
        difficulty.Volume = MstCityOrderSheet.Volume;
        // The origin is the city passed in; the destination is taken from the order.
        fromCityIcon.MstCity = fromCity.MstCity;
        toCityIcon.MstCity = mstCityOrder.DestinationMstCity;
	}

	private void ApplySecondsUntilEndLabel(int seconds) {
        timeLabel.text = Localization.Format("TradeShip.CityOrder.SecondsUntilEnd", TradeDecorator.GetTradeTimeText(seconds));
	}

	public void OnClick() {
		tapAnimator.Play("Start");
        var cityOrderDetailWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<CityOrderDetailWindow>();
        cityOrderDetailWindow.Initialize(fromCity, mstCityOrder);
    }
}
