/*
 * Holds one ingredient of a facility expansion, an item id and an amount, and resolves the item
 * master lazily on first access.
 */
using UnityEngine;

namespace Model
{
	/// <summary>
	/// 施設増築の材料情報
	/// </summary>
	public class MstFacilityExpansionIngredient
	{
		Data.MstFacilityExpansionIngredient data;

		MstItem mstItem;

		public MstFacilityExpansionIngredient(Data.MstFacilityExpansionIngredient data)
		{
			this.data = data;
		}

		public int MstItemId { get { return this.data.mstItemId; } }
		public int Amount { get { return this.data.amount; } }
		public MstItem MstItem
		{
			get {
				// A null lookup is not cached and is retried on the next read.
				if (mstItem == null) mstItem = MstItem.FindById(MstItemId);
				return mstItem;
			}
		}
	}
}
