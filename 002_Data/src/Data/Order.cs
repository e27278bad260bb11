/*
 * An order instance: id, state, creation and optional enabled time, and its master order.
 */
namespace Data
{
	public class Order
	{
		public int id;
		public OrderModel.States state;

		/// <summary>CG　右上に出る数字</summary>
		public int number;
		public GameTime createdAt;
		public GameTime? enabledAt;
		public MstOrder mstOrder;
	}
}
