/*
 * Maps a base item id to a result item id within an enhancement category.
 */
using Model;

namespace Data
{
	///<summary>お土産加工先</summary>
	public class MstEnhanceProduct
	{
		public int id;
		public int baseMstItemId;
		public int resultMstItemId;
		public MstEnhanceCategory category;
	}
}
