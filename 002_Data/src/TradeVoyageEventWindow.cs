/// <summary>
/// Abstract base window shared by the trade voyage event windows.
/// </summary>
public abstract class TradeVoyageEventWindow : WindowUI
{
	protected TradeVoyageEventWindow()
	{
	}
}
