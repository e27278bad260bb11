/// <summary>
/// FindOrCreate returns a stored cart record unchanged, or else a new unsaved one with the number
/// set and isShowed false, so callers must Save it.
/// </summary>
public class ShoppingCartStorage : BaseSQLiteStorage<ShoppingCartRecode>
{
	public static ShoppingCartRecode FindOrCreate(int cartNumber)
	{
		ShoppingCartRecode shoppingCartResult = ShoppingCartRecode.FindByCartNumber(cartNumber);
		if (shoppingCartResult == null)
		{
			shoppingCartResult = ShoppingCartRecode.Create();
		}
		else
		{
			return shoppingCartResult;
		}
		shoppingCartResult.cartNumber = cartNumber;
		shoppingCartResult.isShowed = false;
		return shoppingCartResult;
	}
}
