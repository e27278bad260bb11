/*
 * Hosts the login bonus calendars in a window and, when opened after loading, claims the day's
 * bonus. Without isAftarLoad it shows the normal calendar, whose change button pushes the special
 * calendar while a special bonus is active. With isAftarLoad the chosen calendar becomes the root,
 * and a claim runs once the view appears. Input stays locked until the result arrives, after which
 * a cut-in window is shown and the cell is stamped. A normal claim is followed by the special one,
 * if that bonus is active and unclaimed.
 */
using UnityEngine;

using UniRx;
using UniPromise;
using Model;

public class CalendarWindow : WindowUI {

  CalendarView normalView;
  CalendarView specialView;

  public void Initialize(bool isSpecial, bool isAftarLoad = false) {
    if (!isAftarLoad) {
      CreateNormalView();
    } else {
      CreateAttendFrowView(isSpecial);
    }
  }

  void CreateNormalView() {
    normalView = SingletonBehaviour<UIManager>.Instance.GenerateUI<CalendarView>("CalendarView");
    normalView.Initialize(false);
    if (Game.Opr.specialLoginBonus != null && Game.Opr.specialLoginBonus.IsActive) {
      normalView.OnChangeButton = OpenNormalFrowSpecialView;
    } else {
      normalView.OnChangeButton = null;
    }
    SetRootUI(normalView);
  }

  /// <summary>
  /// The special calendar is pushed at most once, while specialView is unset; its change button
  /// pops back to the normal calendar.
  /// </summary>
  void OpenNormalFrowSpecialView() {
    if (specialView != null) { return; }
    specialView = SingletonBehaviour<UIManager>.Instance.GenerateUI<CalendarView>("SpecialCalendarView");
    specialView.Initialize(true);
    AddChild(specialView);
    localNavigation.PushUI(specialView);
    specialView.OnChangeButton = () => {
      localNavigation.PopUI();
    };
  }

  void CreateAttendFrowView(bool isSpecial) {
    if (!isSpecial) {
      CreateNormalView();
      AttendNormalLoginBonus();
    } else {
      CreateAttendSpecialView();
      AttendSpecialLoginBonus();
    }
  }

  void AttendNormalLoginBonus() {
    // Input stays locked until the claim completes. The Conflict path also unlocks, and if
    // already received the lock is released at once.
    SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Normal);
    // The claim waits until the view has appeared, and the received flag is checked only then.
    normalView.OnAppeared = () => {
      if (Game.User.loginBonus.normalReceived) { SingletonBehaviour<UIManager>.Instance.Unlock(); return; }
      Game.User.loginBonus.AttendNormalLogin()
        .Done(history => {      
          var rewardId = history.oprLoginBonusRewardId;
          var reward = Game.Opr.normalLoginBonus.rewards.Find(r => r.id == rewardId);
          var cutinWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<CalendarCutinWindow>();
          cutinWindow.Initialize(reward);
          // The cell is stamped before unlocking, so it already shows as received when input
          // returns.
          normalView.UpdateItemView(rewardId);
          SingletonBehaviour<UIManager>.Instance.Unlock();
          // Opening and claiming the special bonus waits until the cut-in disappears, so its
          // cut-in follows the normal one.
          if (Game.Opr.specialLoginBonus != null && Game.Opr.specialLoginBonus.IsActive && !Game.User.loginBonus.specialReceived) {
            cutinWindow.OnDisappeared = () => {
              OpenNormalFrowSpecialView();
              AttendSpecialLoginBonus();
            };
          }
        }).Conflict(msg => {
          SingletonBehaviour<UIManager>.Instance.Unlock();
          ConfirmWindow.GenerateOK(msg, null);
        }).AddTo(this);
    };
  }

  /// <summary>
  /// Same flow as the normal claim but with no follow-up. The lock is taken now and released in
  /// OnAppeared or in the claim result.
  /// </summary>
  void AttendSpecialLoginBonus() {
    SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Normal);
    specialView.OnAppeared = () => {
      if (Game.User.loginBonus.specialReceived) { SingletonBehaviour<UIManager>.Instance.Unlock(); return; }
      Game.User.loginBonus.AttendSpecialLogin()
        .Done(history => {
          var rewardId = history.oprLoginBonusRewardId;
          var reward = Game.Opr.specialLoginBonus.rewards.Find(r => r.id == rewardId);
          var cutinWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<CalendarCutinWindow>();
          cutinWindow.Initialize(reward);
          specialView.UpdateItemView(rewardId);
          SingletonBehaviour<UIManager>.Instance.Unlock();
      }).Conflict(msg => {
        SingletonBehaviour<UIManager>.Instance.Unlock();
        ConfirmWindow.GenerateOK(msg, null);
      }).AddTo(this);
    };
  }

  /// <summary>
  /// The special calendar becomes the root with its change button hidden, because this path creates
  /// no normal calendar to return to.
  /// </summary>
  void CreateAttendSpecialView() {
    if (specialView != null) { return; }
    specialView = SingletonBehaviour<UIManager>.Instance.GenerateUI<CalendarView>("SpecialCalendarView");
    specialView.Initialize(true);
    specialView.OnChangeButton = null;
    SetRootUI(specialView);
  }

}
