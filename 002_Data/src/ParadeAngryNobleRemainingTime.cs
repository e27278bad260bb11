/*
 * Extends the remaining-time display with state labels marking the noble's angry level, derived
 * from the counter's remaining seconds whenever the view is applied.
 */
using System;
using UnityEngine;

public class ParadeAngryNobleRemainingTime : RemainingTime {
  [SerializeField]
  GameObject[] stateLabels;

  int angryLevel = -1;

  protected override void AppplyView() {
    base.AppplyView();

    if(counter == null) {
      return;
    }

    UpdateAngryState();
  }

  void UpdateAngryState() {
    var span = TimeSpan.FromSeconds(counter.RemainSeconds);
    var level = ParadeNobleModel.AngryLevel(span);

    if (angryLevel != level) {
      for(var i = 0; i < stateLabels.Length; i++) {
        // Label i shows for level i+1, so level 1 shows the first label; level 0 or above the
        // array length hides every label.
        stateLabels[i].SetActive(i + 1 == level);
      }

      angryLevel = level;
    }
  }
}
