/*
 * Extends a noble delivery id with the delivered amount and delivering friend.
 */
namespace Data
{
	using Model;
	using Data;

	/// <summary> 貴族に対するフレンドパレードの要約情報 </summary>
	public class ParadeNobleDeliverySummary : ParadeNobleDelivery
	{
		public int deliveredAmount;
		public FriendUser user;
	}
}
