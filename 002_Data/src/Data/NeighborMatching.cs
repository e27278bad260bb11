/*
 * A neighbour match's user id with current and max visit points and recover seconds.
 */
namespace Data
{
	public class NeighborMatching
	{
		public int userId;
		public int maxVisitPoint;
		public int currentVisitPoint;
		public int recoverSecond;
	}
}
