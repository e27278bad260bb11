/*
 * Navigation view base whose subclasses implement Initialize; InitializeWithEvent stores a voyage
 * event and then calls it.
 */
using Model;

public abstract class TradeShipChargeView : NavigationUI
{
    protected TradeShipVoyageEventModel voyageEvent;

    public abstract void Initialize();

    public void InitializeWithEvent(TradeShipVoyageEventModel voyageEvent)
    {
        this.voyageEvent = voyageEvent;
        Initialize();
    }
}
