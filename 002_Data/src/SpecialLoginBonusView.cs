/*
 * Shows the current event login bonus: the title and period labels come from
 * EvtLoginBonus.Current, and the reward field is built through the base class. It then marks later
 * slots whose day starts after the event ends. Outside history mode it also plays the animation
 * and opens the result window.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpecialLoginBonusView : LoginBonusViewBase {
  [SerializeField] UILabel titleLabel;
  [SerializeField] UILabel periodLabel;

  void Start() {
    var evtBonus = EvtLoginBonus.Current;
    if (evtBonus == null) {
      return;
    }

    SetTitleLabel(evtBonus);
    SetPeriodLabel(evtBonus);
  }

  void SetTitleLabel(EvtLoginBonus evtBonus) {
    titleLabel.text = evtBonus.name;
  }

  void SetPeriodLabel(EvtLoginBonus evtBonus) {
    periodLabel.text = evtBonus.startAt.ToString("M/d") + " ～ " + evtBonus.endAt.ToString("M/d");
  }

  public override void Initialize(LoginBonusModel.Reward reward, bool isHistory) {
    SetField(new List<Model.LoginBonusRewardBase>(EvtLoginBonus.Current.EvtLoginBonusRewards.ToArray()), Localization.Get("LoginBonusView.Butler.Message.Special"), maidMessageBalloon);

    base.Initialize(reward, isHistory);

    SetUnobtainableItems(reward);

    if (!isHistory) {
      BeginAnimation(() => OpenResultWindow());
    }
  }

  /// <summary>
  /// Slots are sorted by day, and the scan starts at index reward.currentDay, or one further when
  /// currentDay is 0 or today's reward is unclaimed. day counts up from 1 per remaining slot. For
  /// example, currentDay 3 with today's reward claimed checks slot 3 with day 1 and slot 4 with day
  /// 2. A slot gets the stamp when BeginningOfDay(day) falls after endAt.
  /// </summary>
  void SetUnobtainableItems(LoginBonusModel.Reward reward) {
    bonusItems.Sort((a, b) => a.DayNumber.CompareTo(b.DayNumber));

    //受け取り可能になっていない報酬のIndex
    var index = reward.currentDay;
    if (index == 0 || reward.IsUnreceivedToday) {
      index++;
    }

    var day = 1;
    while (index < bonusItems.Count) {
      var isDisplayStamp = GameTimeHelper.BeginningOfDay(day) > EvtLoginBonus.Current.endAt;
      if (isDisplayStamp) {
        bonusItems[index].SetActiveSpecialRewardItem(false, isDisplayStamp);
      }
      index++;
      day++;
    }
  }
}
