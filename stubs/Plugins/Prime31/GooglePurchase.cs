// Stands in for Prime31's GooglePurchase and GoogleSkuInfo: a purchase as the store reports it, and a product it sells.
public class GooglePurchase
{
	public string productId;
	public string orderId;
	public string originalJson;
	public string signature;

	public override string ToString()
	{
		return string.Format("<GooglePurchase> productId: {0}, orderId: {1}", productId, orderId);
	}
}

public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string description;
	public string price;
	public string priceCurrencyCode;
}
