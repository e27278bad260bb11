/*
 * A city order's master data: order sheet id, destination city id and its requests.
 */
namespace Data
{
	using Model;

	public class MstCityOrder
	{
		public int id;
		public int mstCityOrderSheetId;
		public int destinationMstCityId;
		public MstCityOrderRequest[] requests;
	}
}
