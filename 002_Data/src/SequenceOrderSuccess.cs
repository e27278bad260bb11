/*
 * Shows the order-success cut-in for the order and the previously received city given to
 * SetParameters, and ends when it disappears. This sequence makes no server call of its own, so
 * SetParameters must run before Flow.
 */
using System.Collections;
using System.Collections.Generic;

public class SequenceOrderSuccess : SequenceBase
{
    TradeShipCityOrderModel cityOrder;
    TradeShipCityModel oldReceivedCity;


    public void SetParameters(TradeShipCityOrderModel cityOrder, TradeShipCityModel oldReceivedCity)
    {
        this.cityOrder = cityOrder;
        this.oldReceivedCity = oldReceivedCity;
    }
    
    
    protected override IEnumerator Flow()
    {
        yield return OrderSuccess();
    }
    
    
    IEnumerator OrderSuccess()
    {
        bool finish = false;

        var orderSuccess =
            SingletonBehaviour<UIManager>.Instance.PresentUI<CutinOrderSuccess>("CutinOrderSuccess");
        orderSuccess.Initialize(cityOrder, oldReceivedCity);
        orderSuccess.OnDisappeared = () => { finish = true; };

        while (!finish) { yield return null; }
    }
}
