/*
 * Rewards granted for a princess order: rank points and enjoyment.
 */
namespace Data
{
	public class PrincessOrderReward
	{
		public int rankPoint;
		public int enjoyment;
	}
}
