/*
 * Wraps one trade ship grade record: the grade number and the capacity, durability, velocity and
 * fuel upgrade levels it requires.
 */
namespace Model
{
	public class MstTradeShipGrade : IIdentifiedModel
	{
		Data.MstTradeShipGrade data;

		public MstTradeShipGrade(Data.MstTradeShipGrade data)
		{
			this.data = data;
		}

		public int Id
		{
			get
			{
				return data.id;
			}
		}

		public int Grade
		{
			get
			{
				return data.grade;
			}
		}

		public int RequireCapacityLevel
		{
			get
			{
				return data.requireCapacityLevel;
			}
		}

		public int RequireDurabilityLevel
		{
			get
			{
				return data.requireDurabilityLevel;
			}
		}

		public int RequireVelocityLevel
		{
			get
			{
				return data.requireVelocityLevel;
			}
		}

		public int RequireFuelLevel
		{
			get
			{
				return data.requireFuelLevel;
			}
		}

		public static MstTradeShipGrade GetTradeShipGrade(int grade) {
			// Returns the first entry in the global grade list whose Grade equals the argument, so
			// the lookup is by grade number, not by Id.
			return Game.Mst.TradeShipGrades.Find ( g => g.Grade == grade);
		}
	}
}
