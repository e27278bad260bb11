/*
 * Drives a slide-in summary panel for the balloon shipping event, refreshing it once per second
 * while active. ActiveSummary starts a UniRx interval that calls UpdateView, which reads
 * BalloonManager's model and picks one of three panels: waiting, shippable, or a countdown to the
 * next arrival. When no ships remain and the next day starts after the event ends, the panel
 * slides out once shipping is finished. DeactiveSummary slides it out, then after the tween time
 * hides the object and drops the interval so a later ActiveSummary can start a fresh one.
 */
using System;
using UniRx;
using UnityEngine;

public class BalloonSummaryView : BaseUI
{
  [SerializeField]
  private BalloonSummaryPanel waitingPanel;
  [SerializeField]
  private BalloonSummaryPanel shippablePanel;
  [SerializeField]
  private BalloonSummaryPanel nextArrivalPanel;
  [SerializeField]
  private TweenPosition tweenPositionObject;
  [SerializeField]
  private float tweenMoveX = -230;
  [SerializeField]
  private float tweenDuration = 0.2f;

  private const float UpdateInterval = 1f;  // 経過チェックの時間間隔（秒）
  /// <summary>
  /// Argument to GameTimeHelper.BeginningOfDay in both the event-end check and the arrival
  /// countdown.
  /// </summary>
  private const int NextDay = 1;

  private IDisposable disposable;
  private TweenPosition tweenPosition;

  public override void Awake()
  {
    base.Awake();
    SyncStateOnEnable = true;
    tweenPosition = tweenPositionObject.GetComponent<TweenPosition>();
  }

  public void ActiveSummary()
  {
    gameObject.SetActive(true);
    // A running interval is kept, so repeated calls never stack a second timer; AddTo ties the
    // subscription to this component's lifetime.
    if (disposable != null) {
      return;
    }
    disposable = Observable.Interval ( TimeSpan.FromSeconds(UpdateInterval))
        .Subscribe( _ => UpdateView())
        .AddTo(this);
  }

  public void DeactiveSummary()
  {
    SlideOutSummary();
    // Hiding and disposal wait tweenDuration so the slide-out tween can play before the object
    // goes inactive.
    Observable.ReturnUnit()
      .Delay(TimeSpan.FromSeconds(tweenDuration))
      .First()
      .Subscribe( _ => { 
        gameObject.SetActive( false);
        if (disposable != null) {
          disposable.Dispose();
          disposable = null;
        }
      } )
      .AddTo(this);
  }

  public void UpdateView()
  {
    // When IsNewOrOld is true the default layout is used, which shows a fixed waiting panel
    // instead of reading cargo.
    var isOld = BalloonManager.Instance.IsNewOrOld;
    if (isOld) {
      UpdateViewAsDefault();
    } else {
      UpdateViewAsNormal();
    }
  }

  private void UpdateViewAsDefault()
  {
    var isReseted = BalloonManager.Instance.BalloonModel.IsResetedShipRemainCount;
    var remainShipCount = BalloonManager.Instance.BalloonModel.GetRemainShipCount( isReseted);
    var hasRemainShip = remainShipCount > 0;

    if (hasRemainShip) {
      UpdateViewForRemainShipCountAsDefault();
    } else {
      UpdateViewForNotRemainShipCount( BalloonManager.Instance.BalloonModel);
    }
  }

  private void UpdateViewForRemainShipCountAsDefault()
  {
    waitingPanel.gameObject.SetActive( true);
    shippablePanel.gameObject.SetActive( false);
    nextArrivalPanel.gameObject.SetActive( false);

    // Fixed values, remain 10 and help 0, regardless of the model's cargo.
    waitingPanel.Remain = 10;
    waitingPanel.HelpCount = 0;
    waitingPanel.UpdateView();
  }

  private void UpdateViewAsNormal()
  {
    var isReseted = BalloonManager.Instance.BalloonModel.IsResetedShipRemainCount;
    var remainShipCount = BalloonManager.Instance.BalloonModel.GetRemainShipCount( isReseted);
    var hasRemainShip = remainShipCount > 0;

    if (hasRemainShip) {
      UpdateViewForRemainShipCount( BalloonManager.Instance.BalloonModel);
    } else {
      UpdateViewForNotRemainShipCount( BalloonManager.Instance.BalloonModel);
    }
  }

  private void UpdateViewForRemainShipCount(BalloonModel model)
  {
    // Any unpacked cargo means the waiting panel; once every cargo is packed, including an empty
    // cargo list, the shippable panel shows.
    var unpacked = model.Cargos.FindAll( cargo => cargo.packed == false);
    var hasUnpacked = unpacked.Count > 0;

    if (hasUnpacked) {
      UpdateViewAsWaiting(model);
    } else {
      UpdateViewAsShippable(model);
    }
  }

  private void UpdateViewForNotRemainShipCount(BalloonModel model)
  {
    // If the next day begins after the event's endAt, no arrival countdown is shown; the panel
    // slides out only when the model reports shipping ended, and otherwise is left as it was.
    var isNextDay = GameTimeHelper.BeginningOfDay( NextDay) > EvtBalloon.Current.endAt;
    if (isNextDay) {
      var isShippingEnd = model.IsShippingEnd;
      if (isShippingEnd) {
        SlideOutSummary();
      }
    } else {
      UpdateViewAsNextArrival( model);
    }
  }

  private void UpdateViewAsWaiting(BalloonModel model)
  {
    waitingPanel.gameObject.SetActive( true);
    shippablePanel.gameObject.SetActive( false);
    nextArrivalPanel.gameObject.SetActive( false);

    var wainting = model.Cargos.FindAll( (cargo) => cargo.packed == false);
    // Remain counts unpacked cargo and HelpCount counts cargo flagged as helped; the two sets can
    // overlap.
    var help = model.Cargos.FindAll( (cargo) => cargo.IsHelped == true);

    waitingPanel.Remain = wainting.Count;
    waitingPanel.HelpCount = help.Count;
    waitingPanel.UpdateView();
  }

  private void UpdateViewAsShippable(BalloonModel model)
  {
    waitingPanel.gameObject.SetActive( false);
    shippablePanel.gameObject.SetActive( true);
    nextArrivalPanel.gameObject.SetActive( false);

    var wainting = model.Cargos.FindAll( (cargo) => cargo.packed == false);
    var help = model.Cargos.FindAll( (cargo) => cargo.IsHelped == true);

    shippablePanel.Remain = wainting.Count;
    shippablePanel.HelpCount = help.Count;
    shippablePanel.UpdateView();
  }

  private void UpdateViewAsNextArrival(BalloonModel model)
  {
    waitingPanel.gameObject.SetActive( false);
    shippablePanel.gameObject.SetActive( false);
    nextArrivalPanel.gameObject.SetActive( true);

    var beginOfNextDay = GameTimeHelper.BeginningOfDay(NextDay);
    var diff = beginOfNextDay - GameTime.Now;
    // Example: 90.6 seconds left gives Time 90 after the int cast; at zero or below, the model is
    // refreshed instead of showing a countdown.
    var isFinished = diff.TotalSeconds <= 0;
    if (isFinished) {
      BalloonManager.Instance.RefreshBalloonModel();
    } else {
      nextArrivalPanel.Time = (int)diff.TotalSeconds;
      nextArrivalPanel.UpdateView();
    }
  }

  public void SlideOutSummary()
  {
    // Sets the tween range from tweenMoveX to 0 before starting it over tweenDuration;
    // SlideInSummary uses the reverse range.
    tweenPosition.from.x = tweenMoveX;
    tweenPosition.to.x = 0f;
    TweenPosition.Begin(tweenPosition.gameObject, tweenDuration, tweenPosition.from);
  }

  public void SlideInSummary()
  {
    tweenPosition.from.x = 0f;
    tweenPosition.to.x = tweenMoveX;
    TweenPosition.Begin(tweenPosition.gameObject, tweenDuration, tweenPosition.from);
  }

  public void OnClicked()
  {
    // Input stays locked while the camera follows the balloon and is unlocked only in the
    // callback, after switching back to the drag camera.
    IngameController.Instance.LockInput();
    IngameCamera.Instance.ToFollowCamera(FarmRoot.FixedObjects.GetBalloon().transform, () => {
      IngameCamera.Instance.ToNormalCamera(NormalCamera.Mode.Drag);
      IngameController.Instance.UnlockInput();
    });
  }
}
