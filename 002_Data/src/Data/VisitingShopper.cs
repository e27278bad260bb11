/*
 * A visiting user who also has a shopping cart request.
 */
namespace Data
{
	public class VisitingShopper : VisitingUser
	{
		public VisitingShopperRequest cart;
	}
}
