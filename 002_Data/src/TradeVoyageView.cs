/*
 * Trade voyage screen in the navigation stack. Initialize builds the world map view under mapRoot,
 * routes city and ship taps through a WorldMapViewController, creates the retire, voyage-event and
 * reward presenters, and subscribes to the trade ship's reactive state. Map buttons, retire
 * visuals and the reduce button refresh through ApplyWorldMapView when the current voyage event
 * changes. Between OnAppear and OnDisappear new voyage events pop up, but only in the normal trade
 * state and once the base UI has stopped animating. Initialize must run before Start, which uses
 * the controller Initialize creates.
 */
using System;
using UnityEngine;
using UniRx;
using Model;

public class TradeVoyageView : NavigationUI
{
	/// <summary>
	/// Crystal cost shown and charged for the reduce button before the trade tutorial is done; with
	/// 0 the use-crystal callback skips applyMethod.
	/// </summary>
	const int NeedReduceCrystalAmountInTutorial = 0;

	[SerializeField]
	UIScrollView scrollView;

	[SerializeField]
	Transform mapRoot;

	[SerializeField]
	GameObject retiringView;

	[SerializeField]
	UIButton retireButton;

	[SerializeField]
	UIButton myShipButton;

	[SerializeField]
	UIButton voyageReduceButton;

	[SerializeField]
	VoyageEventButton voyageEventButton;

	[SerializeField]
	VoyageStatusView voyageStatusView;

	[SerializeField]
	GameObject retireEffectPos;

	#pragma warning disable 0649
	[SerializeField]
	Prefab retireEffect;
	#pragma warning restore 0649

	[SerializeField]
	GameObject voyageReduceDisableSprite;

	[SerializeField]
	UILabel voyageReduceCrystalAmountLabel;

	#pragma warning disable 0649
	[SerializeField]
	Prefab orderSheetElementPrefab;
	#pragma warning restore 0649

	[SerializeField]
	Transform orderSheetElementPosition;

	[SerializeField]
	TradeShipRetireSkipWidget retireSkipWidget;

	public UIButton    RetireButton { get { return this.retireButton; } }
	public UIButton    MyShipButton { get { return this.myShipButton; } }

	TradeShipModel tradeShip;
	TradeShipVoyageEventModel shownVoyageEvent;
	WorldMapViewController mapViewController;
	TradeShipCityOrderSheetElementInMap element;

	/// <summary>
	/// Combined normal-state and base-UI-ready subscription, created in OnAppear and disposed in
	/// OnDisappear.
	/// </summary>
	IDisposable tradeStateDisposable;
	/// <summary>
	/// Event popup subscription, disposed on each trade-state value and on disappear before
	/// ObserveVoyageEvent may create a new one, so one popup observer runs at a time.
	/// </summary>
	CompositeDisposable voyageEventViewDisposable;

	TradeShipVoyageEventPresenter    voyageEventPresenter;
	TradeShipRetirePresenter         retirePresenter;
	TradeShipRewardPresenter         rewardPresenter;
	WorldMapView                     mapView;

	public WorldMapView    WorldMapView { get { return this.mapView; } }

	/// <summary>
	/// Set when the screen opens on an already waiting event, so that event pops up once although
	/// waiting events are otherwise skipped; cleared after the first popup.
	/// </summary>
	bool isPopupEventWaiting;

	/// <summary>
	/// 外部からの呼び出し用メソッド
	/// </summary>
	public void Initialize()
	{
		// 画面に表示している地図
		this.mapView = SingletonBehaviour<UIManager>.Instance.GenerateUI<WorldMapView>();
		// worldPositionStays false keeps the map's local layout when it is reparented under
		// mapRoot.
		this.mapView.transform.SetParent(this.mapRoot, false);
		this.AddChild(this.mapView, false);

		// 地図に貼り付いているスクロール周りの前処理をまとめたクラス
		this.mapViewController = new WorldMapViewController(
			this.mapView,
			OnSelectCity,
			OnSelectMyShip
		);

		this.tradeShip = Game.User.TradeShip;

		// The retire presenter is built first because the voyage event presenter takes it as a
		// dependency.
		retirePresenter = new TradeShipRetirePresenter(this, ShowRetireEffect);
		voyageEventPresenter = new TradeShipVoyageEventPresenter(tradeShip, navigation, retirePresenter);
		rewardPresenter = new TradeShipRewardPresenter(this, tradeShip);

		this.voyageStatusView.Initialize();

		this.retireSkipWidget.Initialize(null);

		this.tradeShip.CityOrder.Subscribe(
			(TradeShipCityOrderModel order) => {
				this.ApplyCityOrderView(order);
			}
		).AddTo(this);

		// Each voyaging-flag value makes a CurrentEvent subscription that refreshes the map, event
		// button, retire visuals and reduce button.
		TradeManager.ShipController.ReactiveIsVoyaging.Subscribe(
			_ => {
				TradeManager.VoyageController.CurrentEvent
					.Subscribe(
						currentEvent => this.ApplyWorldMapView(currentEvent)
					)
					.AddTo(this);
			}
		)
		.AddTo(this);

		// 自港に入港していれば画面をさっさと閉じるぞ
		IObservable<bool> popupObservable = TradeManager.ShipController.ReactiveIsVoyaging
			.Where(flag => flag)
			.SelectMany(_ => TradeManager.ShipController.ReactiveIsVoyaging)
			.Where(flag => !flag)
			.Where(flag => tradeShip.Voyage.IsArrival)
			// 港に入港してたら直ちに閉じろ
			.Where(flag => tradeShip.IsHome)
			// 通常通りの状態なら通知する
			.SelectMany(TradeManager.State.IsNormal)
			.Where(flag => flag);

		// The chain passes only after the flag goes true then false, arrival is reached, the ship
		// is home and IsNormal gives true; then the whole base UI closes.
		popupObservable
			.Subscribe(
				flag => {
					this.navigation.BaseUI.Close();
				}
			)
			.AddTo(this);

		// Without this flag, ObserveVoyageEvent would not pop up an event that was already waiting
		// when the screen opened.
		if (tradeShip.Voyage.IsEncounteringEvent &&
			tradeShip.Voyage.CurrentEvent.IsWaiting)
		{
			isPopupEventWaiting = true;
		}
	}

	void ApplyCityOrderView(TradeShipCityOrderModel order)
	{
		if (order != null) {
			// Each non-null order instantiates a new element; a null order destroys the element
			// created last.
			element = this.orderSheetElementPrefab.InstantiateTo<TradeShipCityOrderSheetElementInMap>(this.orderSheetElementPosition);
			element.Initialize(order, order.ReceivedCity, order.MstCityOrder);
		} else if (element != null) {
			UnityEngine.Object.Destroy(element.gameObject);
		}
	}

	void ApplyWorldMapView(TradeShipVoyageEventModel currentEvent)
	{
		mapViewController.Refresh();

		// Retire event: retiring view shown, button hidden. Other event: button shown for it. No
		// event: both hidden.
		if (currentEvent != null) {
			if (currentEvent.IsRetire) {
				UpdateRetiringVisual(true);
				voyageEventButton.InActivate();
			} else {
				UpdateRetiringVisual(false);
				voyageEventButton.Activate(currentEvent);
			}
		} else {
			voyageEventButton.InActivate();
			UpdateRetiringVisual(false);
		}

		RefreshReduceButton();
	}

	void RefreshReduceButton()
	{
		// While retiring the button is hidden; otherwise it is shown only during a voyage.
		if (this.tradeShip.IsRetiring.Value) {
			this.voyageReduceButton.gameObject.SetActive(false);
		} else {
			this.voyageReduceButton.gameObject.SetActive(this.tradeShip.IsVoyaging);
		}

		// Clickable only with no events being encountered; the disable sprite shows in exactly the
		// opposite case.
		voyageReduceButton.isEnabled = tradeShip.Voyage.EncountingEvents.Count == 0;
		voyageReduceDisableSprite.SetActive(tradeShip.Voyage.EncountingEvents.Count != 0);

		// Label matches the cost that OnVoyageReduceButton charges.
		if (tradeShip.Tutorial.IsDone) {
			voyageReduceCrystalAmountLabel.text = Game.Mst.TradeSetting.EncountHappningCrystal.ToString();
		} else {
			voyageReduceCrystalAmountLabel.text = NeedReduceCrystalAmountInTutorial.ToString();
		}
	}

	public override void Resume(bool animation)
	{
		base.Resume(animation);
		// Clearing this makes the next CurrentEvent value that ObserveVoyageEvent receives count
		// as new, so the current event can pop up again.
		shownVoyageEvent = null;

		mapViewController.Refresh();
	}

	void Start()
	{
		mapViewController.ScrollViewFocusToMyShipOrMyCity(scrollView);
	}

	IObservable<Unit> WaitBaseUIOpen()
	{
		// Emits once, on the first frame where navigation is set and its base UI is not animating,
		// then completes.
		return Observable.EveryUpdate()
			.SkipWhile (_ => this.navigation == null || this.navigation.BaseUI.IsAnimating)
			.Take(1)
			.AsUnitObservable();
	}
	
	protected override void OnAppear()
	{
		base.OnAppear();
		ApplyDistinationPin();

		// Nothing passes until WaitBaseUIOpen has emitted; after that, each IsNormal value tears
		// down the previous event observer, and only true starts a new one.
		tradeStateDisposable = TradeManager.State.IsNormal.CombineLatest(WaitBaseUIOpen(), (state, _) => state)
			.Subscribe(
				state => {
					// 一度購読を解除する
					if (this.voyageEventViewDisposable != null) {
						this.voyageEventViewDisposable.Dispose();
					}

					if (state) {
						ObserveVoyageEvent();
					}
				}
			)
			.AddTo(this);
	}

    protected override void OnDisappear()
	{
		base.OnDisappear();

		if (this.tradeStateDisposable != null) {
			this.tradeStateDisposable.Dispose();
		}

		if (this.voyageEventViewDisposable != null) {
			this.voyageEventViewDisposable.Dispose();
		}
	}

	void ObserveVoyageEvent()
	{
		this.voyageEventViewDisposable = new CompositeDisposable();

		// Added to both the composite and this view, so the observer ends on a state change, on
		// disappear or on destroy.
		TradeManager.VoyageController.CurrentEvent
			.Where(currentEvent => (currentEvent != null))
			.Subscribe(
				currentEvent => {
					// A popup needs a new Id and either a non-waiting event or
					// isPopupEventWaiting. Example: a waiting event arriving mid-voyage is
					// recorded but not shown. Since shownVoyageEvent is updated either way, the
					// same Id never pops up twice in a row.
					if (shownVoyageEvent == null ||
						currentEvent.Id != shownVoyageEvent.Id)
					{
						if (!currentEvent.IsWaiting ||
						    isPopupEventWaiting)
						{
							voyageEventPresenter.ShowVoyageEvent(currentEvent);
							isPopupEventWaiting = false;
						}
					}

					shownVoyageEvent = currentEvent;
				}
			)
			.AddTo(this.voyageEventViewDisposable)
			.AddTo(this);
	}

	void ApplyDistinationPin()
	{
		// While retiring no destination pin is shown; otherwise the pin marks the destination
		// city.
		if (tradeShip.Voyage.IsRetiring.Value) {
			mapViewController.ResetDestinationPin();
		} else {
			mapViewController.ShowDestinationPin(Game.User.TradeShip.DestinationCity);
		}
	}

	void UpdateRetiringVisual(bool isRetiring)
	{
		// Both are reset first so the retire button stays hidden when the ship is not
		// user-retirable.
		this.retiringView.SetActive(false);
		this.retireButton.gameObject.SetActive(false);
		ApplyDistinationPin();

		if (tradeShip.IsUserRetirable) {
			this.retireButton.gameObject.SetActive(!isRetiring);
		}

		this.retiringView.SetActive(isRetiring);
	}

	void OnSelectCity(MapCityIcon cityIcon)
	{
		// Home city: notice at the icon only. The city the ship is in: voyage city menu. Any other
		// city: detail view.
		if (cityIcon.MstCity.IsHome)
		{
			SingletonBehaviour<PopupMessageNotifier>.Instance.NoticeMessageOnUI(
				Localization.Format("TradeVoyageView.Notice.SelectedHome", UserDecorator.FamilyName(Game.User)),
				cityIcon.transform.position );
			return;
		}

		if ((tradeShip.IsCity
			&& tradeShip.CurrentCity.MstCity == cityIcon.MstCity))
		{
			SelectVoyageCity(cityIcon.transform);
			return;
		}

		ShowTradeCityDetailView(cityIcon.MstCity);
	}

	void ShowTradeCityDetailView(MstCity mstCity)
	{
		// If the user's trade ship has no model for this city, the detail view is built in its
		// unavailable form from master data.
		TradeShipCityModel targetCity =
			Game.User.TradeShip.Cities.Find(
				(TradeShipCityModel c) => {
					return c.MstCity == mstCity;
				}
			);

		TradeCityDetailView detailView = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeCityDetailView>();

		if (targetCity != null)
		{
			detailView.Initialize(targetCity);
		}
		else
		{
			detailView.InitializeForUnavailable(mstCity);
		}

		this.navigation.BaseUI.AddChild(detailView, true);
		this.navigation.PushUI(detailView, true);
	}

	void ShowTradeVoyageCityMenuView()
	{
		// No crew: the not-avatar message is queued through the tutorial manager under the retire
		// category. Crew without a captain: a plain message. Otherwise the city menu opens.
		if (tradeShip.AvatarContainers.Count == 0)
		{
			SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.TradeRetire, () => ConfirmWindow.GenerateOK(Localization.Get("TradeShip.WorldMap.Message.NotAvatar")), true);
		}
		else if (!tradeShip.AvatarContainers.Any(a => a.IsCaptain))
		{
			ConfirmWindow.GenerateOK(Localization.Get("TradeShip.WorldMap.Message.NotCaptain"));
		}
		else
		{
			TradeVoyageCityMenuView menuView = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeVoyageCityMenuView>("TradeVoyageCityMenuView");
			menuView.Initialize(tradeShip);
			navigation.BaseUI.AddChild(menuView, true);
			navigation.PushUI(menuView, true);
		}
	}

	void OnSelectMyShip()
	{
		// In a city with the reward pending, the reward is received first, from the ship's map
		// position; the ship view opens after it resolves.
		if (tradeShip.IsCity &&
			!tradeShip.Voyage.IsRewardReceived)
		{
			ReceiveVoyageReward(mapViewController.GetMyShipPosition())
				.Done(_ => ShowTradeShipView())
				.AddTo(this);
		}
		else
		{
			ShowTradeShipView();
		}
	}

	void ShowTradeShipView()
	{
		TradeShipView view = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeShipView>("TradeShipView");
		navigation.BaseUI.AddChild(view, true);
		navigation.PushUI(view, true);
		// With an event already seen, the ship view opens on that event.
		if (null != shownVoyageEvent) {
			view.InitializeWithEvent(shownVoyageEvent);
		} else {
			view.Initialize();
		}
	}

	void SelectVoyageCity(Transform buttonPosition)
	{
		// At home no city menu is offered; elsewhere a pending voyage reward is received before
		// the menu opens.
		if (tradeShip.IsHome) {
			return;
		}

		if (tradeShip.Voyage.IsRewardReceived) {
			ShowTradeVoyageCityMenuView();
		} else {
			ReceiveVoyageReward(buttonPosition)
				.Done(_ => ShowTradeVoyageCityMenuView())
				.AddTo(this);
		}
	}

	UniPromise.Promise<Unit>    ReceiveVoyageReward(Transform homingBasePosition)
	{
		// After the reward resolves, the map and buttons refresh from the current event; the
		// result is reduced to Unit.
		return rewardPresenter.Receive(tradeShip.CurrentCity, homingBasePosition.position)
			.Done(_ => {
				ApplyWorldMapView(tradeShip.Voyage.CurrentEvent);
			})
			.AsUnit();
	}

	void ShowRetireEffect()
	{
		retireEffect.InstantiateTo(retireEffectPos.transform);
	}

	public void ScrollToCity(MstCity mstCity)
	{
		mapViewController.ScrollViewScrollToCity(scrollView, mstCity);
	}

	public void OnMyShipButton()
	{
		// Like OnSelectMyShip, except the reward is received whenever the ship is not voyaging and
		// the reward is pending.
		if (!tradeShip.IsVoyaging &&
			!tradeShip.Voyage.IsRewardReceived)
		{
			ReceiveVoyageReward(mapViewController.GetMyShipPosition())
				.Done(_ => ShowTradeShipView())
				.AddTo(this);
		}
		else
		{
			ShowTradeShipView();
		}
	}

	public void OnRetireButton()
	{
		// Retire route in priority order: in a city, during an event, then plain voyaging; if none
		// applies, the tap does nothing.
		if (tradeShip.IsCity)
		{
			retirePresenter.RetireInCity();

		}
		else if (tradeShip.Voyage.CurrentEvent != null)
		{
			retirePresenter.RetireFromEvent(tradeShip.Voyage.CurrentEvent);

		}
		else if (tradeShip.IsVoyaging)
		{
			retirePresenter.RetireInVoyage();
		}
	}

	public void OnVoyageEventButton()
	{
		// Reopens the last event ObserveVoyageEvent saw; null is passed when none has been seen
		// since Resume.
		voyageEventPresenter.ShowVoyageEvent(shownVoyageEvent);
	}

	public void OnVoyageReduceButton()
	{
		SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.TradeEncountNextHappening, null, true);

		// Same cost as the label set in RefreshReduceButton.
		int needCrystalAmount = tradeShip.Tutorial.IsDone ? Game.Mst.TradeSetting.EncountHappningCrystal : NeedReduceCrystalAmountInTutorial;

		UseDiamondWindow window = UseDiamondWindow.GenerateYesNo(
			Localization.Get("TradeShip.TradeVoyageView.Reduce.Message"),
			needCrystalAmount,
			Localization.Get("TradeShip.TradeVoyageView.Reduce.NoticeMessage")
		);

		// Comparing r to l sorts the label layers by name in descending order.
		window.SortLabelLayer(
			delegate(Transform l, Transform r) {
				return string.Compare(r.name, l.name);
			}
		);

		window.onUseCrystal = applyMethod => {
			// With a cost of 0 no crystals are applied, but the window still closes and the next
			// happening is still requested.
			if (needCrystalAmount > 0) {
				applyMethod(needCrystalAmount, UnityEngine.Vector3.zero);
			}

			window.Close();

			// A Conflict result shows its message in an OK window.
			TradeManager.VoyageController.EncountNextHappening()
				.Conflict(msg => {
					ConfirmWindow.GenerateOK(msg);
				})
				.AddTo(this);
		};
	}
}
