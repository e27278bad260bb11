/*
 * Public view of another user: id, nickname, last access, rank id, level, head avatar and
 * sub-status.
 */
namespace Data
{
	using Model;

	public class FriendUser
	{
		public int id;
		public string nickname;
		public GameTime lastAccessedAt;
		public int mstRankId;
		public int level;
		public AvatarModel headAvatar;
		public UserSubStatus subStatus;
	}
}
