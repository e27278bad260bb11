/*
 * Shows how long remains until the user may adopt again, counting from the last adoption time plus
 * the configured interval, and forwards button clicks to onAdopted. Start either hides the
 * countdown when the interval has already passed or hands the counter to RemainingTimeExecuter,
 * with OnProgress and OnCompleted as its callbacks. OnDisappear stops that timer and drops the
 * counter.
 */
using System;
using UnityEngine;

public class AdoptedChildButton : MonoBehaviour
{
    public System.Action onAdopted;

    [SerializeField]
    private GameObject remainTimeObj;

    [SerializeField]
    private UILabel remainTimeLabel;

    [SerializeField]
    private UISlider remainTimeSlider;

    private RemainingCounter counter = new RemainingCounter();

    private void Start()
    {
        var lastAdoptedAt = Game.User.LastAdoptedAt;
        var nextAdoptableAt = lastAdoptedAt.AddSeconds(Game.Config.AdoptionInterval);
        // Example: last adopted at 10:00 with an interval of 3600 seconds gives 11:00, so from
        // 11:00 on the countdown stays hidden and no timer starts.
        if (GameTime.Now >= nextAdoptableAt)
        {
            remainTimeObj.SetActive(false);
            return;
        }

        counter.Initialize(lastAdoptedAt, nextAdoptableAt);
        counter.OnProgress = OnProgress;
        counter.OnCompleted = OnCompleted;
        RemainingTimeExecuter.StartTimer(counter);
        remainTimeObj.SetActive(true);
        // Draws the label and slider once straight away instead of leaving them blank until the
        // first progress callback.
        OnProgress();
    }

    public void OnProgress()
    {
        remainTimeLabel.text = GameTimeHelper.GetTimeText(counter.RemainSeconds);
        remainTimeSlider.value = counter.ProgressRate();
    }

    public void OnCompleted()
    {
        if (counter != null)
        {
            counter = null;
        }
        if (remainTimeObj != null)
        {
            remainTimeObj.SetActive(false);
        }
    }

    public void onButtonClicked()
    {
        if (onAdopted != null)
        {
            onAdopted();
        }
    }

    public void OnDisappear()
    {
        if (counter != null)
        {
            // Stopping the timer before dropping the counter keeps the executer from calling
            // OnProgress with a null counter.
            RemainingTimeExecuter.StopTimer(counter);
            counter = null;
        }
    }
}
