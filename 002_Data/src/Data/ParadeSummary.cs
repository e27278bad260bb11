/*
 * A user's parade totals: points, average and total time, count and finished nobles.
 */
namespace Data
{
	public class ParadeSummary
	{
		public int userId;
		public int totalPoint;
		public int averageTime;
		public int totalTime;
		public int totalCount;
		public int nobleFinishedCount;
	}
}
