/*
 * A user's profile: identity, rank, last access, level, friend flags and head avatar.
 */
namespace Data
{
	public class UserProfile
	{
		public int id;
		public string nickname;
		public int mstRankId;
		public GameTime lastAccessedAt;
		public int level;
		public bool isGameFriend;
		public bool isRealFriend;
		public AvatarModel headAvatar;
	}
}
