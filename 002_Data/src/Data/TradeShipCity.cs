/*
 * Trade ship progress with one city: friendship level and points, trust, drawn flag, small, medium
 * and large orders, arrival count and activation.
 */
namespace Data
{
	using Model;

	public class TradeShipCity
	{
		public int mstCityId;
		public int friendshipLevel;
		public int friendshipPoint;
		public int trustPoint;
		public bool orderDrawn;
		public MstCityOrder smallMstOrder;
		public MstCityOrder mediumMstOrder;
		public MstCityOrder largeMstOrder;
		public int arrivalCount;
		public bool activated;
	}
}
