/*
 * Train that leaves the station for a business dispatch and returns, tracked by an action state of
 * Idle at the station, Leave, Wait while away, and Come. Initialize picks the starting animation
 * from the BusinessModel, places MVP trophies for a completed business and starts a return
 * countdown when no starts remain. Leaving waits for the avatars to reach the train, and the
 * arrival callbacks OnArrivedRoyalCity and OnArrivedStation set the state, complete the business
 * and may start the next leave. Coroutines poll actionState until a target is reached and then
 * have BusinessManager slide in the summary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Train : FieldObject
{
    public enum ActionStateType
    {
        Idle, Leave, Wait, Come
    }

    [SerializeField] Transform entrancePos;
    [SerializeField] Transform[] paths;
	[SerializeField] Transform endPos;
	[SerializeField] ProductPosition productPosition;
    [SerializeField] GameObject shinningEffect;

    public System.Action onBusinessFinish;
    Animator trainAnimator;
    ActionStateType actionState;
    List<MvpTrophy> mvpTrophies = new List<MvpTrophy>();
    bool willBeComing;

    public System.Action<bool> OnTapped;

    public Vector3 EntrancePos
    {
        get
        {
            return entrancePos.position;
        }
    }

    public Vector3 WaitPos
    {
        get
        {
            // The last path point is the waiting position.
            return Paths[Paths.Length - 1].position;
        }
    }

    public Transform[] Paths
    {
        get
        {
            return paths;
        }
    }

	public Transform EndPos {
		get { return endPos; }
	}

	public List<MvpTrophy> MvpTrophies {
		get { return mvpTrophies; }
	}

    /// <summary>
    /// True while WaitLeave is polling for the avatars to arrive.
    /// </summary>
    public bool IsWaitStaring { get; private set; }
    public bool IsComing { get { return actionState == ActionStateType.Come; } }
    public bool IsIdling { get { return actionState == ActionStateType.Idle; } }

    public void Shine(bool shine)
    {
        shinningEffect.SetActive(shine);
    }

    public void Initialize(BusinessModel business)
    {
        PutTrain(business);
        // Trophies are placed only at home and only for a completed business.
        if (SceneContext.IsHome && business.state == BusinessModel.State.Completed) {
            foreach (var helper in business.myHelpers){
                PutTrophy(helper);
            }
        }
        if (0 >= business.RemainStartCount) {
            if (BusinessModel.State.Finished == business.state || BusinessModel.State.Completed == business.state) {
                CreateReturnCounter(business);
            }
        }
    }

    private void PutTrain(BusinessModel business) {
        trainAnimator = GetComponent<Animator>();
        // A dispatched business, no starts left or an inactive event each put the train away in
        // Wait; otherwise it idles at the station.
        if (BusinessModel.State.Dispatched == business.state || 0 >= business.RemainStartCount || !EvtBusiness.Current.IsActive) {
            trainAnimator.Play("Wait");
            actionState = ActionStateType.Wait;
        } else {
            trainAnimator.Play("Idle");
            actionState = ActionStateType.Idle;
        }
    }

    public override void OnTap(bool isHome){
        base.OnTap(isHome);
        if (OnTapped != null) {
            OnTapped(isHome);
        }
    }

	void ExecuteAction(ActionStateType type)
	{
		// Only Wait to Come and Idle to Leave fire animator triggers; any other pairing only
		// records the new state.
		if (actionState == ActionStateType.Wait && type == ActionStateType.Come)
		{
			trainAnimator.SetTrigger("Come");
		}
		else if (actionState == ActionStateType.Idle && type == ActionStateType.Leave)
		{
			trainAnimator.SetTrigger("Leave");
		}
		actionState = type;
	}

    public void OnLeaveStart()
    {
        StartCoroutine(WaitLeave());
    }

    private IEnumerator WaitLeave()
    {
        IsWaitStaring = true;
        // Polls every frame until BusinessManager reports the avatars have reached the train.
        while (!BusinessManager.Instance.IsAvatarArrivedToTrain())
        {
            yield return null;
        }
        IsWaitStaring = false;

        ExecuteAction(ActionStateType.Leave);
        // The summary appears once the train reaches Wait, which OnArrivedRoyalCity sets.
        StartCoroutine(ShowSummaryAfterAnimationChangRoutine(ActionStateType.Wait));
    }

    public void ComeBack()
    {
        // Called before the train is away, the request is remembered: from Leave, ExecuteAction
        // only sets Come, then OnArrivedRoyalCity sets Wait, sees the flag and fires the Come
        // trigger.
        if(actionState != ActionStateType.Wait) {
            willBeComing = true;
        }
		ExecuteAction(ActionStateType.Come);
        StartCoroutine(ShowSummaryAfterAnimationChangRoutine(ActionStateType.Idle));
    }

    private IEnumerator ShowSummaryAfterAnimationChangRoutine(ActionStateType targetType) {
        // Checked once per second, so the summary can appear up to a second after the state
        // changes.
        while (actionState != targetType) {
            yield return new WaitForSeconds(1f);
        }
        BusinessManager.Instance.SlideInSummaryAfterRefreshBusinessModel();
    }

    void PutTrophy(BusinessRequestHelperModel helper)
    {
        // Received helpers, helpers with no trophy and helpers that already have a trophy are
        // skipped.
        bool exists = mvpTrophies.Exists(r => r.Model.Equals(helper));
        if (helper.received || helper.trophy == BusinessRequestHelperModel.Trophy.Nothing || exists)
        {
            return;
        }

        MvpTrophy trophy = new MvpTrophy();
        // Each trophy takes a free production point from productPosition.
        GameObject point = productPosition.GetEmptyProductionPoint();
        trophy.Initialize(helper, point, this, CollectTrophy);

        mvpTrophies.Add(trophy);
    }

    void CollectTrophy(MvpTrophy trophy)
    {
        mvpTrophies.Remove(trophy);

        // onBusinessFinish fires when no remaining trophy has an unreceived model, which includes
        // the list becoming empty after the last one is collected.
        if (!mvpTrophies.Exists(mt => !mt.Model.received))
        {
            if(onBusinessFinish != null) {
                onBusinessFinish();
            }
        }
    }

    RemainingCounter returnCounter;

    void CreateReturnCounter(BusinessModel business)
    {
        // Any earlier countdown is stopped first so only one timer runs.
        if (returnCounter != null)
        {
            RemainingTimeExecuter.StopTimer(returnCounter);
        }

        if (!EvtBusiness.Current.IsActive)
        {
            return;
        }

        returnCounter = new RemainingCounter();
        returnCounter.OnCompleted = () => {
            if (EvtBusiness.Current.IsActive) {
                ReturnUnmannedTrain();
            }
        };

        // Counts from now to business.ResetedAt; on completion the train returns only if the event
        // is still active.
        returnCounter.Initialize(GameTime.Now, business.ResetedAt);
        RemainingTimeExecuter.StartTimer(returnCounter);
    }

    void ReturnUnmannedTrain()
    {
        if (returnCounter == null)
        {
            return;
        }

        // Only a train that is away in Wait can return unmanned.
        if (actionState != ActionStateType.Wait)
        {
            return;
        }

        // Needed because this is also called from the arrival and force paths, which may run
        // before the timer has completed.
        if(returnCounter.IsCompleted())
        {
            ExecuteAction(ActionStateType.Come);
            returnCounter = null;
        }
    }

    public void ForceReturnUnmannedTrain()
    {
        // The completion callback is cleared first, so the return below runs from here rather than
        // from the timer.
        returnCounter.OnCompleted = null;
        returnCounter.ExecuteShortenTime();
        ReturnUnmannedTrain();
    }

	public void OnArrivedRoyalCity()
	{
        // Arrival at the far end always sets Wait before any queued return is handled.
        actionState = ActionStateType.Wait;

        if(willBeComing) {
            willBeComing = false;
            ExecuteAction(ActionStateType.Come);
        }

        if (EvtBusiness.Current.IsActive)
        {
            ReturnUnmannedTrain();
        }
	}

    public void OnArrivedStation()
    {
        actionState = ActionStateType.Idle;

        BusinessModel business = IngameController.Instance.Business;
        if (BusinessModel.State.Dispatched == business.state)
        {
            // Avatars are copied before unlinking, since the list is still needed to see when they
            // have walked away.
            var returners = new List<AvatarControl>(BusinessManager.Instance.Controls);
            BusinessManager.Instance.UnlinkAllAvatars();
            Complete(business);

            // With no starts left, a return countdown starts and the train leaves again once no
            // layout edit is active and no returner is within 3 units of EndPos.
            if (business.RemainStartCount <= 0)
            {
                CreateReturnCounter(business);
                StartCoroutine(WaitLeaveStation(returners));
            }
        }
    }

    private IEnumerator WaitLeaveStation(List<AvatarControl> returners)
    {
        while (IngameController.Layout.EditTarget != null)
        {
            yield return null;
        }

        while (returners.Any(r => IsWaitAvatar(r)))
        {
            yield return null;
        }

        OnLeaveStart();
    }

    private bool IsWaitAvatar(AvatarControl control)
    {
        // Unity's null check also treats destroyed controls as not waiting.
        if (control == null) return false;
		if(control.gameObject == null) return false;

        // Example: an avatar 2.5 units from EndPos still blocks leaving; one at 3.0 does not.
        return Vector2.Distance(control.Position, EndPos.position) < 3f;
    }

    private void Complete(BusinessModel business)
    {
        // Come marks the pending completion request, so IsComing is true until Done sets Idle.
        actionState = ActionStateType.Come;
        business.Complete().Done(m => {
            actionState = ActionStateType.Idle;
            willBeComing = false;

            List<BusinessRequestHelperModel> helpers = m.myHelpers;
            // Without helpers the business finishes at once; otherwise a trophy is placed per
            // helper.
            if (null == helpers || 0 == helpers.Count){
                business.Finish();
            }
            else{
                foreach (var helper in helpers) {
                    PutTrophy(helper);
                }
            }
        });
    }
}
