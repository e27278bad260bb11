/*
 * A FriendUser that also holds the friend request linking them to the player.
 */
namespace Data
{
	public class RelationUser : FriendUser
	{
		public FriendRequest friendRequest;
	}
}
