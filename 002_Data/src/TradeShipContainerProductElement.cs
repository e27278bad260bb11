/*
 * Shows a product container through a widget that is created on first use under
 * contaienrWidgetRoot, with its background turned off, and then reused. Initialize stores the
 * model, fills the widget and applies tone, and tone changes are passed on to the widget.
 */
using UnityEngine;
using UniLinq;

public class TradeShipContainerProductElement : TradeShipContainerBaseElement
{
    [SerializeField] private Transform contaienrWidgetRoot;
    [SerializeField] private Prefab containerWidgetPrefab;

    private TradeShipProductContainerModel container;
    private TradeShipProductContainerWidget containerWidget;

    private TradeShipProductContainerWidget ContainerWidget
    {
        get
        {
            // Lazy creation lets ToneUp or ToneDown run from OnEnable before Initialize without a
            // missing widget.
            if (containerWidget == null)
            {
                containerWidget = containerWidgetPrefab.InstantiateTo<TradeShipProductContainerWidget>(contaienrWidgetRoot);
                containerWidget.Background = false;
            }

            return containerWidget;
        }
    }

    public override TradeShipContainerModel Container
    {
        get { return container; }
    }

    public void Initialize(TradeShipProductContainerModel container)
    {
        this.container = container;

        ContainerWidget.Initialize(container);
        AppyTone();
    }

    protected override void ToneUp()
    {
        ContainerWidget.ToneUp();
    }

    protected override void ToneDown()
    {
        ContainerWidget.ToneDown();
    }
}
