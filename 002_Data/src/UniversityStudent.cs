/*
 * Links an avatar to a university enrollment. The constructor starts a countdown from enrollAt to
 * graduateAt right away, and when it completes the student passes itself to OnCompleteCallBack.
 * Drop stops the countdown so the callback does not fire. The unassign delay is only stored here
 * for callers to read.
 */
using System;
using UnityEngine;

public class UniversityStudent
{
    /// <summary>
    /// Assign this after construction and before the countdown ends; if it is null at completion,
    /// nothing happens.
    /// </summary>
    public Action<UniversityStudent> OnCompleteCallBack;
    private AvatarModel avatar;
    private UniversityModel university;
    private RemainingCounter counter;

    private float unAssignAvatarDelay;

    public UniversityStudent(AvatarModel avatar, UniversityModel university)
    {
        this.avatar = avatar;
        this.university = university;

        counter = new RemainingCounter();
        counter.Initialize(university.enrollAt, university.graduateAt);
        counter.OnCompleted = OnComplete;
        RemainingTimeExecuter.StartTimer(counter);
    }

    public AvatarModel Avatar
    {
        get { return avatar; }
    }

    public UniversityModel University
    {
        get { return university; }
    }

    public RemainingCounter Counter
    {
        get { return counter; }
    }

    public float UnAssignAvatarDelay
    {
        get { return unAssignAvatarDelay; }
    }

    // 授業とりやめ
    public void Drop()
    {
        ClearRemainingTimer();
    }

    public void SetUnAssignAvatarDelay(float delay)
    {
        unAssignAvatarDelay = delay;
    }

    private void OnComplete()
    {
        if (OnCompleteCallBack != null)
            OnCompleteCallBack(this);
    }

    private void ClearRemainingTimer()
    {
        if (counter == null)
        {
            return;
        }

        // After this, Counter returns null, and further calls return early.
        RemainingTimeExecuter.StopTimer(counter);
        counter = null;
    }
}
