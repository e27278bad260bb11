/*
 * Port menu for the trade ship's current city. Initialize binds the ship and city, then fills the
 * header, city picture, friendship gauge, enhance button and order widget. Each button opens a
 * sub-screen; most first pass a dress-code check and go through a tutorial insert that runs the
 * opening as a callback. In cities that allow money trade, the exchange button leads to the coin
 * shop and its icons are shown; otherwise it opens the barter exchange view.
 */
using UnityEngine;

/// <summary>
/// 港メニュー
/// </summary>
public class TradeVoyageCityMenuView : NavigationUI
{
	[SerializeField] private TradeCityIcon cityIcon;
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UIButton exchangeButton;
	[SerializeField] private GameObject exchangeIcons;
	[SerializeField] private GameObject coinShopIcons;

	[SerializeField] private UIButton modifyButton;

	[SerializeField] private UITextureLoader cityImage;
	[SerializeField] private TradeShipCityOrderWidget cityOrderWidget;

	[SerializeField] private TradeCityFriendshipStepSlider friendshipStep;
	[SerializeField] private SliderAnimation friendshipPoint;

	[SerializeField] private GameObject noCityEnhanceView;
	[SerializeField] private UIButton cityEnhanceButton;
	[SerializeField] private UILabel cityEnhanceButtonLabel;

	private TradeShipModel tradeShip;
	private TradeShipCityModel currentCity;

	public TradeVoyageCityMenuView()
	{
	}

	public void Initialize(TradeShipModel tradeShip)
	{
		this.tradeShip = tradeShip;
		currentCity = tradeShip.CurrentCity;
		cityIcon.MstCity = currentCity.MstCity;
		titleLabel.text = currentCity.MstCity.Name;
		SetupCity();
	}

	private void SetupCity()
	{
		cityImage.Load(currentCity.MstCity.CityMenuAssetPath);
		// Friendship data is looked up in the user's city list by master id; if the city is
		// missing, the step, slider maximum and value are all zeroed.
		var cityModel = Game.User.TradeShip.Cities.Find(c => c.MstCity.Id == currentCity.MstCity.Id);
		if (cityModel != null)
		{
			friendshipStep.Initialize(cityModel.FriendshipLevel);
			friendshipPoint.MaxValue = cityModel.CityLevelMax;
			friendshipPoint.SetValue(TradeDecorator.FriendshipSliderPoint(cityModel));
		}
		else
		{
			friendshipStep.Initialize(0);
			friendshipPoint.MaxValue = 0;
			friendshipPoint.SetValue(0);
		}
		cityEnhanceButton.isEnabled = currentCity.IsAvailableEnhance;
		cityOrderWidget.Initialize(tradeShip, currentCity);
		noCityEnhanceView.SetActive(!currentCity.IsAvailableEnhance);
		// The Awabi enhance group uses the Okinawa label key; every other group builds the key
		// from its own name.
		var enhanceGroup = currentCity.MstCity.EnhanceGroup != CityEnhanceGroup.Awabi ? currentCity.MstCity.EnhanceGroup : CityEnhanceGroup.Okinawa;
		cityEnhanceButtonLabel.text = Localization.Get("TradeShip.CityEnhance.Group.Field." + enhanceGroup);
		exchangeIcons.SetActive(!currentCity.MstCity.CanMoneyTrade);
		coinShopIcons.SetActive(currentCity.MstCity.CanMoneyTrade);
	}

	// 港情報
	public void OnDetailButton()
	{
		// Ignored while the view is animating, so no screen is pushed in the middle of a
		// transition.
		if (IsAnimating) return;
		var ui = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeCityDetailView>();
		ui.Initialize(currentCity);
		navigation.BaseUI.AddChild(ui, reparent: true);
		navigation.PushUI(ui);
	}

	// 買物
	public void OnExchangeButton()
	{
		// Nothing opens when the dress-code check fails; after the tutorial insert, the city's
		// money-trade flag chooses between the barter view and the coin shop.
		if (!TradeDecorator.CheckDressCode(currentCity)) return;

		if (!currentCity.MstCity.CanMoneyTrade)
		{
			SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.TradeExchange, () =>
			{
				var ui = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeExchangeView>();
				ui.Initialize(currentCity);
				navigation.BaseUI.AddChild(ui, reparent: true);
				navigation.PushUI(ui);
			});
		}
		else
		{
			SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.TradeCoinTransaction, () =>
			{
				var ui = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeShipCoinShopView>();
				ui.Initialize();
				navigation.BaseUI.AddChild(ui, reparent: true);
				navigation.PushUI(ui);
			});
		}
	}

	// 改装
	public void OnModifyButton()
	{
		if (!TradeDecorator.CheckDressCode(currentCity)) return;

		var category = SupplementalTutorialModel.Categories.TradeEnhance;
		// Hornedowl cities use the improve tutorial instead of the enhance one but open the same
		// enhance view.
		if (currentCity.MstCity.IsHornedowl) category = SupplementalTutorialModel.Categories.TradeImprove;
		SingletonBehaviour<TutorialManager>.Instance.Insert(category, () =>
		{
			var ui = SingletonBehaviour<UIManager>.Instance.GenerateUI<CityProductEnhanceView>();
			ui.Initialize(currentCity);
			navigation.BaseUI.AddChild(ui, reparent: true);
			navigation.PushUI(ui);
		});
	}

	// 船状態を確認する
	public void OnMyShipButton()
	{
		// Unlike the other handlers, this skips the dress-code check and tutorial, and initializes
		// the ship view after pushing it.
		var ui = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeShipView>();
		navigation.BaseUI.AddChild(ui, reparent: true);
		navigation.PushUI(ui);
		ui.Initialize();
	}

	// 打ち上げパーティ
	public void OnPartyButton()
	{
		if (!TradeDecorator.CheckDressCode(currentCity)) return;

		SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.TradeParty, () =>
		{
			// The party window is presented directly instead of being pushed onto the navigation
			// stack.
			var window = SingletonBehaviour<UIManager>.Instance.PresentUI<CityPartyAvatarSelectWindow>();
			window.Initialize();
		});
	}

	// お土産ショップ
	public void OnSouvenirShop()
	{
		if (!TradeDecorator.CheckDressCode(currentCity)) return;

		SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.TradeSouvenirShop, () =>
		{
			var cityUI = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeShipSouvenirShopView>();
			// Reads the current city from the user's ship again instead of using the cached field.
			cityUI.Initialize(Game.User.TradeShip.CurrentCity);
			navigation.BaseUI.AddChild(cityUI, reparent: true);
			navigation.PushUI(cityUI);
		});
	}
}
