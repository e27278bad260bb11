/*
 * One product in a princess order: product id, colour id and delivered amount.
 */
namespace Data
{
	public class PrincessOrderProduct
	{
		public int id;
		public int mstProductId;
		public int mstCostumeColorId;

		/// <summary>納品ずみの数</summary>
		public int amount;
	}
}
