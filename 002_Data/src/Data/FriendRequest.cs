/*
 * A friend request pairing a user and category with whether it was sent or received.
 */
namespace Data
{
	using Model;

	public class FriendRequest
	{
		/// <summary>フレンドリクエストの方向</summary>
		public enum Direction
		{
			/// <summary>送信</summary>
			sent,

			/// <summary>受信</summary>
			received
		}

		public int id;
		public FriendCategory category;
		public FriendUser user;
		public Direction direction;
	}
}
