/*
 * Shows a countdown label for a RemainingCounter. Initialize sets the time range, refreshes the
 * label on each progress tick, forwards completion to the caller, draws once and starts the timer.
 * ResetTimer reuses that counter and its callbacks with a new range.
 */
using System;
using UnityEngine;

public class OrderBoardRemainingTime : MonoBehaviour
{
    [SerializeField]
    UILabel label;
    RemainingCounter counter;

    public RemainingCounter Counter
    {
        get { return counter; }
    }

    public void Initialize(RemainingCounter counter, GameTime startTime, GameTime endTime, Action onComplete)
    {
        this.counter = counter;
        counter.Initialize(startTime, endTime);
        counter.OnProgress = UpdateDiscription;
        counter.OnCompleted = onComplete;
        UpdateDiscription();
        RemainingTimeExecuter.StartTimer(counter);
    }

    public void ResetTimer(GameTime startTime, GameTime endTime)
    {
        counter.Initialize(startTime, endTime);
        UpdateDiscription();
        RemainingTimeExecuter.StartTimer(counter);
    }

    void UpdateDiscription()
    {
        // Skips the update when no label is assigned or Initialize has not run yet.
        if (label == null || counter == null) return;
        label.text = Localization.Format("OrderBoardRemainingTime",
                GameTimeHelper.GetTimeText(counter.RemainSeconds));
    }
}
