/*
 * Shared base for balloon-event field objects. On Start it shows or hides itself based on the
 * current balloon event's display flag. On tap it passes the event's start, end and display-until
 * times to CallOnSituation, so each subclass reacts to the current phase. InsertTutorial runs a
 * subclass's window-opening callback behind the BalloonTap supplemental tutorial and calls a
 * static hook just before that callback.
 */
using UnityEngine;

public abstract class BalloonBase : EventObjectBase
{
    /// <summary>
    /// Static, so one slot is shared by every balloon object; each SetTutorialHook call replaces
    /// the previous hook.
    /// </summary>
    private static System.Action insertTutorialHook = null;

    public static void SetTutorialHook(System.Action hook)
    {
        BalloonBase.insertTutorialHook = hook;
    }

    public override void Start()
    {
        base.Start();
        this.Activate();
    }

    /// <summary>
    /// Returns the visibility it applied: true only when an event exists and is in its display
    /// period.
    /// </summary>
    protected bool Activate()
    {
        if (EvtBalloon.Exist && EvtBalloon.Current.IsDisplay)
        {
            gameObject.SetActive(true);
            return true;
        }
        else
        {
            gameObject.SetActive(false);
            return false;
        }
    }
    
    public override void OnTap(bool isHome)
    {
        base.OnTap(isHome);
        // Without an event there are no times to compare, so the tap stops after the base
        // handling.
        if (!EvtBalloon.Exist)
        {
            return;
        }

        var current = EvtBalloon.Current;
        this.CallOnSituation(isHome, current.startAt, current.endAt, current.displayUntil);
    }

    protected override void OnTapInAfterDisplayUntil(bool isHome)
    {
        this.NoticeFieldMessage(Localization.Get("Balloon.EventEnd"));
    }

    protected void InsertTutorial(System.Action callback)
    {
        SingletonBehaviour<TutorialManager>.Instance.Insert(
            SupplementalTutorialModel.Categories.BalloonTap,
            () =>
            {
                // The hook is optional; the callback runs either way, after the hook.
                if (BalloonBase.insertTutorialHook != null)
                {
                    BalloonBase.insertTutorialHook.Invoke();
                }
                callback.Invoke();
            },
            true
        );
    }

    protected bool IsTutorialDone()
    {
        var user = Game.User;
        return user.IsDoneSupplementalTutorial(SupplementalTutorialModel.Categories.BalloonTap);
    }
}
