/*
 * Destination-picking screen laid over a world map. Initialize builds the map, routes city taps to
 * OnSelectCity, layers the select panel above the map, and keeps an order sheet element in step
 * with the ship's CityOrder stream. Selecting a city stores it in selectedMstCity, then fills and
 * opens the panel. Deciding sends the stored city to SelectDestination, then refreshes the panel,
 * the map and the destination pin. HideSummary clears the selection.
 */
using UnityEngine;
using System;
using UniRx;
using Model;
using UniPromise;

public class TradeSelectCityView : NavigationUI {
	[SerializeField]
	UIScrollView scrollView;
	[SerializeField]
	Transform mapRoot;
	[SerializeField]
	TradeCitySelectPanel citySelectPanel;
	[SerializeField]
	Prefab orderSheetElementPrefab;
	[SerializeField]
	Transform orderSheetElementPosition;

	MstCity selectedMstCity;
	WorldMapView mapView;
	WorldMapViewController mapViewController;
	TradeShipCityOrderSheetElementInMap element = null;

	public WorldMapView WorldMapView {
		get {
			return mapView;
		}
	}

	public void Initialize() {
		mapView = SingletonBehaviour<UIManager>.Instance.GenerateUI<WorldMapView>();
		mapView.transform.SetParent(mapRoot, false);

		AddChild(mapView, false);

		mapViewController = new WorldMapViewController(
			mapView,
			city => OnSelectCity(city),
			() => { }
		);

		citySelectPanel.SyncStateOnEnable = true;
		// Set one above the view's MaxDepth so the panel draws over the map.
		citySelectPanel.BaseDepth = MaxDepth + 1;
		citySelectPanel.Initialize(
			() => { OnDecide(); },
			() => { OnDetail(); }
		);

		var tradeShip = Game.User.TradeShip;

		tradeShip.CityOrder
			.Subscribe(order => {
				ApplyOrder(order);
			})
			.AddTo(this);
	}

	public void ScrollToCity(MstCity mstCity) {
		mapViewController.ScrollViewScrollToCity(scrollView, mstCity);
	}

	void ApplyOrder(TradeShipCityOrderModel order) {
		// Each non-null order destroys the previous element and creates a new one.
		if(order != null) {
			if(element != null) {
				GameObject.Destroy(element.gameObject);
			}
			element = orderSheetElementPrefab.InstantiateTo<TradeShipCityOrderSheetElementInMap>(orderSheetElementPosition);
			element.Initialize(order, order.ReceivedCity, order.MstCityOrder);
		}
		else if(element != null) {
			GameObject.Destroy(element.gameObject);
		}
	}

	public void HideSummary() {
		if (!citySelectPanel.IsAnimating && citySelectPanel.IsOpen) {
			selectedMstCity = null;
			mapViewController.UnselectCity();
			citySelectPanel.Close();
		}
	}

	/// <summary>
	/// Uses mapViewController, so Initialize must run before Unity calls Start.
	/// </summary>
	void Start() {
		mapViewController.ScrollViewFocusToMyShipOrMyCity(scrollView);
	}

	protected override void WillAppear() {
		base.WillAppear();
		ApplyDistinationPin();
	}

	void ApplyDistinationPin() {
		mapViewController.ShowDestinationPin(Game.User.TradeShip.DestinationCity);
	}

	void OnSelectCity(MapCityIcon cityIcon) {
		// Tapping the already selected city again does nothing, so the panel is not rebuilt.
		if (cityIcon.MstCity == selectedMstCity) {
			return;
		}

		citySelectPanel.SetMstCity(cityIcon.MstCity);

		// Skipping Open while the panel is animating or already open means a new tap only
		// refreshes the panel's contents.
		if (!citySelectPanel.IsAnimating && !citySelectPanel.IsOpen) {
			citySelectPanel.Open();
		}

		selectedMstCity = cityIcon.MstCity;
		mapViewController.SelectCity(selectedMstCity);
	}

	void OnDecide() {
		TradeManager.ShipController.SelectDestination(selectedMstCity)
			.Done(_ => {
				// Re-evaluates the panel against the ship's updated state once the request
				// succeeds.
				citySelectPanel.SetMstCity(selectedMstCity);
				mapViewController.Refresh();
				ApplyDistinationPin();
			})
			.AddTo(this);
	}

	void OnDetail() {
		var tradeCity = Game.User.TradeShip.Cities.Find(city => city.MstCity == selectedMstCity);
		var window = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeCityDetailView>();
		// Availability comes from AvailableCities, not from whether tradeCity was found.
		var available = Game.User.TradeShip.AvailableCities.Contains(selectedMstCity);

		if (available) {
			window.Initialize(tradeCity);
		} else {
			window.InitializeForUnavailable(selectedMstCity);
		}

		navigation.BaseUI.AddChild(window, true);
		navigation.PushUI(window, true);
	}
}
