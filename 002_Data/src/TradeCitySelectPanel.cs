/*
 * Panel for one city picked on the world map. SetMstCity decides whether the decide button or a
 * notice appears, and it fills the summary from the trade ship's state. OnDecide and OnDetail
 * forward to the callbacks given to Initialize, which must be called first.
 */
using UnityEngine;
using Model;

public class TradeCitySelectPanel : BaseUI {
	[SerializeField]
	private UIButton decideButton;
	[SerializeField]
	private UIButton detailButton;
	[SerializeField]
	private UILabel noticeLabel;
	[SerializeField]
	private TradeCitySummaryView summaryView;

	System.Action onDecide;
	System.Action onDetail;

	public void Initialize(System.Action onDecide, System.Action onDetail) {
		this.onDecide = onDecide;
		this.onDetail = onDetail;
	}

	public void SetMstCity(MstCity mstCity) {
		// The detail button is hidden for the home city.
		detailButton.gameObject.SetActive(!mstCity.IsHome);

		SetupDecideButton(mstCity);
		SetupSummary(mstCity);
	}

	void SetupDecideButton(MstCity mstCity) {
		var ship = Game.User.TradeShip;

		// These checks run in order and the first match wins, so the current city shows its own
		// notice even when a later rule would also apply.
		if (ship.CurrentCity.MstCity == mstCity) {
			DeactivateDecideButton(Localization.Get("TradeShip.WorldMap.SelectCurrentCity"));
		} else if (ship.DestinationCity == mstCity) {
			DeactivateDecideButton(Localization.Get("TradeShip.WorldMap.SelectDestinationCity"));
		} else if (!ship.IsAvailableCityAsNextDistination(mstCity)) {
			DeactivateDecideButton(Localization.Get("TradeShip.WorldMap.SelectNotOceanRoute"));
		} else {
			ActivateDecideButton();
		}
	}

	void ActivateDecideButton() {
		decideButton.gameObject.SetActive(true);
		noticeLabel.gameObject.SetActive(false);
	}

	void DeactivateDecideButton(string text) {
		decideButton.gameObject.SetActive(false);
		noticeLabel.gameObject.SetActive(true);
		noticeLabel.text = text;
	}

	void SetupSummary(MstCity mstCity) {
		var tradeShip = Game.User.TradeShip;
		var tradeCity = tradeShip.Cities.Find(c => c.MstCity == mstCity);
		var oceanRoute = Game.Mst.OceanRoutes.Find(m =>
			m.FromMstCity == tradeShip.CurrentCity.MstCity && m.ToMstCity == mstCity);

		// A city that is absent from the ship's Cities list gets the unavailable summary, which
		// takes no route.
		if (tradeCity != null) {
			summaryView.Setup(tradeShip, tradeCity, oceanRoute);
		} else {
			summaryView.SetupForUnavailable(tradeShip, mstCity);
		}
	}

	public void OnDecide() {
		onDecide();
	}

	public void OnDetail() {
		onDetail();
	}
}
