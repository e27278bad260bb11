namespace Data
{
	public class LocationMatchingUser
	{
		/// <summary>
		/// Set only for the user who opened the room.
		/// </summary>
		public int? roomId;
		public int userId;
		public string nickname;
		public int level;
		public int mstRankId;
		/// <summary>
		/// Null when the two users are not friends.
		/// </summary>
		public FriendCategory? friendCategory;
	}
}
