/*
 * Reports a failed trade-ship order to the server, and only after the Fail call succeeds shows the
 * failure cut-in for the order and the previously received city. The sequence ends when the cut-in
 * disappears. AddTo binds the subscription to the SequenceManager instance.
 */
using System.Collections;
using UniRx;

public class SequenceOrderFailure : SequenceBase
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
        yield return CallApi();
    }
    
    IEnumerator CallApi()
    {
        bool finish = false;

        Game.User.TradeShipOrderAction.Fail()
            .Done(_ =>
            {
                var window = SingletonBehaviour<UIManager>.Instance.PresentUI<CutinOrderFailure>("CutinOrderFailure");
                window.Initialize(cityOrder, oldReceivedCity);
                window.OnDisappeared = () => { finish = true; };
            })
            .AddTo(SingletonBehaviour<SequenceManager>.Instance);
        
        while (!finish) { yield return null; }
    }
}
