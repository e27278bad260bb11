using System.Collections.Generic;
using Xunit;

/// <summary>Rules of the trade ship's models (jobs 56-62): route rewards, fuel, upgrades, local prices and city friendship.</summary>
public class ModelsTradeTests
{
	static Data.TradeShipStatus Status(TradeShipModel.Location location, int fuel, int durability)
	{
		return new Data.TradeShipStatus {
			name = "Lark", grade = 1, capacityLevel = 1, durabilityLevel = 1, velocityLevel = 1, fuelLevel = 1,
			fuel = fuel, durability = durability, currentMstCityId = 1, destinationMstCityId = 2, location = location,
		};
	}

	[Fact]
	public void RouteRewardsTalkingAndVoyagingEachFromItsOwnValue()
	{
		GameHarness.LoadGame();
		var route = new Model.MstOceanRoute(new Data.MstOceanRoute {
			id = 6001, fromMstCityId = 1, toMstCityId = 2, distance = 120, rewardTalkingPoint = 2, rewardVoyagingPoint = 5,
		}, Game.Mst.Cities);

		Assert.Equal(2, route.RewardTalkingPoint);
		Assert.Equal(5, route.RewardVoyagingPoint);
	}

	[Fact]
	public void DestinationIsReachableOnlyWithAFuelUnitForEveryMinuteOfTheRoute()
	{
		var ship = GameHarness.LoadGame().TradeShip;
		// Route 1 is 120 long and the ship's first speed level sails 1 a minute.
		ship.UpdateStatus(Status(TradeShipModel.Location.InHarbor, 119, 100));
		Assert.Equal(120, ship.SelectedOceanRoute.RequiredFuel(ship));
		Assert.False(ship.IsDestinationReachableByCurrentFuel());

		ship.UpdateStatus(Status(TradeShipModel.Location.InHarbor, 120, 100));
		Assert.True(ship.IsDestinationReachableByCurrentFuel());
	}

	[Fact]
	public void FuelBurnsWithTheDistanceSailedAndIsEmptyOnArrival()
	{
		var ship = GameHarness.LoadGame().TradeShip;
		var voyage = new Data.TradeShipVoyage {
			fromMstCityId = 1, toMstCityId = 2, startedFuel = 100, startedSpeedPerMinute = 1,
			startedAt = GameTime.Now.AddMinutes(-60), estimatedArrivalAt = GameTime.Now.AddMinutes(60),
			arrivalAt = GameTime.Now.AddMinutes(60), voyageEvents = new List<Data.TradeShipVoyageEvent>(),
		};
		ship.UpdateStatus(Status(TradeShipModel.Location.InOcean, 100, 100));
		ship.UpdateVoyage(voyage);
		// Half of the 120 sailed: 100 - 60, the part of a unit begun counted whole.
		Assert.Equal(40, ship.CurrentFuel);
		Assert.False(ship.IsFuelEmpty);

		voyage.arrivalAt = GameTime.Now.AddSeconds(-1);
		ship.UpdateVoyage(voyage);
		Assert.Equal(0, ship.CurrentFuel);
		Assert.True(ship.IsFuelEmpty);
	}

	[Fact]
	public void UpgradeNeedsEveryMaterialOfTheNextLevelAndEndsAtTheLastLevel()
	{
		var user = GameHarness.LoadGame();
		var ship = user.TradeShip;
		// Velocity level 2 takes one nail; the user holds one.
		Assert.True(ship.IsEnoughMaterialForUpgrade(UpgradeCategory.Velocity));
		user.Items.UseItem(10, 1);
		Assert.False(ship.IsEnoughMaterialForUpgrade(UpgradeCategory.Velocity));

		Assert.False(ship.IsExistNextUpgrade(UpgradeCategory.Fuel));
	}

	static TradeShipProductContainerModel Cargo(int mstItemId)
	{
		return new TradeShipProductContainerModel(new Data.TradeShipProductContainer { category = Model.MstCityProduct.Category.Item, productId = mstItemId });
	}

	[Fact]
	public void GoodsWithoutACityPriceSellForTheRootOfAQuarterOfTheirKioskPriceSiloGoodsOfASixteenth()
	{
		var ship = GameHarness.LoadGame().TradeShip;
		var home = ship.Cities.Find(c => c.MstCity.Id == 1);
		var hilminer = ship.Cities.Find(c => c.MstCity.Id == 2);

		// Saffron (silo) and perfume (barn) both go for 1600 at a kiosk.
		Assert.Equal(10, Cargo(6001).LocalPrice(home));
		Assert.Equal(20, Cargo(6002).LocalPrice(home));
		// Bread has its own price in Hilminer; at home its kiosk price of 10 makes 1.
		Assert.Equal(20, Cargo(4).LocalPrice(hilminer));
		Assert.Equal(1, Cargo(4).LocalPrice(home));
	}

	[Fact]
	public void CityFriendshipPointsStopAtTheCitysCapAndItsLevelNeverFalls()
	{
		var hilminer = GameHarness.LoadGame().TradeShip.Cities.Find(c => c.MstCity.Id == 2);

		hilminer.FriendshipPoint = 150;
		Assert.Equal(2, hilminer.FriendshipLevel);
		Assert.Equal(2, hilminer.FriendshipDiscountValue);
		hilminer.FriendshipPoint = 5000;
		Assert.Equal(299, hilminer.FriendshipPoint);
		Assert.Equal(3, hilminer.FriendshipLevel);
		Assert.True(hilminer.IsMaxFriendshipLevel);
		Assert.False(hilminer.IsExistNextLevel);

		hilminer.FriendshipPoint = 0;
		Assert.Equal(3, hilminer.FriendshipLevel);
	}

	[Fact]
	public void RepairCrystalsAreTheSameOnADeviceThatWritesDecimalsWithAComma()
	{
		var ship = GameHarness.LoadGame().TradeShip;
		ship.UpdateStatus(Status(TradeShipModel.Location.InHarbor, 100, 10));
		var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
		System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try {
			// The rates are "0.1": a voyage repair mends 10 of the 100 (root of 1), the port's the 90 missing (root of 9).
			Assert.Equal(1, Game.Mst.TradeSetting.VoyageRepairCrystalCost(ship));
			Assert.Equal(3, Game.Mst.TradeSetting.CityRepairCrystalCost(ship));
		} finally {
			System.Threading.Thread.CurrentThread.CurrentCulture = culture;
		}
	}
}
