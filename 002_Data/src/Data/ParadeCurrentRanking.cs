/*
 * The player's current standing in total-point and average-time parade rankings.
 */
namespace Data
{
	public class ParadeCurrentRanking
	{
		public int currentTotalPointRanking;
		public int currentAverageTimeRanking;
	}
}
