/*
 * Window that only passes its arguments on to the TradeValueDetailView it holds.
 */
using UnityEngine;
using System.Collections.Generic;

public class TradeValueDetailWindow : WindowUI
{
    [SerializeField] private TradeValueDetailView tradeValueDetailView;

    public void Initialize(TradeShipCityModel city, List<TradeShipProductContainerModel> containers, int coin, int crystal)
    {
        tradeValueDetailView.Initialize(city, containers, coin, crystal);
    }
}
