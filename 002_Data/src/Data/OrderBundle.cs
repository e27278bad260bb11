/*
 * Groups the user's regular orders and princess orders in two lists.
 */
namespace Data
{
	using System.Collections.Generic;

	public class OrderBundle
	{
		public List<Order> orders;
		public List<PrincessOrder> princessOrders;
	}
}
