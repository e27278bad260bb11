using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Trade ship jobs: 56 and 57 from the harbor's tap in the town; the others run the step their window calls, through the game's actions and API, against the server stand-in.</summary>
public class TradeTests : SceneTest
{
	static UserModel LoadGame()
	{
		GameHarness.LoadGame();
		LocalStorage.Initialize();
		return Game.User;
	}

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

	// RunUntil, its failure telling the windows open and the exceptions logged.
	void Until(System.Func<bool> done, string what)
	{
		try {
			RunUntil(done, what);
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

	[Fact]
	public void CaptainsChoiceSettlesAStorm()
	{
		var user = LoadGame();
		var ship = user.TradeShip;
		GameHarness.Await(user.TradeShipVoyageAction.VoyageToCity());
		var storm = ship.Voyage.CurrentEvent;
		Assert.Equal(VoyageEventCategory.Typhoon, storm.category);

		GameHarness.Await(user.TradeShipVoyageAction.EventActionDecide(storm.Id, VoyageEventSelection.Negative));
		var decided = ship.Voyage.SearchEvent(storm.Id);
		var diaries = GameHarness.Await(user.TradeShipVoyageAction.ReceiveDiaries());

		Assert.True(decided.IsUserSelected);
		Assert.True(decided.IsNegativeSelected);
		Assert.Equal(new int?[] { storm.Id, 32 }, diaries.Select(d => d.EventId));
	}

	[Fact]
	public void GoodsBoughtAndSoldInPortMoveTheShipsMoney()
	{
		var user = LoadGame();
		var ship = user.TradeShip;
		var money = user.Money;
		var bread = Game.Mst.CityProducts.FetchById(1);

		GameHarness.Await(user.TradeShipAction.EditMoney(500));
		GameHarness.Await(user.TradeShipContainerAction.Buy(bread.Id, 1, bread.LocalPrice, null));
		Assert.Equal(500 - bread.LocalPrice, ship.CurrentMoney);
		GameHarness.Await(user.TradeShipContainerAction.Sell(ship.ProductContainers.ToList(), 25));

		Assert.Equal(money - 500, user.Money);
		Assert.Equal(500 - bread.LocalPrice + 25, ship.CurrentMoney);
		Assert.Empty(ship.ProductContainers);
	}

	[Fact]
	public void DecorationsBoughtAsSouvenirsGoToStorage()
	{
		var user = LoadGame();
		var souvenir = Game.Mst.CitySouvenirs.FindById(1);
		Assert.True(souvenir.IsDecorationFacility);
		var stored = user.StoredFacilities.AmountOfFacility(souvenir.ProductId);

		GameHarness.Await(user.TradeShipCityAction.PurchaseSouvenir(souvenir.Id, 2));

		Assert.Equal(stored + 2, user.StoredFacilities.AmountOfFacility(souvenir.ProductId));
	}

	[Fact]
	public void CityOrderIsTakenAndDelivered()
	{
		var user = LoadGame();
		var ship = user.TradeShip;
		GameHarness.Await(user.TradeShipOrderAction.Show());
		var order = ship.Cities.Find(c => c.MstCity.Id == 2).SmallMstOrder;

		GameHarness.Await(user.TradeShipOrderAction.Receive(order));
		Assert.Equal(order.Id, ship.CityOrder.Value.MstCityOrder.Id);
		GameHarness.Await(user.TradeShipOrderAction.Deliver());

		Assert.Null(ship.CityOrder.Value);
		Assert.Equal(order.MstCityOrderSheet.RewardTrustPoint, ship.Cities.Find(c => c.MstCity.Id == 2).TrustPoint);
		Assert.Equal(order.MstCityOrderSheet.RewardMoney, ship.CurrentMoney);
	}

	[Fact]
	public void SingleCrewMemberMarriesAtACityParty()
	{
		var user = LoadGame();
		var single = user.Avatars.Find(a => a.id == 401);
		var cityParty = user.TradeShip.CurrentCityParty;
		Assert.Equal(CityPartyModel.AvatarState.None, cityParty.GetAvatarState(single));

		var party = GameHarness.Await(user.CityPartyAction.Candidates(single.id.Value, single.Age, false));
		Assert.Equal(CityPartyModel.AvatarState.Participated, cityParty.GetAvatarState(single));
		var spouse = GameHarness.Await(user.CityPartyAction.Propose(party.candidates[0].hashCode));

		Assert.NotNull(spouse.id);
		Assert.Equal(single.id, spouse.spouseId);
	}

	[Fact]
	public void ArrivalRewardRepairAndUpgrade()
	{
		var user = LoadGame();
		var ship = user.TradeShip;
		var nails = user.Items.AmountOfItem(10);

		GameHarness.Await(user.TradeShipAction.VoyageComplete());
		var city = ship.CurrentCity;
		GameHarness.Await(user.TradeShipVoyageAction.RewardReceive());
		GameHarness.Await(user.TradeShipAction.Upgrade(UpgradeCategory.Velocity));
		GameHarness.Await(user.TradeShipRepairAction.CreateRepair(new List<int> { 2 }));

		Assert.Equal(2, city.MstCity.Id);
		Assert.Equal(1, city.ArrivalCount);
		Assert.Equal(20, city.FriendshipPoint);
		Assert.True(ship.IsRepairing.Value);
		Assert.Equal(2, ship.VelocityLevel);
		Assert.Equal(nails - 1, user.Items.AmountOfItem(10));
	}
}
