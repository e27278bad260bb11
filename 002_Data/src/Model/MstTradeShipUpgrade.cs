/*
 * Wraps one trade ship upgrade step, found by its category and level, with the amount it grants
 * and up to three material items it costs. The static finders search the global upgrade list, and
 * the per-category helpers only fix the category argument.
 */
using System.Collections.Generic;

namespace Model
{
	public class MstTradeShipUpgrade : IIdentifiedModel
	{
		Data.MstTradeShipUpgrade data;

		public MstTradeShipUpgrade(Data.MstTradeShipUpgrade data)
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

		public UpgradeCategory Category
		{
			get
			{
				return data.category;
			}
		}

		public int Level
		{
			get
			{
				return data.level;
			}
		}

		public double Amount
		{
			get
			{
				return data.amount;
			}
		}

		public Dictionary<Model.MstItem, int> GenerateMaterialItems() {
			// Slot 1 is always added, and slots 2 and 3 only when their item ids are set.
			// Dictionary.Add throws when a key is already present, so the slots must resolve to
			// distinct items.
			var dic = new Dictionary<Model.MstItem, int> ();
			dic.Add (Model.MstItem.FindById (data.mstItemId1), data.amount1);
			if (data.mstItemId2 != null) {
				var item = Model.MstItem.FindById ((int)data.mstItemId2);
				dic.Add (item, data.amount2);
			}
			if (data.mstItemId3 != null) {
				var item = Model.MstItem.FindById ((int)data.mstItemId3);
				dic.Add (item, data.amount3);
			}
			return dic;
		}

		public static MstTradeShipUpgrade FindByCategoryAndLevel(UpgradeCategory category, int level) {
			   // Returns the first entry that matches both category and level.
			   return Game.Mst.TradeShipUpgrades.Find (u => u.Category == category && u.Level == level);
		}

		public static MstTradeShipUpgrade FindFuelUpgradeByLevel(int level) {
			return FindByCategoryAndLevel (UpgradeCategory.Fuel, level);
		}

		public static MstTradeShipUpgrade FindDurabilityUpgradeByLevel(int level) {
			return FindByCategoryAndLevel (UpgradeCategory.Durability, level);
		}

		public static MstTradeShipUpgrade FindCapacityUpgradeByLevel(int level) {
			return FindByCategoryAndLevel (UpgradeCategory.Capacity, level);
		}

		public static MstTradeShipUpgrade FindVelocityUpgradeByLevel(int level) {
			return FindByCategoryAndLevel (UpgradeCategory.Velocity, level);
		}
	}
}
