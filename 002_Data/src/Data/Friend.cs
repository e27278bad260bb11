/*
 * A friend entry: id, category, the friend user, and sent/received avatar counts.
 */
namespace Data
{
	using Model;

	public class Friend
	{
		public int id;
		public FriendCategory category;
		public FriendUser user;
		public int sentAvatarCount;
		public int receivedAvatarCount;
	}
}
