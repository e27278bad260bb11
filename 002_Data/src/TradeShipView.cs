/*
 * Hosts the main trade ship screen as a five-tab container: status, destination, container, charge
 * and confirm. Initialize builds the tab-to-UI list, choosing a home or city charge view, and
 * enables or disables tabs from the ship's state. It then picks the starting tab from the saved
 * preference, a tutorial override or the ship's state, and hooks the tab controller. Each tab's UI
 * is initialized lazily, only the first time it is about to be shown. Tab activation is
 * re-evaluated whenever an avatar is deleted.
 */
using UniRx;
using UnityEngine;
using System.Collections.Generic;
using UniLinq;
using System;

/// <summary>
/// メインの交易船画面
/// </summary>
public class TradeShipView : NavigationTabUI
{
	/// <summary>
	/// PlayerPrefs key holding the last selected tab index. OnChangeUI writes it, and Initialize
	/// reads it with a default of 0 (Status).
	/// </summary>
	private const string TabPrefsKey = "Beldatra/littlebigfamily/TradeShipView/Tab";

	[SerializeField] private UILabel durabilityLabel;

	private TradeShipModel tradeShip;
	private TradeShipVoyageEventModel voyageEvent;
	/// <summary>
	/// Set in WillChangeUI before the tab's UI is initialized, so observers see the new view first.
	/// </summary>
	private ReactiveProperty<BaseUI> currentView = new ReactiveProperty<BaseUI>();
	/// <summary>
	/// Records which tab UIs have already been initialized, so each Initialize call runs only once
	/// per screen.
	/// </summary>
	private List<BaseUI> initializedUIs = new List<BaseUI>();

	public IReadOnlyReactiveProperty<BaseUI> CurrentView
	{
		get	{ return currentView; }
	}

	private List<TabRelation> tabs = new List<TabRelation>();

	/// <summary>
	/// The enum order must match the tab bar element indices and the order of the tabs list,
	/// because CurrentTab, ApplyTabState and ChangeTab convert between them by casting.
	/// </summary>
	public enum Tab
	{
		Status,
		Destination,
		Container,
		Charge,
		Confirm
	}

	private struct TabRelation
	{
		public TabRelation(UITabBarElementBase element, BaseUI ui)
		{
			TabBarElement = element;
			UI = ui;
		}

		public UITabBarElementBase TabBarElement { get; private set; }
		public BaseUI UI { get; private set; }
	}

	public Tab CurrentTab
	{
		get { return (Tab)tabBarController.SelectedIndex; }
	}

	/// <summary>
	/// Holds one enabled flag per tab; ApplyTabState copies each flag onto its tab button.
	/// </summary>
	public struct TabState
	{
		public bool status;
		public bool destination;
		public bool container;
		public bool charge;
		public bool confirm;
	}

	/// <summary>
	/// Each preset property returns a new struct on every read.
	/// </summary>
	private static TabState DefaultTabState
	{
		get	{ return new TabState(){ status = true, destination = true, container = true, charge = true, confirm = true }; }
	}

	private static TabState VoyageTabState
	{
		get { return new TabState(){ status = true, destination = false, container = true, charge = false, confirm = false }; }
	}

	private static TabState VoyageInOutOfFuelTabState
	{
		get { return new TabState(){ status = true, destination = false, container = true, charge = true, confirm = false }; }
	}

	private static TabState RetireTabState
	{
		get { return new TabState(){ status = false, destination = false, container = false, charge = false, confirm = true }; }
	}

	private static TabState NotAvatarContainerState
	{
		get { return new TabState(){ status = false, destination = false, container = true, charge = false, confirm = false }; }
	}

	public void Initialize()
	{
		Initialize((Tab)PlayerPrefs.GetInt(TabPrefsKey, 0));
	}

	/// <summary>
	/// voyageEvent must be stored before Initialize, because tab activation, tab selection and the
	/// charge view's setup all read it.
	/// </summary>
	public void InitializeWithEvent(TradeShipVoyageEventModel voyageEvent)
	{
		this.voyageEvent = voyageEvent;
		Initialize();
	}

	private void Initialize(Tab selectedTab)
	{
		tradeShip = Game.User.TradeShip;

		TradeShipChargeView chargeView;
		if (tradeShip.IsHome)
		{
			chargeView = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeShipHomeChargeView>();
		}
		else
		{
			chargeView = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeShipCityChargeView>();
		}
		
		// The order here defines the Tab indices. Element i of the tab bar is paired with the UI
		// for Tab i.
		tabs = new List<TabRelation>{
			new TabRelation(tabBar.TabBarElements[0], SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeShipStatusView>()),
			new TabRelation(tabBar.TabBarElements[1], SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeSelectCityView>()),
			new TabRelation(tabBar.TabBarElements[2], SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeShipContainerView>()),
			new TabRelation(tabBar.TabBarElements[3], chargeView),
			new TabRelation(tabBar.TabBarElements[4], SingletonBehaviour<UIManager>.Instance.GenerateUI<ConfirmVoyageView>()),
		};

		// Activation runs before selection because SetupTabSelection checks whether a tab button
		// is enabled.
		SetupTabActivation();
		var selectedIndex = (int)SetupTabSelection(selectedTab);

		tabBarController.WillChangeUI += WillChangeUI;
		tabBarController.OnChangeUI += OnChangeUI;
		// Runs on tab changes. If the ship is retiring, it navigates back and rejects the change.
		// Otherwise the change is allowed unless CheckArrived returns true.
		tabBarController.Interceptor = (index) => {
			if (tradeShip.IsRetiring.Value)
			{
				navigation.Back();
				return false;
			}

			return !TradeDecorator.CheckArrived(this);
		};
		SetTabUIs(tabs.Select(r => r.UI).ToList(), selectedIndex);

		// アバターコンテナが0になったら、残りのコンテナタブをOFFにする
		SingletonBehaviour<AvatarManager>.Instance.OnDeleteObservable.Subscribe(_ => {
			SetupTabActivation();
		}).AddTo(this);
	}

	private void SetupTabActivation()
	{
		// Conditions are checked in priority order: retiring, then out of fuel on this event, then
		// voyaging, then no avatar containers away from home, then the default.
		if (tradeShip.Voyage.IsRetiring.Value)
		{
			ApplyTabState(RetireTabState);
		}
		else if (voyageEvent != null && voyageEvent.IsOutOfFuel)
		{
			ApplyTabState(VoyageInOutOfFuelTabState);
		}
		else if (tradeShip.IsVoyaging)
		{
			ApplyTabState(VoyageTabState);
		}
		else if (tradeShip.AvatarContainers.Count == 0 && !tradeShip.IsHome)
		{
			ApplyTabState(NotAvatarContainerState);
		}
		else
		{
			ApplyTabState(DefaultTabState);
		}
	}

	/// <summary>
	/// The tutorial's forced tab wins outright. Otherwise, voyage states can force Confirm or
	/// Charge, a saved index that is out of range or disabled falls back to Status, and the
	/// no-avatar-container case finally forces Container. For example, a saved Charge tab while
	/// voyaging normally is disabled by VoyageTabState, so the result is Status.
	/// </summary>
	private Tab SetupTabSelection(Tab selectedTab)
	{
		if (TradeTutorial.ForceSelectedTab != null)
		{
			return TradeTutorial.ForceSelectedTab.Value;
		}

		if (tradeShip.IsVoyaging)
		{
			if (tradeShip.Voyage.IsRetiring.Value)
			{
				// 航路の中止が指定されていたら確認タブへ
				selectedTab = Tab.Confirm;
			}
			else if (voyageEvent != null && voyageEvent.IsOutOfFuel)
			{
				// 航海中に燃料切れになった場合強制タブ移動
				selectedTab = Tab.Charge;
			}
		}

		if ((int)selectedTab >= tabs.Count || !tabs[(int)selectedTab].TabBarElement.Button.isEnabled)
		{
			selectedTab = Tab.Status;
		}

		// This check comes after the fallback so it overrides it. Container is the only tab that
		// NotAvatarContainerState enables.
		if (tradeShip.AvatarContainers.Count == 0 && !tradeShip.IsHome)
		{
			selectedTab = Tab.Container;
		}

		return selectedTab;
	}

	private void WillChangeUI(BaseUI ui)
	{
		currentView.Value = ui;
		InitializeUI(ui);
	}

	private void OnChangeUI(BaseUI ui)
	{
		// Saves the index after every completed tab change, so the next Initialize reopens this
		// tab.
		PlayerPrefs.SetInt(TabPrefsKey, tabBarController.SelectedIndex);
	}

	private void InitializeUI(BaseUI ui)
	{
		if (initializedUIs.Contains(ui))
		{
			return;
		}

		if (ui is TradeShipStatusView)
		{
			(ui as TradeShipStatusView).Initialize();
		}
		else if (ui is TradeSelectCityView)
		{
			(ui as TradeSelectCityView).Initialize();
		}
		else if (ui is TradeShipChargeView)
		{
			var chargeView = ui as TradeShipChargeView;
			// The charge view receives the voyage event when one was passed to
			// InitializeWithEvent.
			if (voyageEvent != null)
			{
				chargeView.InitializeWithEvent(voyageEvent);
			}
			else
			{
				chargeView.Initialize();
			}
		}
		else if (ui is TradeShipContainerView)
		{
			(ui as TradeShipContainerView).Initialize();
		}
		else if (ui is ConfirmVoyageView)
		{
			(ui as ConfirmVoyageView).Initialize(ChangeTab);
		}

		initializedUIs.Add(ui);
	}

	private void ChangeTab(Tab tab)
	{
		tabBarController.SelectedIndex = (int)tab;
	}

	protected override void OnAppear()
	{
		base.OnAppear();

		// Inserts the trade-retire supplemental tutorial under the same condition that limits the
		// screen to the container tab.
		if (tradeShip.AvatarContainers.Count == 0 && !tradeShip.IsHome)
		{
			SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.TradeRetire);
		}
	}

	/// <summary>
	/// Requires that Initialize has built the tabs list, because it indexes tabs by each Tab value.
	/// </summary>
	public void ApplyTabState(TabState tabState)
	{
		var status = tabs[(int) Tab.Status];
		status.TabBarElement.Button.isEnabled = tabState.status;

		// route
		var route = tabs[(int) Tab.Destination];
		route.TabBarElement.Button.isEnabled = tabState.destination;

		// contener
		var container = tabs[(int) Tab.Container];
		container.TabBarElement.Button.isEnabled = tabState.container;

		// charge
		var charge = tabs[(int) Tab.Charge];
		charge.TabBarElement.Button.isEnabled = tabState.charge;

		// confirm
		var confirm = tabs[(int) Tab.Confirm];
		confirm.TabBarElement.Button.isEnabled = tabState.confirm;
	}

	public UITabBar TabBar { get { return tabBar; } }
}
