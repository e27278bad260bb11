/*
 * A visitor: id, nickname, generation number, rank id and avatar.
 */
namespace Data
{
	public class VisitingUser
	{
		public int id;
		public string nickname;
		public int generationNumber;
		public int mstRankId;
		public AvatarModel avatar;
	}
}
