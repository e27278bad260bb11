/*
 * A noble in a friend's parade, with optional item, costume and colour ids, required and delivered
 * amounts, and the owning player.
 */
namespace Data
{
	using Model;

	public class FriendParadeNoble
	{
		public int id;
		public ParadeNobleType nobleType;
		public int? mstItemId;
		public int? mstCostumeId;
		public int? mstCostumeColorId;
		public int requiredAmount;
		public int deliveredAmount;

		public ParadeUser player;
	}
}
