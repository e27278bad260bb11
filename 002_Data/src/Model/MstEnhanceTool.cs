
/*
 * Wraps one enhance tool record: the item it consumes, the bonus it adds to success probability,
 * and the product id that places it in an enhance product's tool list.
 */
namespace Model
{
	public class MstEnhanceTool : IIdentifiedModel
	{
		Data.MstEnhanceTool data;

		public MstEnhanceTool(Data.MstEnhanceTool data)
		{
			this.data = data;
		}

		public int Id
		{
			get
			{
				return data.id;
			}
		}

		public int UseMstItemId
		{
			get
			{
				return data.useMstItemId;
			}
		}

		public int BonusSuccessProbability
		{
			get
			{
				return data.bonusSuccessProbability;
			}
		}

		public int MstEnhanceProductId
		{
			get
			{
				return data.mstEnhanceProductId;
			}
		}

		public MstItem UseMstItem
		{
			get
			{
				return Game.Mst.Items.FindById(UseMstItemId);
			}
		}
	}
}
