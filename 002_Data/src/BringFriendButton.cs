/*
 * Counts down to the schedule's VisibleUntil time and disables the button once it is reached. A
 * null schedule hides the timer and icon and disables the button and this component, so Update
 * does not run without a schedule.
 */
using UnityEngine;

public class BringFriendButton : MonoBehaviour 
{
    [SerializeField] private UIButton button;

    [SerializeField] private GameObject bringFriendTimer;
    [SerializeField] private UILabel bringFriendTimerLabel;
    [SerializeField] private GameObject bringFriendIcon;

    [SerializeField] private UIGrid grid;

    private NpcSpouseScheduleModel schedule;

    public void Initialize(NpcSpouseScheduleModel schedule)
    {
        this.schedule = schedule;

        if (schedule == null)
        {
            bringFriendTimer.SetActive(false);
            bringFriendIcon.SetActive(false);
            button.isEnabled = false;
            this.enabled = false;
        }
        else
        {
            bringFriendTimer.SetActive(true);
            bringFriendIcon.SetActive(true);
            button.isEnabled = true;
            this.enabled = true;
        }

        // Reposition runs after the active states above change.
        grid.Reposition();
    }

    void Update()
    {
        if(schedule.VisibleUntil == null) return;

        var timeSpan = schedule.VisibleUntil.Value - GameTime.Now;
        var totalSeconds = (int)timeSpan.TotalSeconds;
        bringFriendTimerLabel.text = GameTimeHelper.GetHHMMSSTimeText(totalSeconds, false);
        // Disabling the component at zero or below stops the per-frame countdown, so the label
        // keeps its last text.
        if (totalSeconds <= 0)
        {
            button.isEnabled = false;
            this.enabled = false;
        }
    }
}
