/*
 * A city order sheet: city id, reward and compensation money, friendship and trust rewards,
 * required trust and free containers, volume and integer time limit.
 */
namespace Data
{
	public class MstCityOrderSheet
	{
		public int id;
		public int mstCityId;

		public int rewardFriendshipPoint;
		public int rewardTrustPoint;
		public int rewardMoney;

		public int compensationMoney;
		public int requiredTrust;

		public int requiredFreeContainers;

		public MstCityOrderVolume volume;

		public int timeLimit;
	}
}
