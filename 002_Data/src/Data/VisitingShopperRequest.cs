/*
 * A shopper's request: product id, optional colour and amount.
 */
namespace Data
{
	public class VisitingShopperRequest
	{
		public int id;
		public int mstProductId;
		public int? mstCostumeColorId;
		public int amount;
	}
}
