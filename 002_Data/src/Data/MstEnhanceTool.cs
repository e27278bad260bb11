/*
 * An enhancement tool: the item it uses, bonus success probability and target product.
 */
namespace Data
{
	using Model;

	public class MstEnhanceTool
	{
		public int id;
		public int useMstItemId;
		public int bonusSuccessProbability;
		public int mstEnhanceProductId;
	}
}
