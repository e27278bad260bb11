/*
 * One ranking row: user identity, level, rank, popularity, situation, number, index and head
 * avatar.
 */
namespace Data
{
	using Model;

	public class Ranking
	{
		public int userId;
		public string nickname;
		public int level;
		public int mstRankId;
		public int popularity;

		/// <summary>ランク内の順位</summary>
		public RankingModel.Situations situation;

		public int number;
		public int index;
		public AvatarModel headAvatar;
	}
}
