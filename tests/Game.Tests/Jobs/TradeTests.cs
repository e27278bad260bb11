using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Trade ship jobs 56 to 62, each from the harbor's tap in the town, the ship at home, at sea or in port as the served user gives it.</summary>
public class TradeTests : SceneTest
{
	// Runs until a request that starts so ("Patch /api/trade_ship/charge_fuel") has gone out; returns it.
	string Sent(string request)
	{
		Until(() => Requests.Any(s => s.StartsWith(request)), request);
		return Requests.Last(s => s.StartsWith(request));
	}

	// The windows that the test has used.
	readonly HashSet<Component> used = new HashSet<Component>();

	// The last opened of its class that is open and not used yet.
	T Open<T>() where T : Component
	{
		T found = null;
		Until(() =>
		{
			found = Object.FindObjectsOfType<T>().LastOrDefault(c => c.gameObject.activeInHierarchy && !used.Contains(c));
			return found != null && !(found is BaseUI && ((BaseUI)(Component)found).IsAnimating) && used.Add(found);
		}, typeof(T).Name + " is open");
		return found;
	}

	// RunUntil with the tips closed, its failure telling the windows open and the exceptions logged.
	void Until(System.Func<bool> done, string what)
	{
		try {
			RunUntil(() => CloseTips() && done(), what);
		} catch (Xunit.Sdk.XunitException e) {
			throw new Xunit.Sdk.XunitException(e.Message + " [" + string.Join("; ", Object.FindObjectsOfType<BaseUI>()
				.Where(w => w.gameObject.activeInHierarchy).Select(w => w.name)) + "] " + string.Join("\n", Exceptions));
		}
	}

	// The harbor tapped in the town, the trade ship's view open.
	TradeShipView OpenHarbor()
	{
		ReadyIngame();
		Object.FindObjectsOfType<TradeShipHarbor>().Single().OnTap(true);
		var view = Open<TradeShipView>();
		Open<TradeShipStatusView>();
		return view;
	}

	// The user at the harbor's rank (2), the trade tutorial done, the ship in harbor as the change leaves it.
	static ServedUser ShipInHarbor(System.Action<Newtonsoft.Json.Linq.JToken> ship)
	{
		return new ServedUser(u =>
		{
			u["user"]["status"]["mstRankId"] = 2;
			u["user"]["status"]["rankPoint"] = 150;
			u["tradeShip"]["tradeShipStatus"]["tutorialState"] = true;
			ship(u["tradeShip"]);
		});
	}

	// The view's tab tapped; its view once open.
	T Tab<T>(TradeShipView view, TradeShipView.Tab tab) where T : BaseUI
	{
		view.GetComponentInChildren<UITabBar>().TabBarElements[(int)tab].SendMessage("OnClick");
		return Open<T>();
	}

	[Fact]
	public void CrewCargoAndFuelMakeTheShipReady()
	{
		// The ship's fuel 40 of 100.
		using (ShipInHarbor(ship => ship["tradeShipStatus"]["fuel"] = 40))
		{
			var view = OpenHarbor();
			var user = Game.User;
			var ship = user.TradeShip;
			var bread = user.Items.AmountOfItem(4);
			var coals = user.Items.AmountOfItem(Game.Mst.TradeSetting.CoalItem.Id);

			// Crew: Edmund and Arthur picked, Arthur made captain.
			var cargo = Tab<TradeShipContainerView>(view, TradeShipView.Tab.Container);
			cargo.OnAvatarSelectButton();
			var crew = Open<TradeShipAvatarSelectView>();
			foreach (var id in new[] { 401, 1 })
				Object.FindObjectsOfType<TradeShipAvatarSelectElement>().First(e => e.Container != null && e.Container.AvatarId == id).OnSelect();
			crew.OnDecide();
			var captain = Open<TradeShipCaptainSelectView>();
			Object.FindObjectsOfType<TradeShipAvatarSelectElement>().First(e => e.gameObject.activeInHierarchy && e.Container != null && e.Container.AvatarId == 1).OnSelect();
			captain.OnDecide();
			Assert.Contains("add_containers[0][avatar_id]=401&add_containers[1][is_captain]=true&add_containers[1][avatar_id]=1",
				Sent("Patch /api/trade_ship/avatar_containers/edit"));

			// Cargo: a loaf of bread from the barn. (The cargo view, back, stays "animating": its buttons' handlers are called.)
			Until(() => cargo.gameObject.activeInHierarchy && ship.CaptainAvatarId == 1, "the crew is on board");
			cargo.OnItemSelectButton();
			var goods = Open<TradeShipProductSelectView>();
			Object.FindObjectsOfType<TradeShipUserInventoryElement>().First(e => e.StagingProductContainer != null && e.StagingProductContainer.ProductId == 4).SendMessage("OnSelect");
			goods.GetComponentInChildren<SetAmountView>().OnTapPlusAmountButton(0);
			goods.OnUpdateContainer();
			Assert.Equal("Patch /api/trade_ship/product_containers/edit?add_containers[0][category]=0&add_containers[0][product_id]=4",
				Sent("Patch /api/trade_ship/product_containers/edit"));
			Until(() => cargo.gameObject.activeInHierarchy && ship.ProductContainers.Count == 1, "the bread is on board");

			// Fuel: a coal from the barn.
			var panel = Tab<TradeShipHomeChargeView>(view, TradeShipView.Tab.Charge).GetComponentInChildren<TradeShipHomeChargeFuelPanel>();
			panel.GetComponentInChildren<SetAmountView>().OnTapPlusAmountButton(0);
			panel.OnChargeFuelButtonClick();
			Assert.Equal("Patch /api/trade_ship/charge_fuel?coal_amount=1&refined_coal_amount=0&crystal_amount=0", Sent("Patch /api/trade_ship/charge_fuel"));
			Until(() => ship.CurrentFuel == 100, "the ship is fuelled");

			Assert.Equal(new[] { 1, 401 }, ship.AvatarContainers.Select(c => c.AvatarId).OrderBy(i => i));
			Assert.Equal(bread - 1, user.Items.AmountOfItem(4));
			Assert.Equal(coals - 1, user.Items.AmountOfItem(Game.Mst.TradeSetting.CoalItem.Id));
			Assert.Empty(Exceptions);
		}
	}

	[Fact]
	public void CrewMemberPickedBeforeASortIsTakenOnBoard()
	{
		// Arthur on board as captain.
		using (ShipInHarbor(ship => ship["avatarContainers"] = Newtonsoft.Json.Linq.JArray.Parse("[{ \"id\": 11, \"tradeShipId\": 1, \"avatarId\": 1, \"isCaptain\": true }]")))
		{
			var view = OpenHarbor();

			// Edmund picked, the crew sorted by voyaging skill, then decided.
			Tab<TradeShipContainerView>(view, TradeShipView.Tab.Container).OnAvatarSelectButton();
			var crew = Open<TradeShipAvatarSelectView>();
			Object.FindObjectsOfType<TradeShipAvatarSelectElement>().First(e => e.Container != null && e.Container.AvatarId == 401).OnSelect();
			crew.OnSortButton();
			var sort = Open<AvatarSortView>();
			sort.OnVoyaging();
			sort.OnSort();
			crew.OnDecide();

			Assert.Contains("add_containers[0][avatar_id]=401", Sent("Patch /api/trade_ship/avatar_containers/edit"));
			Assert.Empty(Exceptions);
		}
	}

	[Fact]
	public void ShipSetsOffForTheChosenCity()
	{
		// Arthur on board as captain, the tank full (100: short of the route's 120), no cargo.
		using (ShipInHarbor(ship => ship["avatarContainers"] = Newtonsoft.Json.Linq.JArray.Parse("[{ \"id\": 11, \"tradeShipId\": 1, \"avatarId\": 1, \"isCaptain\": true }]")))
		{
			var view = OpenHarbor();
			var ship = Game.User.TradeShip;

			// The second city picked on the map and decided.
			var map = Tab<TradeSelectCityView>(view, TradeShipView.Tab.Destination);
			map.WorldMapView.CityIcons.Single(c => c.MstCity.Id == 2).OnClicked();
			Open<TradeCitySelectPanel>().OnDecide();
			Assert.Equal("Patch /api/trade_ship/select_destination?mst_city_id=2", Sent("Patch /api/trade_ship/select_destination"));
			Until(() => ship.DestinationCity != null && ship.DestinationCity.Id == 2, "the destination is set");

			// Set sail: the captain's two warnings (fuel short of the route, no cargo) accepted.
			Tab<ConfirmVoyageView>(view, TradeShipView.Tab.Confirm).OnVoyageButton();
			foreach (var warning in new[] { "TradeShip.CaptainMessage.FuelNotEnough", "TradeShip.CaptainMessage.ProductContainerEmpty" })
			{
				var confirm = Open<AvatarConfirmWindow>();
				Assert.Contains(confirm.GetComponentsInChildren<UILabel>(), l => l.text == warning);
				confirm.OnOKButtonClicked();
			}
			Sent("Post /api/trade_ship/voyage");
			Until(() => ship.IsVoyaging && !view, "the ship sets off and the trade window closes");

			Assert.Equal(2, ship.Voyage.ToCity.Id);
			Assert.Empty(Exceptions);
		}
	}

	// The answer the server gave at that path: the ship's state as it left it.
	static Newtonsoft.Json.Linq.JObject Answer(string path)
	{
		return Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(GameHarness.ServerData, path)));
	}

	// The ship at sea as the voyage's answer left it, Arthur on board as captain.
	static ServedUser ShipAtSea()
	{
		return ShipInHarbor(ship =>
		{
			var voyage = Answer("api/trade_ship/voyage.json");
			ship["tradeShipVoyage"] = voyage["tradeShipVoyage"];
			ship["tradeShipStatus"] = voyage["tradeShipStatus"];
			ship["avatarContainers"] = Newtonsoft.Json.Linq.JArray.Parse("[{ \"id\": 11, \"tradeShipId\": 1, \"avatarId\": 1, \"isCaptain\": true }]");
		});
	}

	[Fact]
	public void StormMetAtSeaIsWeathered()
	{
		using (ShipAtSea())
		{
			// The harbor tapped: the voyage's map, and the storm that the ship meets.
			ReadyIngame();
			Object.FindObjectsOfType<TradeShipHarbor>().Single().OnTap(true);
			var map = Open<TradeVoyageView>();
			var storm = Open<TradeVoyageEventView>();
			var ship = Game.User.TradeShip;

			// The crew weathers it.
			storm.OnPositiveDecideButton();
			Assert.Equal("Patch /api/trade_ship/voyage/event_action_decide?voyage_event_id=31&voyage_event_selection=" + (int)VoyageEventSelection.Positive,
				Sent("Patch /api/trade_ship/voyage/event_action_decide"));
			// Its result seen and closed, the event's window closes on the voyage's map.
			var window = Object.FindObjectsOfType<TradeVoyageHappeningWindow>().Single();
			Open<TradeVoyageEventResultView>().CloseView();
			Until(() => !window, "the event's window is closed");

			// The ship's diary from its status, read to its end: its second page the quiet days after the storm, with a tip.
			map.OnMyShipButton();
			Open<TradeShipStatusView>().OnVoyageDiaryButton();
			var diary = Open<TradeVoyageDiaryWindow>();
			Until(() => Object.FindObjectsOfType<TradeVoyageCompleteView>().Any(), "the diary is shown");
			diary.NextDiaryButton();
			var tip = Object.FindObjectsOfType<TradeVoyageDiaryView>().Single().transform.Find("diaryTextLabel").GetComponent<UILabel>().text;
			for (var next = diary.transform.Find("nextDiaryButton").gameObject; next.activeSelf; )
				diary.NextDiaryButton();

			Assert.Equal("The sea was calm all day.", tip);
			Assert.True(ship.Voyage.SearchEvent(31).IsUserSelected);
			Assert.True(ship.Voyage.SearchEvent(31).IsPositiveSelected);
			Assert.Empty(Exceptions);
		}
	}

	// The ship in the port of Hilminer (city 2) as the server data's state holds it, the voyage's reward received, and as the change leaves it.
	static ServedUser ShipInPort(System.Action<Newtonsoft.Json.Linq.JToken> ship = null)
	{
		return ShipInHarbor(s =>
		{
			((Newtonsoft.Json.Linq.JObject)s).Merge(Answer("api/user/states/ship_in_port.json")["tradeShip"]);
			if (ship != null)
				ship(s);
		});
	}

	// The harbor tapped, the port on the voyage's map tapped: the port's menu.
	TradeVoyageCityMenuView OpenPort()
	{
		ReadyIngame();
		Object.FindObjectsOfType<TradeShipHarbor>().Single().OnTap(true);
		Open<TradeVoyageView>().WorldMapView.CityIcons.Single(c => c.MstCity.Id == 2).OnClicked();
		return Open<TradeVoyageCityMenuView>();
	}

	[Fact]
	public void GoodsBoughtAndSoldInPort()
	{
		// The ship's purse 100.
		using (ShipInPort())
		{
			// The coin shop: a loaf of bread bought (20, 10 % off at the port's friendship level 1).
			var menu = OpenPort();
			menu.OnExchangeButton();
			var ship = Game.User.TradeShip;
			var shop = Open<TradeShipCoinShopView>();
			Until(() => Object.FindObjectsOfType<TradeCityProductElement>().Any(e => e.MstCityProduct.Id == 2), "the shop lists bread");
			Object.FindObjectsOfType<TradeCityProductElement>().First(e => e.MstCityProduct.Id == 2).GetComponentInChildren<SelectionMark>().OnClicked();
			shop.GetComponentInChildren<CoinShopTransactContent>().OnBuyButton();
			Open<ConfirmWindow>().OnOKButtonClicked();
			Assert.Equal("Patch /api/trade_ship/product_containers/buy?mst_city_product_id=2&amount=1", Sent("Patch /api/trade_ship/product_containers/buy"));
			Until(() => ship.ProductContainers.Count == 1 && ship.CurrentMoney == 82, "the bread is on board");

			// The hold: the bread sold for half its price here (20).
			var cutin = Open<CutinTradeExchangePerform>();
			Until(() => !cutin, "the cut-in has played");
			shop.OnContainerShipButton();
			var hold = Open<TradeShipContainerShopView>();
			Until(() => Object.FindObjectsOfType<TradeShipContainerShopItem>().Any(), "the hold lists the bread");
			Object.FindObjectsOfType<TradeShipContainerShopItem>().Single().GetComponentInChildren<SelectionMark>().OnClicked();
			hold.OnSellButton();
			Open<ConfirmWindow>().OnOKButtonClicked();
			Assert.Equal("Patch /api/trade_ship/product_containers/sell?sell_container_ids[]=41", Sent("Patch /api/trade_ship/product_containers/sell"));
			Until(() => ship.CurrentMoney == 82 + 10, "the bread is sold");
			Assert.Empty(ship.ProductContainers);

			// The souvenir shop: two of the decoration (souvenir 1, 2 crystals each) bought from its decorations' tab.
			var crystals = Game.User.Crystal;
			var tables = Game.User.StoredFacilities.AmountOfFacility(151);
			menu.OnSouvenirShop();
			var souvenirs = Open<TradeShipSouvenirShopView>();
			souvenirs.GetComponentInChildren<UITabBar>().TabBarElements[1].SendMessage("OnClick");
			TradeShipSouvenirShopElement table = null;
			Until(() => (table = Object.FindObjectsOfType<TradeShipSouvenirShopElement>().FirstOrDefault(e => e.gameObject.activeInHierarchy && e.MstCitySouvenir.Id == 1)) != null, "the shop lists the decoration");
			table.SelectIcon.OnClicked();
			var panel = table.GetComponentInParent<TradeShipSouvenirShopPanel>();
			panel.GetComponentInChildren<SetAmountView>().OnTapPlusAmountButton(0);
			panel.OnPurchase();
			Open<CommonIconCrystalRequestConfirmWindow>().OnOKButtonClicked();
			Assert.Equal("Post /api/trade_ship/city/purchase_souvenir?mst_city_souvenir_id=1&amount=2", Sent("Post /api/trade_ship/city/purchase_souvenir"));
			Open<ButlerMessagePopup>().OnCloseButttonTap();
			Until(() => Game.User.Crystal == crystals - 4, "the decoration is paid");
			Assert.Equal(tables + 2, Game.User.StoredFacilities.AmountOfFacility(151));
			Assert.Empty(Exceptions);
		}

		// Later, in the port of Gullwick (city 3), that trades by barter and bakes wheat into bread: a sack of wheat in the hold.
		using (ShipInPort(ship =>
		{
			ship["tradeShipVoyage"]["toMstCityId"] = ship["tradeShipStatus"]["currentMstCityId"] = 3;
			ship["productContainers"] = Newtonsoft.Json.Linq.JArray.Parse("[{ \"id\": 43, \"tradeShipId\": 1, \"category\": \"Item\", \"productId\": 1, \"productSubId\": null, \"locked\": false }]");
		}))
		{
			// The game started again: the town loaded anew (the first visit's town is the current one until then).
			var town = IngameController.Instance;
			StartScene("Ingame");
			RunUntil(() => IngameController.Instance != town && IngameController.Instance.Loaded && Game.User.popularity.visitorCount == 1, "the town is loaded anew", 60);
			Object.FindObjectsOfType<TradeShipHarbor>().Single().OnTap(true);
			Open<TradeVoyageView>().WorldMapView.CityIcons.Single(c => c.MstCity.Id == 3).OnClicked();
			var menu = Open<TradeVoyageCityMenuView>();
			var ship = Game.User.TradeShip;

			// The city's enhance: the wheat picked and baked into bread.
			menu.OnModifyButton();
			var enhance = Open<CityProductEnhanceView>();
			enhance.OnMaterialSelectButton();
			Open<CityProductEnhanceMaterialSelectWindow>().GetComponentInChildren<CityProductEnhanceElementButton>().OnTap();
			enhance.OnEnhanceButton();
			Open<CityProductEnhanceConfirmWindow>().OnOKButtonClicked();
			Assert.Equal("Patch /api/trade_ship/city/enhance?mst_enhance_product_id=1&amount=1", Sent("Patch /api/trade_ship/city/enhance"));
			Open<CityProductEnhanceResultWindow>().Close();
			Until(() => !enhance && ship.ProductContainers.Single().ProductId == 4, "the bread is in the hold, the enhance closed");

			// The exchange: the bread given for an egg.
			menu.OnExchangeButton();
			var exchange = Open<TradeExchangeView>();
			TradeCityProductElement egg = null;
			Until(() => (egg = Object.FindObjectsOfType<TradeCityProductElement>().FirstOrDefault(e => e.MstCityProduct.Id == 3)) != null, "the port offers an egg");
			egg.SelectIcon.OnClicked();
			Object.FindObjectsOfType<TradeExhangeContainerElement>().Single().GetComponentInChildren<SelectionMark>().OnClicked();
			exchange.GetComponentInChildren<TradeExchangeProductAmountView>().OnDecideExchange();
			Open<TradeExchangeConfirmWindow>().OnOKButtonClicked();
			Assert.Equal("Patch /api/trade_ship/product_containers/exchange?mst_city_product_id=3&amount=1&exchange_container_ids[]=43&money=0&crystal=0",
				Sent("Patch /api/trade_ship/product_containers/exchange"));
			Until(() => ship.ProductContainers.Single().ProductId == 3, "the egg is in the hold");
			Assert.Empty(Exceptions);
		}
	}

	[Fact]
	public void WheatBakedWithTheOneToolOfAnAdvanceCity()
	{
		// Gullwick's (city 3) enhance is of the Advance group: its bread from wheat (product 1) takes one tool, a plank
		// (item 11). A sack of wheat and a plank in the hold, the ship in that port.
		using (new ServedAnswer("api/master_data.d/enhance_tools.json",
			"{ \"enhanceTools\": [{ \"id\": 7, \"useMstItemId\": 11, \"bonusSuccessProbability\": 20, \"mstEnhanceProductId\": 1 }] }"))
		using (ShipInPort(ship =>
		{
			ship["tradeShipVoyage"]["toMstCityId"] = ship["tradeShipStatus"]["currentMstCityId"] = 3;
			ship["productContainers"] = Newtonsoft.Json.Linq.JArray.Parse("[{ \"id\": 43, \"tradeShipId\": 1, \"category\": \"Item\", \"productId\": 1, \"productSubId\": null, \"locked\": false }, "
				+ "{ \"id\": 44, \"tradeShipId\": 1, \"category\": \"Item\", \"productId\": 11, \"productSubId\": null, \"locked\": false }]");
		}))
		{
			ReadyIngame();
			Object.FindObjectsOfType<TradeShipHarbor>().Single().OnTap(true);
			Open<TradeVoyageView>().WorldMapView.CityIcons.Single(c => c.MstCity.Id == 3).OnClicked();
			Open<TradeVoyageCityMenuView>().OnModifyButton();
			var enhance = Open<CityProductEnhanceView>();
			enhance.OnMaterialSelectButton();
			Open<CityProductEnhanceMaterialSelectWindow>().GetComponentInChildren<CityProductEnhanceElementButton>().OnTap();

			// The tools offered: none, the plank, crystals. The plank picked, and the wheat baked with it.
			enhance.OnToolSelectButton();
			var tools = Open<CityProductEnhanceToolSelectWindow>().GetComponentsInChildren<CityProductEnhanceElementButton>();
			Assert.Equal(3, tools.Length);
			tools[1].OnTap();
			enhance.OnEnhanceButton();
			Open<CityProductEnhanceConfirmWindow>().OnOKButtonClicked();
			Assert.Equal("Patch /api/trade_ship/city/enhance?mst_enhance_product_id=1&amount=1&mst_enhance_tool_id=7", Sent("Patch /api/trade_ship/city/enhance"));
			Assert.Empty(Exceptions);
		}
	}

	// A cut-in tapped away once it has played (for a second: a tap before that is dropped), and gone.
	void Dismiss<T>() where T : CutinWindowBase
	{
		var cutin = Open<T>();
		var shown = Time.time;
		RunUntil(() => Time.time > shown + 1, typeof(T).Name + " has played");
		cutin.Close();
		Until(() => !cutin, typeof(T).Name + " is closed");
	}

	// The port's order panel of that class, once it is the one shown (the other one hidden).
	T OrderPanel<T, TOther>(TradeVoyageCityMenuView menu, string what) where T : Component where TOther : Component
	{
		Until(() => menu.GetComponentInChildren<T>() != null && menu.GetComponentInChildren<TOther>() == null, what + " is shown");
		return menu.GetComponentInChildren<T>();
	}

	[Fact]
	public void CityOrderDeliveredAndTheNextOneTaken()
	{
		// A loaf of bread in the hold for the home port's order (sheet 2) to Hilminer.
		using (ShipInPort(ship =>
		{
			ship["productContainers"] = Newtonsoft.Json.Linq.JArray.Parse("[{ \"id\": 41, \"tradeShipId\": 1, \"category\": \"Item\", \"productId\": 4, \"productSubId\": null, \"locked\": false }]");
			ship["tradeShipCityOrder"] = Newtonsoft.Json.Linq.JObject.Parse("{ \"compensationMoney\": 50, \"endAt\": \"{now+2h}\", \"mstCityOrder\": { \"id\": 2, \"mstCityOrderSheetId\": 2, "
				+ "\"destinationMstCityId\": 2, \"requests\": [{ \"category\": \"Item\", \"productId\": 4, \"productSubId\": null, \"amount\": 1 }] } }");
		}))
		{
			// The port's menu shows the order to deliver: delivered, its reward paid.
			var menu = OpenPort();
			var ship = Game.User.TradeShip;
			OrderPanel<TradeShipCityOrderDeliverPanel, TradeShipCityOrderReceivePanel>(menu, "the order to deliver").OnDeliverButton();
			Sent("Patch /api/trade_ship/city_order/deliver");
			Dismiss<CutinOrderSuccess>();
			Until(() => ship.CityOrder.Value == null && ship.CurrentMoney == 300, "the reward is paid");

			// The port's own order (to the home port) taken, its compensation paid.
			OrderPanel<TradeShipCityOrderReceivePanel, TradeShipCityOrderDeliverPanel>(menu, "the port's orders").OnReceiveButton();
			Open<AttentionConfirmWindow>().OnOKButtonClicked();
			Assert.Equal("Post /api/trade_ship/city_order/receive?mst_city_order_id=1", Sent("Post /api/trade_ship/city_order/receive"));
			Open<CityOrderDetailWindow>();

			Assert.Equal(1, ship.CityOrder.Value.MstCityOrder.Id);
			Assert.Equal(250, ship.CurrentMoney);
			Assert.Equal(5, ship.Cities.Find(c => c.MstCity.Id == 1).TrustPoint);
			Assert.Empty(Exceptions);
		}
	}

	[Fact]
	public void SingleCrewMemberMarriesAtAPortParty()
	{
		// The ship's purse 1000, enough for the party.
		using (ShipInPort(ship => ship["tradeShipStatus"]["money"] = 1000))
		{
			// Edmund, single, sent to the port's party.
			OpenPort().OnPartyButton();
			Open<CityPartyAvatarSelectWindow>();
			var crew = Open<CityPartyAvatarSelectView>();
			CityPartyAvatarSelectItem edmund = null;
			Until(() => (edmund = Object.FindObjectsOfType<CityPartyAvatarSelectItem>().FirstOrDefault(i => i.Container.AvatarId == 401)) != null, "the crew is listed");
			edmund.OnSelect();
			crew.OnJoinParty();
			Assert.Contains("avatar_id=401", Sent("Get /api/trade_ship/city_party/candidates"));

			// He proposes to Dolores with the plain ring, and she says yes.
			Open<CityPartyPartnerView>();
			CityPartyPartnerItem dolores = null;
			Until(() => (dolores = Object.FindObjectsOfType<CityPartyPartnerItem>().FirstOrDefault()) != null, "the candidates are listed");
			dolores.OnProposalButton();
			Open<ProposeApproachWindow>().OnOKButtonClicked();
			Open<SelectRingWindow>().OnRingButton();
			Assert.Contains("hash_code=c2f1a9", Sent("Post /api/trade_ship/city_party/propose"));
			Dismiss<CutinAvatarWindow>();
			AvatarModel spouse = null;
			Until(() => (spouse = Game.User.Avatars.FindByID(402)) != null, "Dolores joins the family");

			Assert.Equal(401, spouse.spouseId);
			Assert.Equal(402, Game.User.Avatars.FindByID(401).spouseId);
			Assert.Empty(Exceptions);
		}
	}

	[Fact]
	public void ShipBoundAgainShowsItsHullRepaired()
	{
		// The hull worn (50 of 100).
		using (ShipInHarbor(ship => ship["tradeShipStatus"]["durability"] = 50))
		{
			var view = OpenHarbor();
			var model = view.GetComponentInChildren<TradeShipStatusView>().GetComponentInChildren<TradeShipBehaviour>();
			Until(() => model.transform.Find("broken").gameObject.activeSelf, "the worn hull is shown");
			// The ship's model unbound and bound again to the ship.
			model.UnbindModel();
			model.BindModel(Game.User.TradeShip);

			// The hull repaired by Arthur: the whole hull shown.
			view.GetComponentInChildren<TradeShipStatusView>().OnRepairButton();
			var select = Open<AvatarSelectWindow>();
			Until(() => Object.FindObjectsOfType<AvatarSelectItem>().Any(i => i.IsSelect && i.avatar.id == 1), "Arthur is picked");
			select.OnDecideButton();
			Sent("Post /api/trade_ship/repair");
			GameTime.BaseTime = GameTime.Now.DateTimeOffset.AddMinutes(31);
			Sent("Patch /api/trade_ship/repair_complete");
			Until(() => Game.User.TradeShip.CurrentDurability == 100, "the repair is done");
			Until(() => model.transform.Find("normal").gameObject.activeSelf && !model.transform.Find("broken").gameObject.activeSelf, "the whole hull is shown");
			Assert.Empty(Exceptions);
		}
	}

	[Fact]
	public void CrewMemberPagedToInThePartysDetailGoesToIt()
	{
		// All eight of the family on board (the list has rows for seven), the ship's purse 1000.
		using (ShipInPort(ship =>
		{
			ship["tradeShipStatus"]["money"] = 1000;
			ship["avatarContainers"] = new Newtonsoft.Json.Linq.JArray(new[] { 1, 2, 3, 301, 321, 322, 401, 501 }.Select((id, i) => new Newtonsoft.Json.Linq.JObject {
				{ "id", 11 + i }, { "tradeShipId", 1 }, { "avatarId", id }, { "isCaptain", id == 1 } }));
		}))
		{
			// The list dragged on by three rows (of 200): Daphne, the youngest of age and first in the list, is out of view.
			OpenPort().OnPartyButton();
			Open<CityPartyAvatarSelectWindow>();
			var crew = Open<CityPartyAvatarSelectView>();
			Until(() => Object.FindObjectsOfType<CityPartyAvatarSelectItem>().Any(i => i.Container != null && i.Container.AvatarId == 301), "the crew is listed");
			crew.GetComponentInChildren<UIRollScrollView>().MoveRelative(new Vector3(-600f, 0f, 0f));
			Until(() => Object.FindObjectsOfType<CityPartyAvatarSelectItem>().All(i => i.Container.AvatarId != 301), "Daphne's row is scrolled away");

			// Gwen's detail opened, paged back to Daphne, and Daphne picked: she goes to the party.
			Object.FindObjectsOfType<CityPartyAvatarSelectItem>().First(i => i.Container.AvatarId == 321).OnDetail();
			var detail = Open<TradeAvatarDetailWindow>();
			detail.OnLeftAvatarButton();
			detail.OnSelection();
			Assert.Contains("avatar_id=301", Sent("Get /api/trade_ship/city_party/candidates"));
			Until(() => !detail, "the detail window is closed");
			Assert.Empty(Exceptions);
		}
	}

	[Fact]
	public void VoyageRewardedAtHomeThenRepairStarted()
	{
		// Back home from Hilminer (the voyage's reward not received yet), the hull worn (85 of 100).
		using (ShipInHarbor(ship =>
		{
			var voyage = Answer("api/user/states/ship_in_port.json")["tradeShip"]["tradeShipVoyage"];
			voyage["fromMstCityId"] = 2;
			voyage["toMstCityId"] = 1;
			voyage["isRewardReceived"] = false;
			ship["tradeShipVoyage"] = voyage;
			ship["tradeShipStatus"]["durability"] = 85;
			ship["tradeShipStatus"]["voyageCount"] = 1;
		}))
		{
			// The harbor tapped: the voyage's reward received, its diary shown.
			var view = OpenHarbor();
			var ship = Game.User.TradeShip;
			Sent("Patch /api/trade_ship/voyage/receive_reward");
			Until(() => ship.Voyage.IsRewardReceived, "the reward is received");
			Dismiss<CutinLevelUpWindow>();
			var diary = Open<TradeVoyageDiaryWindow>();
			Sent("Get /api/trade_ship/voyage/diaries");
			Until(() => Object.FindObjectsOfType<TradeVoyageCompleteView>().Any(), "the diary shows the voyage's end");
			diary.Close();

			// The hull repaired at home.
			view.GetComponentInChildren<TradeShipStatusView>().OnRepairButton();
			var select = Open<AvatarSelectWindow>();
			// Arthur, the first, is picked as the window opens.
			Until(() => Object.FindObjectsOfType<AvatarSelectItem>().Any(i => i.IsSelect && i.avatar.id == 1), "Arthur is picked");
			select.OnDecideButton();
			Assert.Equal("Post /api/trade_ship/repair?add_avatar_ids[]=1", Sent("Post /api/trade_ship/repair"));
			Until(() => ship.IsRepairing.Value, "the repair is under way");

			// Half an hour on, the repair done: the ship's speed upgraded (to the next grade's level) with the nail it takes.
			GameTime.BaseTime = GameTime.Now.DateTimeOffset.AddMinutes(31);
			Sent("Patch /api/trade_ship/repair_complete");
			Until(() => !ship.IsRepairing.Value, "the repair is done");
			view.GetComponentInChildren<TradeShipStatusView>().OnEnhanceButton();
			var menu = Open<TradeShipEnhanceMenuView>();
			menu.OnClickVelocity();
			Open<TradeShipEnhanceWindow>().OnEnhance();
			Open<ConfirmWindow>().OnOKButtonClicked();
			Assert.Equal("Patch /api/trade_ship/upgrade?category=" + (int)UpgradeCategory.Velocity, Sent("Patch /api/trade_ship/upgrade"));
			Until(() => ship.VelocityLevel == 2 && !menu, "the ship is upgraded");
			Assert.Equal(0, Game.User.Items.AmountOfItem(10));
			Assert.Empty(Exceptions);
		}
	}
}
