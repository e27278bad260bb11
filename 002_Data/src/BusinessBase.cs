/*
 * Shared base for business-event field objects. A tap goes to CallOnSituation with the business
 * event's times when an event exists, or to OnTapInNotExistEvent otherwise. The ShowWindow
 * override runs during the event period. After the end it runs only on the home field for players
 * who finished both business tutorials. InsertTutorial chains the Business and
 * BusinessFriendSupport tutorials, then turns off the train's shine before running the callback.
 */
using System;

public abstract class BusinessBase : EventObjectBase
{
    public Action<bool> OnTapped;

    public override void OnTap(bool isHome)
    {
        base.OnTap(isHome);
        if (EvtBusiness.Exist)
        {
            this.OnTappedEvent(isHome);
        }
        else
        {
            this.OnTapInNotExistEvent(isHome);
        }
    }

    protected void OnTappedEvent(bool isHome)
    {
        var current = EvtBusiness.Current;
        this.CallOnSituation(isHome, current.startAt, current.endAt, current.displayUntil);
    }

    protected void InsertTutorial(Action callback)
    {
        SingletonBehaviour<TutorialManager>.Instance.Insert(
            SupplementalTutorialModel.Categories.Business,
            () =>
            {
                // The second tutorial is inserted only from the first one's callback, so the two
                // always run in this order.
                SingletonBehaviour<TutorialManager>.Instance.Insert(
                    SupplementalTutorialModel.Categories.BusinessFriendSupport,
                    () =>
                    {
                        var train = FarmRoot.FixedObjects.GetTrain();
                        if (train != null)
                        {
                            train.Shine(false);
                        }
                        // Runs after both tutorial steps, with the train's shine already cleared.
                        callback.Invoke();
                    },
                    true);
            },
            true
        );
    }

    protected bool CanParticipate()
    {
        var user = Game.User;
        // Both tutorials must be done; this gates the after-end window here and the train shine in
        // Station.
        return user.IsDoneSupplementalTutorial(SupplementalTutorialModel.Categories.Business) &&
               user.IsDoneSupplementalTutorial(SupplementalTutorialModel.Categories.BusinessFriendSupport);
    }

    protected virtual void OnTapInNotExistEvent(bool isHome)
    {
    }

    protected override void OnTapAfterStartAt(bool isHome)
    {
        this.ShowWindow();
    }

    protected override void OnTapInAfterEndAt(bool isHome)
    {
        if (isHome && this.CanParticipate())
        {
            this.ShowWindow();
        }
        else
        {
            this.NoticeFieldMessage(Localization.Get("Business.EventEnd"));
        }
    }

    protected virtual void ShowWindow()
    {
    }
}//end BusinessBase
