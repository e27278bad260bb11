/*
 * A trade ship's current status: name, grade, levels, fuel, durability, money, current city,
 * nullable destination city, location, voyage count and tutorial flag, plus crystal costs.
 */
namespace Data
{
	using Model;

	public class TradeShipStatus
	{
		public string name;
		public int tradeShipId;
		public int grade;
		public int capacityLevel;
		public int durabilityLevel;
		public int velocityLevel;
		public int fuelLevel;
		public int fuel;
		public int durability;
		public int currentMstCityId;
		public int? destinationMstCityId;
		public int money;
		public TradeShipModel.Location location;
		public int voyageCount;
		public bool tutorialState;

		// トレードシップ上でかくれているもの
		public int encountHappeningCrystal;
		public int reduceWaitingTimeCrystal;
	}
}
