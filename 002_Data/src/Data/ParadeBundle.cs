/*
 * All parade data for the player: the parade, manneri points per avatar, summary, participations
 * in others' parades and received rewards.
 */
namespace Data
{
	using System.Collections.Generic;

	public class ParadeBundle
	{
		public Parade parade;
		public List<AvatarParadeManneri> manneries;
		public ParadeSummary summary;
		public List<ParadeParticipation> participations;
		public List<ParadeReceivedReward> receivedRewards;
	}
}
