/*
 * A parade participant's profile: id, nickname, last access, rank, level and head avatar.
 */
namespace Data
{
	using Model;

	public class ParadeUser
	{
		public int id;
		public string nickname;
		public GameTime lastAccessedAt;
		public int mstRankId;
		public int level;
		public AvatarModel headAvatar;
	}
}
