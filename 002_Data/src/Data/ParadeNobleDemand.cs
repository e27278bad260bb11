/*
 * What a parade noble asks for: reward values, optional item, costume or colour id, required and
 * delivered amounts, help flag and expiry.
 */
namespace Data
{
	using Model;

	public class ParadeNobleDemand
	{
		public int id;
		public int paradeNobleId;
		public int paradePoint;
		public int rankPoint;
		public int exp;
		public int money;
		public int? mstItemId;
		public int? mstCostumeId;
		public int? mstCostumeColorId;
		public int requiredAmount;
		public int deliveredAmount;
		public bool helpRequested;
		public GameTime expireAt;
	}
}
