/*
 * Records, per cart number, whether the cart has been shown; the lookup returns the first matching
 * row or null.
 */
using System.Linq;
using LocalDataBase;

public class ShoppingCartRecode : SqliteRecodeBase<ShoppingCartRecode>
{
	public int cartNumber { get; set; }

	public bool isShowed { get; set; }

	public static ShoppingCartRecode FindByCartNumber(int cartNumber)
	{
		return SqliteRecodeBase<ShoppingCartRecode>.Table().Where((ShoppingCartRecode r) => r.cartNumber == cartNumber).FirstOrDefault<ShoppingCartRecode>();
	}
}
