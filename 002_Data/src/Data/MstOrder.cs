/*
 * An order's master data: category, level range, money, exp and rank rewards, inactive seconds,
 * title and required items.
 */
namespace Data
{
	using Model;

	public class MstOrder
	{
		public int id;
		public Model.MstOrder.Categories category;

		public int lowerLevel;
		public int upperLevel;

		public int money;
		public int expPoint;
		public int rankPoint;

		public int inactiveUntilSec;

		public string title;

		public MstOrderItem[] requiredItems;
	}
}
