using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>Trade ship jobs: each runs the step its window calls, through the game's actions and API, against the server stand-in.</summary>
public class TradeTests
{
	static UserModel LoadGame()
	{
		GameHarness.LoadGame();
		LocalStorage.Initialize();
		return Game.User;
	}

	[Fact]
	public void CrewCargoAndFuelMakeTheShipReady()
	{
		var user = LoadGame();
		var ship = user.TradeShip;
		var coal = Game.Mst.TradeSetting.CoalItem;
		var coals = user.Items.AmountOfItem(coal.Id);
		var bread = user.Items.AmountOfItem(4);

		GameHarness.Await(user.TradeShipContainerAction.EditAvatarContainers(
			new List<TradeShipAvatarContainerModel> { new TradeShipAvatarContainerModel(1, true), new TradeShipAvatarContainerModel(401, false) },
			new List<TradeShipAvatarContainerModel>()));
		GameHarness.Await(user.TradeShipContainerAction.EditProductContainers(
			new List<TradeShipStagingProductContainerModel> { TradeShipStagingProductContainerModel.Build(Model.MstCityProduct.Category.Item, 4, null, false) },
			null));
		GameHarness.Await(user.TradeShipAction.ChargeFuel(1, 0, 0, false));

		Assert.Equal(1, ship.CaptainAvatarId);
		Assert.Equal(2, ship.AvatarContainers.Count);
		Assert.Equal(new[] { 4 }, ship.ProductContainers.Select(c => c.ProductId));
		Assert.Equal(bread - 1, user.Items.AmountOfItem(4));
		Assert.Equal(coals - 1, user.Items.AmountOfItem(coal.Id));
	}

	[Fact]
	public void ShipSetsOffForTheChosenCity()
	{
		var user = LoadGame();
		var ship = user.TradeShip;
		var city = Game.Mst.Cities.FetchById(2);

		GameHarness.Await(user.TradeShipAction.SelectDestination(city));
		Assert.Equal(city, ship.DestinationCity);
		GameHarness.Await(user.TradeShipVoyageAction.VoyageToCity());

		Assert.True(ship.IsVoyaging);
		Assert.Equal(city, ship.Voyage.ToCity);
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
