/*
 * A friend parade noble's demand, including the rewards it grants (parade, friend parade and rank
 * points, exp, money), optional item, costume and colour ids, amounts, and user.
 */
namespace Data
{
	using Model;

	public class FriendParadeNobleDemand
	{
		public int id;
		public ParadeNobleType nobleType;
		public int paradePoint;
		public int friendParadePoint;
		public int rankPoint;
		public int exp;
		public int money;
		public int? mstItemId;
		public int? mstCostumeId;
		public int? mstCostumeColorId;
		public int requiredAmount;
		public int deliveredAmount;

		public ParadeUser user;
	}
}
