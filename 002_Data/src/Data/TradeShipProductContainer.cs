/*
 * One cargo container on a ship: category, nullable product and sub-id, and locked flag.
 */
namespace Data
{
	public class TradeShipProductContainer
	{
		public int id;
		public int tradeShipId;
		public Model.MstCityProduct.Category category;
		public int? productId;
		public int? productSubId;
		public bool locked;
	}
}
