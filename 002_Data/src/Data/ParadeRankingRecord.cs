/*
 * One ranking row: total points, rank number, average time, count and player.
 */
namespace Data
{
	using Model;

	public class ParadeRankingRecord
	{
		public int totalPoint;
		public int rankNum;
		public int averageTime;
		public int totalCount;

		public ParadeUser player;
	}
}
