/*
 * Shows the ocean-route activation cut-in for the master route given to SetParameters, and ends
 * when the cut-in disappears.
 */
using System.Collections;

public class SequenceTradeActivateOceanRoute : SequenceBase
{
    Model.MstOceanRoute mstOceanRoute;
    

    public void SetParameters(Model.MstOceanRoute mstOceanRoute)
    {
        this.mstOceanRoute = mstOceanRoute;
    }
    
    
    protected override IEnumerator Flow()
    {
        yield return PlayActivateOceanRoute();
    }

    
    IEnumerator PlayActivateOceanRoute()
    {
        bool finish = false;

        var cutin = SingletonBehaviour<UIManager>.Instance.PresentUI<CutinActivateOceanRoute>("CutinActivateOceanRoute");
        cutin.Initialize(mstOceanRoute);
        cutin.OnDisappeared = () => { finish = true; };

        while (!finish) { yield return null; }
    }
}
