/*
 * Records one parade reward already received, by reward id.
 */
namespace Data
{
	public class ParadeReceivedReward
	{
		public int evtParadeRewardId;
	}
}
