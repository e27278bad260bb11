/*
 * A container change caused by a voyage event, linking event id, container id and product.
 */
namespace Data
{
	public class TradeShipProductContainerDiff
	{
		public int id;
		public int tradeShipVoyageEventId;
		public int tradeShipProductContainerId;
		public Model.MstCityProduct.Category category;
		public int productId;
		public int? productSubId;
	}
}
