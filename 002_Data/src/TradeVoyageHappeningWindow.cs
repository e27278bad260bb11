using UnityEngine;


/// <summary>
/// Event window that picks its view from the event type and will not close while the view reports
/// it cannot.
/// </summary>
public class TradeVoyageHappeningWindow : TradeVoyageEventWindow
{
    /// <summary> UI </summary>
    private TradeVoyageEventView eventView;


    /// <summary>
    /// <para> 初期化 </para>
    /// <para> 現在のモデルでViewを生成 </para>
    /// </summary>
    public void Initialize()
    {
        GenerateView(Game.User.TradeShip.Voyage.CurrentEvent);

        eventView.Initialize();

        SetRootUI(eventView);
    }


    /// <summary>
    /// <para> 指定したモデルでViewを生成して初期化 </para>
    /// <para> タイムアウト表示や、終了時コールバック用 </para>
    /// </summary>
    public void InitializeEventResult(TradeShipVoyageEventModel voyageEvent)
    {
        GenerateView(voyageEvent);
        eventView.Initialize(voyageEvent);
        SetRootUI(eventView);
    }


    /// <summary>
    /// <para> EventView生成 </para>
    /// </summary>
    private void GenerateView(TradeShipVoyageEventModel voyageEvent)
    {
        // A null event falls back to the standard event view. Only a fair wind uses the fair-wind
        // layout.
        if (voyageEvent != null && voyageEvent.IsFairWind)
        {
            // 好都合
            eventView = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeVoyageEventView>("TradeVoyageFairWindView");
        }
        else
        {
            eventView = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeVoyageEventView>("TradeVoyageEventView");
        }
    }


    /// <summary>
    /// <para> 閉じる </para>
    /// <para> アニメーション中は何もしない </para>
    /// </summary>
    public override void Close(bool animation)
    {
        // A close request made while the view cannot close is dropped, not queued, so the caller
        // must close again later.
        if (eventView != null && !eventView.IsClosable())
        {
            return;
        }
        base.Close(animation);
    }
}
