/*
 * One kiosk purchase: product, optional colour, amount and price, plus the buyer's id, rank,
 * nickname, head avatar, last access and friendship flags.
 */
namespace Data
{
	public class KioskPurchaseHistory
	{
		public int mstProductId;
		public int? mstCostumeColorId;

		public int amount;
		public int price;

		public int purchaseUserId;
		public AvatarModel HeadAvatar;
		public int purchaseUserRankId;
		public string purchaseUserNickname;
		public GameTime purchaseUserlLastAccessedAt;

		public bool isGameFriend;
		public bool isRealFriend;
		public bool isFriendOnly;
	}
}
