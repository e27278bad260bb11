namespace Data
{
	public class LocationMatchingProposal
	{
		public int fromAvatarId;
		public int toAvatarId;
		public int fromRewardRankPoint;
		public int toRewardRankPoint;
		/// <summary>
		/// Negative when the proposal failed.
		/// </summary>
		public int compatibility;
		public bool rouletteTicketForFromUser;
		public bool rouletteTicketForToUser;
	}
}
