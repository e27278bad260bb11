/*
 * A city's souvenir entry: category, product id, crystal amount and whether it shows on top.
 */
using Model;

namespace Data
{
	///<summary>お土産</summary>
	public class MstCitySouvenir
	{
		public int id;
		public int mstCityId;
		public MstCitySouvenirCategory category;
		public int productId;
		public int crystalAmount;
		public bool topDisplay;
	}
}
