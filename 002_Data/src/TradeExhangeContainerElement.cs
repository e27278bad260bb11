/*
 * Scroll-list cell that shows one ship container with its price in a given city, a long-press
 * detail view and an optional selection mark.
 */
using UnityEngine;
using System;

public class TradeExhangeContainerElement : MonoBehaviour
{
    [SerializeField] Transform contaienrWidgetRoot;
    TradeShipProductContainerWidget containerWidget;

    public TradeShipProductContainerModel Container { get; private set; }

    [SerializeField] Prefab containerWidgetPrefab;

    [SerializeField] UILabel valueLabel;

    [SerializeField] SelectionMark selection;

    [SerializeField] LongPressDetailView detailView;

    TradeShipCityModel city;

    /// <summary>
    /// Without onSelect the mark is disabled. The widget is created only on the first call, so a
    /// cell that is set up again reuses it.
    /// </summary>
    public void Initialize(TradeShipProductContainerModel container, TradeShipCityModel city, bool isSelected = false, Action<TradeShipProductContainerModel, bool> onSelect = null)
    {
        Container = container;
        this.city = city;
        if (onSelect == null)
        {
            selection.Initialize(null);
            selection.enabled = false;
        }
        else
        {
            selection.Initialize((flag) => onSelect(Container, flag));
            selection.enabled = true;
        }

        if (containerWidget == null)
        {
            containerWidget = containerWidgetPrefab.InstantiateTo<TradeShipProductContainerWidget>(contaienrWidgetRoot);
        }

        detailView.Initialize(container);

        selection.Selected = isSelected;

        UpdateView();
    }

    /// <summary>
    /// Price text is computed for the city passed to Initialize.
    /// </summary>
    void UpdateView()
    {
        containerWidget.Initialize(Container);
        valueLabel.text = TradeDecorator.LocalPrice(Container, city);
    }

}
