/*
 * Shows a small summary of the current business run and refreshes it every frame while shown.
 * ActiveSummary starts an every-frame UniRx subscription that calls UpdateView. UpdateView reads
 * the business state and turns on exactly one of three panels: waiting, dispatching (with helper
 * count and time left) or return train. DeactiveSummary plays the slide tween, then after
 * tweenDuration hides the object and ends the subscription. OnClicked sends the camera to the
 * train, with input locked until the camera callback runs.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;

public class BusinessSummaryView : BaseUI
{
    [SerializeField]
    GameObject waitingPanel;

    [SerializeField]
	BusinessSummaryPanel dispatchingPanel;
    
    [SerializeField]
	GameObject returnTrainPanel;

    [SerializeField]
	float tweenMoveX = -230f;

    [SerializeField]
	float tweenDuration = 0.2f;

    [SerializeField]
	TweenPosition tweenPositionObject;

    IDisposable disposable;

    TweenPosition tweenPosition;

    /// <summary>
    /// True while the per-frame subscription exists; it says nothing about whether the GameObject
    /// is active.
    /// </summary>
    public bool IsActive 
    {
        get { return disposable != null; }
    }

    public override void Awake()
	{
		base.Awake ();

        SyncStateOnEnable = true;

        // Cached here; SlideOutSummary and SlideInSummary return early if it is null.
        tweenPosition = tweenPositionObject.GetComponent<TweenPosition>();
	}

    public void ActiveSummary()
    {
        gameObject.SetActive(true);

        // A repeated call only reactivates the object, so subscriptions never stack. AddTo ties
        // the subscription to this component's lifetime.
        if(disposable != null) { return; }

        disposable = Observable.EveryGameObjectUpdate()
                                .Subscribe(_ => { UpdateView(); } ).AddTo(this);
    }

    public void DeactiveSummary()
    {
        SlideOutSummary ();

        // The hide waits tweenDuration seconds (0.2 by default) so the slide tween can play first;
        // until then the subscription stays alive and UpdateView keeps running.
        Observable.ReturnUnit ()
                    .Delay (TimeSpan.FromSeconds (tweenDuration))
	                .First ()
	                .Subscribe (_ => {
                        gameObject.SetActive(false);

                        // Updateを止める
                        if(disposable != null)
                        {
                            disposable.Dispose();
                            disposable = null;
                        }
                    })
                        .AddTo (this);
    }

    public void UpdateView()
    {
        var state = BusinessManager.Instance.Business.state;

        switch(state)
        {
            case BusinessModel.State.Ready:
            case BusinessModel.State.Completed:
            case BusinessModel.State.Finished:
                // Ready, Completed and Finished share one rule: a remaining start count above zero
                // shows the waiting panel, and zero shows the return-train panel. States not
                // listed leave the panels as they were.
                bool dispatched = BusinessManager.Instance.Business.RemainStartCount > 0;
                if(dispatched)
                {
                    UpdateViewAsWaiting();
                }
                else
                {
                    UpdateViewAsReturnTrain();
                }
                break;
            case BusinessModel.State.Dispatched:
                UpdateViewAsDispatching(BusinessManager.Instance.Business);
                break;
        }
    }

    void UpdateViewAsWaiting()
    {
        waitingPanel.gameObject.SetActive(true);
	    dispatchingPanel.gameObject.SetActive(false);
	    returnTrainPanel.gameObject.SetActive(false);
    }

    void UpdateViewAsDispatching(BusinessModel model)
    {
        waitingPanel.gameObject.SetActive(false);
	    dispatchingPanel.gameObject.SetActive(true);
	    returnTrainPanel.gameObject.SetActive(false);

        // Total helpers across every request; an empty request list gives 0.
        int helpCount = model.businessRequests.Sum(n => n.helperCount);

        dispatchingPanel.HelpCount = helpCount;

        int time = GameTimeHelper.SubtractSeconds(model.endAt.GetValueOrDefault(), GameTime.Now);
        // Seconds left until endAt, displayed clamped at zero: 5 seconds past the end gives -5,
        // shown as 0, while UpdateSummaryState receives the unclamped -5.
        dispatchingPanel.Time = (time <= 0 ? 0 : time);

        dispatchingPanel.UpdateSummaryState(time);
    }

    void UpdateViewAsReturnTrain()
    {
        waitingPanel.gameObject.SetActive(false);
	    dispatchingPanel.gameObject.SetActive(false);
	    returnTrainPanel.gameObject.SetActive(true);
    }

    public void SlideOutSummary()
    {
        if(tweenPosition == null) { return; }

        tweenPosition.from.x = tweenMoveX;
        tweenPosition.to.x = 0.0f;

        TweenPosition.Begin(tweenPosition.gameObject, tweenDuration, tweenPosition.from);
    }

    public void SlideInSummary()
    {
        if(tweenPosition == null) { return; }

        tweenPosition.from.x = 0.0f;
        tweenPosition.to.x = tweenMoveX;

        TweenPosition.Begin(tweenPosition.gameObject, tweenDuration, tweenPosition.from);
    }

    public void OnClicked()
    {
        // Input stays locked until the callback below returns the camera to normal drag mode.
        IngameController.Instance.LockInput();

        SingletonBehaviour<IngameCamera>.Instance.ToFollowCamera((FollowCamera.Target)FarmRoot.FixedObjects.GetTrain().transform,
        () => {
            SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera(NormalCamera.Mode.Drag, true);

            IngameController.Instance.UnlockInput();
        });
    }
}
