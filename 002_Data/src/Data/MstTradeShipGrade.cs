/*
 * Row giving a grade's required capacity, durability, velocity and fuel levels.
 */
namespace Data {
	public struct MstTradeShipGrade {
		public int id;
		public int grade;
		public int requireCapacityLevel;
		public int requireDurabilityLevel;
		public int requireVelocityLevel;
		public int requireFuelLevel;
	}
}
