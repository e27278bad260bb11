/*
 * Opens the voyage event result window once the game is in a normal state. Initialize does nothing
 * if such a window is already open. Otherwise it subscribes to two one-shot triggers, and
 * whichever fires first calls GenerateWindow. GenerateWindow disposes disposer so that the other
 * trigger cannot open a second window.
 */
using UnityEngine;
using UniRx;
using Model;
using System;


/// <summary>
/// 交易ステートが通常になったら、交易イベントウインドウを表示する
/// </summary>
public class TradeVoyageEventUIPresenter
{
    /// <summary>
    /// Replaced on every Initialize call that gets past the open-window check.
    /// </summary>
    private CompositeDisposable disposer;

    public void Initialize(TradeShipVoyageEventModel voyageEvent)
    {
        // イベントウインドウを表示済みならreturn
        if (SingletonBehaviour<UIManager>.Instance.RootNavigationController.UIs
            .Any(ui => ui is TradeVoyageHappeningWindow))
        {
            return;
        }

        disposer = new CompositeDisposable();

        // The in-game trigger hides the trade summary while the window is open and restores it in
        // the window's close callback.
        IngameController.Instance.ReactiveIsNormal
            .Where(flg => flg)
            .First()
            .Subscribe(_ => 
                       {
                            // ●発表してみると、被ってたので削除
                            IngameController.Instance.IngameUIRoot.SetActiveTradeSummary = false;
                            GenerateWindow(voyageEvent, () =>
                            {
                                IngameController.Instance.IngameUIRoot.SetActiveTradeSummary = true;
                            });
                       })
            .AddTo(disposer);

        // If the first trigger fired during Subscribe, GenerateWindow has already disposed
        // disposer. The second trigger is then not set up.
        if (disposer.IsDisposed)
        {
            return;
        }

        TradeManager.State.IsNormal
            .Where(flg => flg)
            .First()
            .Subscribe(_ => 
                       {
                            // The trade-state trigger opens the window without touching the trade
                            // summary.
                            GenerateWindow(voyageEvent);
                       })
            .AddTo(disposer);

    }

    private void GenerateWindow(TradeShipVoyageEventModel voyageEvent, Action onClose = null)
    {
        var window = SingletonBehaviour<UIManager>.Instance
            .PresentUI<TradeVoyageHappeningWindow>();
        window.InitializeEventResult(voyageEvent);
        if (onClose != null)
        {
            window.OnDisappeared = onClose;
        }

        // Ends both subscriptions, so the trigger that has not fired yet can no longer open a
        // window.
        disposer.Dispose();
    }
}
