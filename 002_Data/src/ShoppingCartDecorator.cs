
/*
 * Formats a cart's sold user name through the "User.FamilyName" localization pattern.
 */
using Model;

public class ShoppingCartDecorator
{
	public static string FamilyName(ShoppingCartModel cart)
	{
		return Localization.Format("User.FamilyName", cart.soldUserName);
	}
}
