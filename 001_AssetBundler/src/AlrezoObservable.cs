/*
 * Turns a target GameTime into Rx timers: a per-second countdown of whole seconds left, and a
 * single event fired when that time arrives.
 */
using System;
using ZaldeTia;
using UniRx;
using UniPromise;

public class AlrezoObservable {

  /* Count down
   *
   * Usually used in rooms.
   * You may have to consider scene decativated / destroyed.
   * -------------------- */
  public static IObservable<int> EverySecondUntil(GameTime endAt) {
    return Observable
      .Timer(TimeSpan.FromSeconds(0.0d), TimeSpan.FromSeconds(1.0d))
      .Select(_ => (endAt - GameTime.Now).TotalSeconds)
      .TakeWhile(seconds => seconds > 0)
      .Select(seconds => (int)UnityEngine.Mathf.Ceil((float)seconds));
  }

  public static IObservable<long> CreateGameTimer(GameTime endAt) {
    var dueInSeconds = (endAt - GameTime.Now).TotalSeconds;
    return Observable.Timer(TimeSpan.FromSeconds(dueInSeconds)).FirstOrDefault();
  }
}
