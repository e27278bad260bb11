/*
 * Wraps one enhance product record with its base and result item ids and its category. The item
 * and tool properties look these up again in the global master data on every read.
 */
using System.Collections.Generic;
using System.Linq;

namespace Model
{
	public class MstEnhanceProduct : IIdentifiedModel
	{
		Data.MstEnhanceProduct data;

		public MstEnhanceProduct(Data.MstEnhanceProduct data)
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

		public int BaseMstItemId
		{
			get
			{
				return data.baseMstItemId;
			}
		}

		public int ResultMstItemId
		{
			get
			{
				return data.resultMstItemId;
			}
		}

		public MstEnhanceCategory Category
		{
			get
			{
				return data.category;
			}
		}

		public MstItem BaseMstItem
		{
			get
			{
			    return Game.Mst.Items.FindById(BaseMstItemId);
			}
		}

		public MstItem ResultMstItem
		{
			get
			{
				return Game.Mst.Items.FindById(ResultMstItemId);
			}
		}

		public List<MstEnhanceTool> EnhanceTools
		{
			get {
				// Filters the whole tool list on each read and returns a new list, so changing the
				// result does not touch the master data.
				return Game.Mst.EnhanceTools.Where(t => t.MstEnhanceProductId == Id).ToList();
			}
		}
	}
}
