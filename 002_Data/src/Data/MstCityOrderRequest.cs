/*
 * One request line in a city order: product category, product id, optional sub-id and amount.
 */
namespace Data
{
	using Model;

	public class MstCityOrderRequest
	{
		public Model.MstCityProduct.Category category;
		public int productId;
		public int? productSubId;
		public int amount;
	}
}
