/*
 * Per shop item, stores whether its new icon was shown and when the icon expires, as a GameTime
 * string; the lookup returns the first match or null.
 */
using System.Linq;
using LocalDataBase;

public class ShopRecord : SqliteRecodeBase<ShopRecord>
{
	public int itemId { get; set; }

	public bool showedNewIcon { get; set; }

	public string endAt { get; set; }

	public static ShopRecord FindByItemId(int itemId)
	{
		return SqliteRecodeBase<ShopRecord>.Table().Where((ShopRecord r) => r.itemId == itemId).FirstOrDefault<ShopRecord>();
	}
}
