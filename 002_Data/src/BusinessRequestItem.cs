/*
 * Shows one business request as a tappable grid cell and keeps its countdown and state badge
 * current. Initialize stores the owning business and the request, creates one RemainingTime widget
 * under remainingTimePos, and then calls UpdateView. UpdateView decides whether the button is
 * enabled, which parts are visible, and whether a countdown runs. When a countdown ends, or a
 * crystal-paid finish or ready call succeeds, OnComplete redraws the item and notifies the owner
 * through onComplete. BusinessRequestStateObjects is serialized inside the item. It swaps the
 * state label prefab when the request's state changes, and it is polled every frame while the
 * state area is shown.
 */
using UnityEngine;
using System;

public class BusinessRequestItem : MonoBehaviour
{
    /// <summary>
    /// Write-only. Assigning through it does not call UpdateView, so the view keeps showing the old
    /// request until UpdateView runs again.
    /// </summary>
    BusinessRequestModel RequestModel
    {
        set { requestModel = value; }
    }

    [SerializeField] AvatarIconView iconView;
    [SerializeField] AvatarIconView helperIconView;
    [SerializeField] UILabel businessLabel;
    [SerializeField] UILabel collaboratorLabel;
    [SerializeField] LevelStars stars;
    [SerializeField] BusinessRequestStateObjects stateObjects;
    [SerializeField] GameObject completeObj;
    [SerializeField] GameObject appointmentObj;
    [SerializeField] GameObject stateBaseObj;
    [SerializeField] GameObject starBaseObj;
    [SerializeField] GameObject starBgBaseObj;
    [SerializeField] GameObject friendObj;
    [SerializeField] GameObject disableObject;
    [SerializeField] GameObject remainingTimePos;
    [SerializeField] GameObject changingObject;
    [SerializeField] UILabel emptyLabel;
    [SerializeField] UISprite backgroundSprite;
    [SerializeField] UISprite frameSprite;

    BusinessRequestModel requestModel;
    BusinessModel business;
    public Action<BusinessRequestModel> onTapped;
    public Action onComplete;
    public Action<BusinessRequestModel> onClear;
    public Action onConflictFinish;

    RemainingCounter counter;
    RemainingTime remainingTime;

    /// <summary>
    /// An item counts as a friend item when its prefab has no changingObject assigned. Every use of
    /// changingObject below is guarded by this check.
    /// </summary>
    private bool IsFriend
    {
        get { return changingObject == null; }
    }

    /// <summary>
    /// Must run before anything else: Update, UpdateView and SetRemainingTimer dereference
    /// business, requestModel and remainingTime, which are first set here. remainTimeDepth becomes
    /// the base depth of the timer widget.
    /// </summary>
    public void Initialize(BusinessModel business, BusinessRequestModel requestModel, int remainTimeDepth)
    {
        this.business = business;
        this.requestModel = requestModel;

        GenerateRemainingTime(remainTimeDepth);
        UpdateView();
    }

    void Update()
    {
        // Runs every frame while the state area is visible. UpdateState returns early when the
        // state has not changed, so the label is rebuilt only on a change. Blinking is allowed
        // only when the viewer owns the business.
        if (stateBaseObj.activeSelf)
        {
            stateObjects.UpdateState(requestModel, business.userId == Game.User.Id);
        }
    }

    void UpdateView()
    {
        // Starts hidden. SetRemainingTimer shows it again only when both a start time and an end
        // time exist.
        remainingTime.gameObject.SetActive(false);

        var button = GetComponent<UIButton>();

        // Dispatched business viewed from a different in-game business: the button is enabled only
        // for the business owner's own assignable request. It is disabled if the in-game business
        // already has a friend request with the same non-null id. Viewed from the in-game business
        // itself, only requests that have an avatar are tappable.
        if (business.state == BusinessModel.State.Dispatched)
        {
            if (IngameController.Instance.Business.id != business.id)
            {
                button.isEnabled = business.userId == requestModel.userId && requestModel.IsAssignable;

                var exists = IngameController.Instance.Business.friendBusinessRequests.Exists(
                    r => r.id.HasValue && r.id == requestModel.id);
                if (exists)
                {
                    button.isEnabled = false;
                }
            }
            else
            {
                button.isEnabled = requestModel.Avatar != null;
            }

            disableObject.SetActive(!button.isEnabled);

        }
        else
        {
            disableObject.SetActive(false);

            // Not dispatched: new or enabled slots are tappable. A waiting slot on a non-friend
            // item starts the changing countdown and shows changingObject.
            if (requestModel.IsNew || requestModel.IsEnable)
            {
                button.isEnabled = true;
            }
            else
            {
                button.isEnabled = false;
                if (!IsFriend)
                {
                    SetRemainingTimer(true);
                    changingObject.SetActive(true);
                }
            }
        }


        if (emptyLabel != null)
        {
            emptyLabel.gameObject.SetActive(requestModel.IsNew);
        }

        // A new slot shows only emptyLabel. Everything below is skipped, so stars, labels and the
        // appointment marker keep their previous state.
        if (requestModel.IsNew)
        {
            return;
        }

        starBgBaseObj.SetActive(true);
        starBaseObj.SetActive(true);

        stars.SetSprites(requestModel.star);
        businessLabel.gameObject.SetActive(!requestModel.IsNew);
        businessLabel.text = requestModel.EvtBusinessRequest.name;
        if (requestModel.Avatar != null)
        {
            iconView.Model = requestModel.Avatar;
        }

        friendObj.SetActive(requestModel.IsDispatching);
        stateBaseObj.SetActive(requestModel.IsDispatching);

        if (requestModel.IsDispatching)
        {
            collaboratorLabel.text = Localization.Format("BusinessRequestItem.helperCount", requestModel.helperCount);
            stateObjects.UpdateState(requestModel, business.userId == Game.User.Id);
            completeObj.SetActive(requestModel.IsCompleted);
        }

        if (!IsFriend)
        {
            changingObject.SetActive(!requestModel.IsEnable);
        }

        if (backgroundSprite != null)
        {
            backgroundSprite.gameObject.SetActive(requestModel.IsEnable);
        }

        if (frameSprite != null)
        {
            frameSprite.gameObject.SetActive(requestModel.IsEnable);
        }

        // These visibility settings run after the IsDispatching ones and narrow stateBaseObj,
        // so a disabled request hides its state even while dispatching.
        businessLabel.gameObject.SetActive(requestModel.IsEnable);
        // Example: an enabled, dispatching request shows the state area; a disabled but
        // dispatching one hides it.
        stateBaseObj.SetActive(requestModel.IsEnable && requestModel.IsDispatching);
        starBaseObj.SetActive(requestModel.IsEnable);
        starBgBaseObj.SetActive(requestModel.IsEnable);

        // This never overlaps the changing countdown, which only starts when the business is not
        // Dispatched. Here SetRemainingTimer(false) uses a BusinessCounter.
        if (business.userId == Game.User.Id)
        {
            if (business.state == BusinessModel.State.Dispatched && !requestModel.IsCompleted)
            {
                SetRemainingTimer(false);
            }
        }

        // Viewing someone else's business: the appointment marker and helper icon change only if
        // one of my helpers targets this request id. Otherwise (my own business, or a completed
        // request) the marker needs an avatar and a business that is not yet dispatched, so a
        // completed request always hides it.
        if (business.userId != Game.User.Id && !requestModel.IsCompleted)
        {
            var helper = business.myHelpers.Find(h => h.friendBusinessRequestId == requestModel.id);

            if (helper != null)
            {
                appointmentObj.SetActive(requestModel.avatar != null && !requestModel.IsCompleted);
                helperIconView.Model = helper.Avatar;
            }
        }
        else
        {
            appointmentObj.SetActive(requestModel.avatar != null && business.state != BusinessModel.State.Dispatched && !requestModel.IsCompleted);
        }
    }

    /// <summary>
    /// Idempotent. Later calls keep the first widget, so the depth is applied only once.
    /// </summary>
    private void GenerateRemainingTime(int remainTimeDepth)
    {
        if (remainingTime != null)
        {
            return;
        }

        remainingTime = UIManager.Instance.GenerateUI<RemainingTime>("RemainingTimeOnUI");
        Util.Reparent(remainingTimePos, remainingTime.gameObject);
        remainingTime.BaseDepth = remainTimeDepth;
    }

    /// <summary>
    /// Stops any running counter first, so each item has one timer registered at a time.
    /// changing=true uses a plain RemainingCounter, false a BusinessCounter. While the business is
    /// dispatching, times run from the business startAt to the request endAt; otherwise from
    /// redrawAt to enableAt. If either time is missing, nothing starts and the widget stays hidden,
    /// but the new counter is still stored.
    /// </summary>
    void SetRemainingTimer(bool changing)
    {

        if (counter != null)
        {
            RemainingTimeExecuter.StopTimer(counter);
        }

        counter = changing ? new RemainingCounter() : new BusinessCounter();
        counter.OnCompleted = OnComplete;

        GameTime? start;
        GameTime? end;

        if (business.IsDispatching)
        {
            start = business.startAt;
            end = requestModel.endAt;
        }
        else
        {
            start = requestModel.redrawAt;
            end = requestModel.enableAt;
        }

        if (start.HasValue && end.HasValue)
        {
            counter.Initialize(start.Value, end.Value);
            RemainingTimeExecuter.StartTimer(counter);
            remainingTime.Initialize(counter);
            remainingTime.OnCrystalUsed = OnCrystalUsed;
            remainingTime.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Redraws before notifying, so onComplete handlers see the updated item.
    /// </summary>
    void OnComplete()
    {
        UpdateView();
        if (onComplete != null)
        {
            this.onComplete();
        }
    }

    /// <summary>
    /// Stops the counter so the executer stops driving it after this item is destroyed.
    /// </summary>
    void OnDestroy()
    {
        if (counter != null)
        {
            RemainingTimeExecuter.StopTimer(counter);
        }
    }

    /// <summary>
    /// Called by the timer widget when the player pays crystals to skip the wait. An enabled
    /// request is finished early; a waiting one is made ready. The UI stays locked until the
    /// matching callback unlocks it.
    /// </summary>
    void OnCrystalUsed(int needCrystal, Action<int, Vector3> applyMethod)
    {
        if (requestModel.IsEnable)
        {
            UIManager.Instance.Lock(UIManager.LockType.Normal);

            requestModel.Finish(business, () =>
            {
                UIManager.Instance.Unlock();

                if (applyMethod != null)
                {
                    // Unity's == treats a destroyed component as null, so the redraw is skipped if
                    // the item was destroyed while the call was pending. The summary refresh and
                    // applyMethod still run. With a null applyMethod, nothing runs after the
                    // unlock.
                    if (this != null)
                    {
                        OnComplete();
                    }

                    BusinessManager.Instance.SlideInSummaryAfterRefreshBusinessModel();
                    applyMethod(needCrystal, Vector3.zero);
                }
            }, conflictMessage =>
            {
                // On a conflict, close the crystal dialog and show the returned message. After OK,
                // hand off to onConflictFinish so the owner can reload.
                UIManager.Instance.Unlock();
                remainingTime.CloseDiamondWindow();
                var window = ConfirmWindow
                        .GenerateOK(conflictMessage);
                window.onOK = c =>
                {
                    if (onConflictFinish != null)
                    {
                        onConflictFinish();
                    }
                };
            });
        }
        else
        {
            UIManager.Instance.Lock(UIManager.LockType.Normal);
            requestModel.Ready(() =>
            {
                UIManager.Instance.Unlock();

                if (applyMethod != null)
                {
                    if (this != null)
                    {
                        OnComplete();
                    }

                    BusinessManager.Instance.SlideInSummaryAfterRefreshBusinessModel();
                    applyMethod(needCrystal, Vector3.zero);
                }
            });
        }

    }
    /// <summary>
    /// Button callbacks. Each passes the current request to the handler the owner assigned and does
    /// nothing when none is set.
    /// </summary>
    public void OnTap()
    {
        if (onTapped != null)
        {
            onTapped(requestModel);
        }

    }

    public void OnClearButton()
    {
        if (onClear != null)
        {
            onClear(requestModel);
        }
    }
}

/// <summary>
/// Stored as a field of the item. UpdateState is called on that field directly, so the changes it
/// makes to label and currentState persist between calls.
/// </summary>
[System.Serializable]
public struct BusinessRequestStateObjects
{
    public GameObject stateObject;

    public Prefab swiftObject;
    public Prefab fineObject;
    public Prefab normalObject;
    public Prefab troubleObject;
    public Prefab deathMarchObject;

    public int depth;

    BusinessStateLabel label;

    /// <summary>
    /// Null until a state has been applied. It is compared with the request's state to skip
    /// rebuilds.
    /// </summary>
    BusinessRequestModel.State? currentState;

    public void UpdateState(BusinessRequestModel request, bool animation)
    {
        var preState = request.currentState;

        // Skips only when the state is unchanged and not null. A null state passes through, clears
        // any label and builds nothing.
        if (currentState == preState && currentState != null)
        {
            return;
        }

        // Destroys the previous label before building a new one. A state outside the five cases
        // leaves the area empty.
        if (label != null)
        {
            GameObject.Destroy(label.gameObject);
            label = null;
        }

        GameObject labelObj = null;

        switch (preState)
        {
            case BusinessRequestModel.State.DeathMarch:
                labelObj = Util.InstantiateTo(stateObject, deathMarchObject);
                break;
            case BusinessRequestModel.State.Trouble:
                labelObj = Util.InstantiateTo(stateObject, troubleObject);
                break;
            case BusinessRequestModel.State.Normal:
                labelObj = Util.InstantiateTo(stateObject, normalObject);
                break;
            case BusinessRequestModel.State.Fine:
                labelObj = Util.InstantiateTo(stateObject, fineObject);
                break;
            case BusinessRequestModel.State.Swift:
                labelObj = Util.InstantiateTo(stateObject, swiftObject);
                break;
            default:
                break;
        }

        if (labelObj != null)
        {
            labelObj.name = "CurrentState";
            labelObj.SetActive(true);
            label = labelObj.GetComponent<BusinessStateLabel>();
            label.SetDepth(depth);

            // animation is true only for the viewer's own business.
            if (animation)
            {
                UpdateAnimation(request);
            }
        }

        currentState = preState;
    }

    private void UpdateAnimation(BusinessRequestModel request)
    {

        // Blinks when BusinessStorage reports a change since the request was last recorded.
        // Recording it here means a later check no longer reports the change.
        if (BusinessStorage.IsUpdated(request))
        {
            BusinessStorage.Record(request);
            label.Blink(true);
        }
        else
        {
            label.Blink(false);
        }
    }
}
