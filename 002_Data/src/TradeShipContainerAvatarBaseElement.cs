/*
 * Holds an avatar container for subclasses, which build their own view in SetupView. Initialize
 * stores the model first so SetupView can read Container, then applies tone.
 */
using UnityEngine;

public abstract class TradeShipContainerAvatarBaseElement : TradeShipContainerBaseElement
{
    private TradeShipAvatarContainerModel container;

    public override TradeShipContainerModel Container
    {
        get { return container; }
    }

    public void Initialize(TradeShipAvatarContainerModel avatarContainer)
    {
        container = avatarContainer;

        SetupView();
        AppyTone();
    }

    protected abstract void SetupView();
}
