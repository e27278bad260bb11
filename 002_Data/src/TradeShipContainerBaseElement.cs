/*
 * Base for ship container rows: the component's enabled flag picks the tone, which is applied
 * again on enable, on disable and whenever a subclass calls AppyTone.
 */
using UnityEngine;

public abstract class TradeShipContainerBaseElement : MonoBehaviour
{
    public abstract TradeShipContainerModel Container { get; }

    protected abstract void ToneUp();
    protected abstract void ToneDown();

    protected void AppyTone()
    {
        if (enabled)
        {
            ToneUp();
        }
        else
        {
            ToneDown();
        }
    }

    void OnEnable()
    {
        AppyTone();
    }

    void OnDisable()
    {
        AppyTone();
    }
}
