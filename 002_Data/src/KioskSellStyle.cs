/// <summary>
/// How a kiosk treats a product: sellable, disposable or hidden.
/// </summary>
public enum KioskSellStyle
{
	Sellable,
	Disposable,
	Hidden,
}
