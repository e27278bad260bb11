/*
 * Loads the balloon event data for the current user from the server and drives the balloon summary
 * panel in the in-game UI. Initialize does nothing unless the EventActive gate passes. When it
 * passes, it loads the model, shows the summary, and starts a once-per-second timer that switches
 * the summary off when the event is no longer active. The refresh methods reload the model only
 * when local counts disagree with counts supplied by the caller. The static SuspendObserve and
 * ResumeObserve stop and restart that timer through Instance, which Awake sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniPromise;

public class BalloonManager : MonoBehaviour
{
    /// <summary>
    /// Seconds between the active-state checks made by the timer in ObserveEvent.
    /// </summary>
    const float UpdateInterval = 1f;
    /// <summary>
    /// Day offset passed to GameTimeHelper.BeginningOfDay in IsLastDayAndLastShipping.
    /// </summary>
    const int NextDay = 1;
    public const int DefaultCargosCount = 10;

	/// <summary>
	/// Set on each successful load to true when the loaded model reports IsNew or IsOld.
	/// </summary>
	bool isNewOrOld;

    public bool IsNewOrOld {
        get { return isNewOrOld; }
    }

    BalloonModel balloonModel;
    public BalloonModel BalloonModel {
        get { return balloonModel; }
    }

    /// <summary>
    /// All four checks must pass, and they are read afresh on every access, so the result can
    /// change between calls.
    /// </summary>
    static bool EventActive {
        get {
            // ホーム以外ではイベントの有効判定はしない
            if (!SceneContext.IsHome) {
                return false;
            }
            // ふきだし非表示時間なら、常に検知を終了する
            // NOTE: Home表示時に判定を走らせておけば、サーバにアクセスしてモデルを更新することもないので
            bool isToBalloonDisplay = EvtBalloon.Current.IsDisplay;
            if (!isToBalloonDisplay) {
                return false;
            }
            // クッキーの獲得可能期間外なら終了
            bool isToBalloonActive = EvtBalloon.Current.IsActive;
            if (!isToBalloonActive) {
                return false;
            }
            // チュートリアル中は起動させない
            if (TutorialManager.Instance.InTutorial) {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Assigned in Awake, so the most recently awakened instance wins; the static methods return
    /// early while it is null.
    /// </summary>
    static public BalloonManager Instance { get; private set; }

    /// <summary>
    /// Holds the interval subscription so that ObserveEvent and SuspendObserve can dispose it.
    /// </summary>
    System.IDisposable disposable;
    
    void Awake() {
        Instance = this;
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    public void Initialize(bool isHome) {
        // When the gate fails, no model is loaded and no timer starts, so balloonModel stays null.
        if (!EventActive) {
            return;
        }

        // サーバから取ってきたデータをモデルに格納する（残個数はMeterから取得。２重チェック）
        RefreshModel().Done (_ => {
            UpdateSummaryPanel();
        }).AddTo(this);

        // イベント終了を常に監視
        ObserveEvent();
    }

    /// <summary>
    /// データの更新
    /// </summary>
    /// <returns>The model.</returns>
    UniPromise.Promise<BalloonModel> RefreshModel() {
        // On success it stores the model and isNewOrOld; on Conflict it shows the message in an OK
        // dialog and keeps the previous model.
        return BalloonModel.Load(Game.User).Done(model => {
			isNewOrOld = model.IsNew || model.IsOld;
            balloonModel = model;
        }).Conflict(msg => {
            // エラーは全部処理する
            ConfirmWindow.GenerateOK(msg);
        }).AddTo(this);
    }

    void UpdateSummaryPanel() {
        var panel = IngameController.Instance.IngameUIRoot.IngamePanel;

        // サマリメニューを表示する
        panel.BalloonSummary.ActiveSummary();
    }

    public void SlideInSummaryPanel() {
        // Hides the panel instead of showing it, so the slide-in cannot leave the summary visible
        // outside an active event.
        if (!EventActive) {
            // できないようにしてはいるが、挙動上中に入ってくるのでブロック
            SlideOutSummaryPanel();
            return;
        }
        var panel = IngameController.Instance.IngameUIRoot.IngamePanel;
        panel.BalloonSummary.SlideInSummary();
    }

    public void SlideOutSummaryPanel() {
        var panel = IngameController.Instance.IngameUIRoot.IngamePanel;
        panel.BalloonSummary.SlideOutSummary();
    }

    /// <summary>
    /// 終了日時を常に監視、終了日時を過ぎたら終了画面に切り替える
    /// </summary>
    void ObserveEvent() {
        // Disposes any earlier subscription first, so calling ObserveEvent again through
        // ResumeObserve or Initialize never leaves two timers running.
        if(disposable != null){
            disposable.Dispose();
        }

        // The subscription is not disposed after firing, so EndEvent runs on every tick for as
        // long as IsActive stays false.
        disposable = Observable.Interval(TimeSpan.FromSeconds(UpdateInterval)).Where(_ => !EvtBalloon.Current.IsActive).Subscribe(_ => {
            EndEvent();
        }).AddTo(this);
    }

    /// <summary>
    /// 終了時の挙動
    /// </summary>
    void EndEvent() {
        var panel = IngameController.Instance.IngameUIRoot.IngamePanel;

        // サマリメニューを常設バルーンに切り替える
        panel.BalloonSummary.DeactiveSummary();
    }

    /// <summary>
    /// サマリパネル情報を更新
    /// </summary>
    public void RefreshBalloonModel(){
        // Always reloads, unlike the two methods below, then redraws the summary.
        RefreshModel().Done(model =>
                                        {
            balloonModel = model;
            var panel = IngameController.Instance.IngameUIRoot.IngamePanel;
            // サマリメニューを表示する
            panel.BalloonSummary.UpdateView();
        }).AddTo(this);
    }

    /// <summary>
    /// サマリパネル情報を更新（梱包後）
    /// </summary>
    /// <param name="remainAmount">残り個数</param>
    public void RefreshBalloonModelByCargoPack(int remainAmount){
        // Requires a loaded model. For example, with 10 cargos of which 3 are packed the count is
        // 7; if remainAmount is 7, no request is made.
        List<BalloonCargoModel> cargoList = balloonModel.Cargos.FindAll(cargo => !cargo.packed);
        
        // データが変わっていれば通信　気球を開いているときに他でキャラを選ぶと個数が違うかもしれない
        if (cargoList.Count != remainAmount) {
            RefreshModel().Done(model =>
                                            {
                balloonModel = model;
                var panel = IngameController.Instance.IngameUIRoot.IngamePanel;
                // サマリメニューを表示する
                panel.BalloonSummary.UpdateView();
            }).AddTo(this);
        }
    }

    /// <summary>
    /// サマリパネル情報を更新（たまに）
    /// </summary>
    public void RefreshBalloonModelByPolling(int helperAmount){
        // チェックするタイミングによっては、まだModelが作られていないことがある
        if (balloonModel == null) {
            return;
        }

        // For example, with 2 helped cargos and a helperAmount of 2, nothing is reloaded; any
        // mismatch triggers a reload and a redraw.
        List<BalloonCargoModel> cargoList = balloonModel.Cargos.FindAll(cargo => cargo.IsHelped);

        // フレンドのチェック状態とデータが変わっていれば通信
        if (cargoList.Count != helperAmount) {
            RefreshModel().Done(model =>
                                            {
                balloonModel = model;
                var panel = IngameController.Instance.IngameUIRoot.IngamePanel;
                // サマリメニューを表示する
                panel.BalloonSummary.UpdateView();
            }).AddTo(this);
        }
    }

    /// <summary>
    /// 発送終了日が期日を過ぎて、かつ派遣も終わっているかをチェックする
    /// </summary>
    public bool IsLastDayAndLastShipping(){
        // True once the start of the day at offset NextDay is later than the event's endAt.
        bool isLastDay = GameTimeHelper.BeginningOfDay(NextDay) > EvtBalloon.Current.endAt;
        // Read before either check runs, so a model must already be loaded even when isLastDay
        // turns out false.
        bool isShippingEnd = balloonModel.IsShippingEnd;

        // 期日が過ぎていない
        if (!isLastDay) {
            return false;
        }

        // 出荷がおわっていない
        if (!isShippingEnd) {
            return false;
        }

        // 上記に合致したら派遣終了。「デイリー発送完了モードあり」で終了
        return true;
    }

    public static void SuspendObserve() {
        if (Instance == null) {
            return;
        }
        if (!EventActive) {
            return;
        }

        if (Instance.disposable == null) {
            return;
        }
        Instance.disposable.Dispose();
    }

    public static void ResumeObserve() {
        if (Instance == null) {
            return;
        }
        if (!EventActive) {
            return;
        }

        Instance.ObserveEvent();
    }
}
