/*
 * Wraps one Animator together with its default field controller and a cut-in controller. A play
 * request made while the animator's object is inactive is held and replayed on the next SetActive
 * call. Assigning a controller discards any held request. The end and loop queries read layer 0's
 * current state.
 */
using UnityEngine;

[System.Serializable]
public class AvatarAnimationSet
{
	[SerializeField]
	private Animator animator;
	[SerializeField]
	private RuntimeAnimatorController fieldAnimController;
	[SerializeField]
	private RuntimeAnimatorController cutinAnimController;
	
	/// <summary>
	/// Holds only the latest request, so later requests made while inactive overwrite earlier ones.
	/// </summary>
	private AnimationRequest? pendingRequest;
	
	public bool IsEnabled {
		get { return animator.gameObject.activeInHierarchy; }
	}

	public void SetActive(bool active)
	{
		animator.gameObject.SetActive(active);
		if(pendingRequest.HasValue)
		{
			ChangeAnimation(pendingRequest.Value);
			pendingRequest = null;
		}
	}
	
	public void ChangeAnimation(AnimationRequest request)
	{
		if(IsEnabled)
		{
			animator.Play(request.name);
		}
		else
		{
			pendingRequest = request;
		}
	}
	
	public void ChangeCutinAnimation(CutinType cutinType, int assignNumber)
	{
		// The cut-in controller is assigned first so that the parameters and trigger below are set
		// on it; the cut-in type goes in as its integer value.
		animator.runtimeAnimatorController = cutinAnimController;
		animator.SetInteger("ActionType", (int)cutinType);
		animator.SetInteger("ActionVariation", assignNumber);
		animator.SetTrigger("StartTrigger");
	}
	
	public bool IsPlayEnd {
		get {
			// A looping state never reports an end. For a non-looping state, normalizedTime 1.3
			// truncates to 1, which counts as finished.
			if(animator.GetCurrentAnimatorStateInfo(0).loop)
			{
				return false;
			}
			return CountOfPlayLoop > 0;
		}
	}
	
	public int CountOfPlayLoop {
		get {
			// normalizedTime grows by 1 for each completed pass of the state, so truncating gives
			// the number of passes; for example, 2.7 gives 2.
			return (int)animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
		}
	}
	
	public void ChangeAnimatorController(RuntimeAnimatorController controller)
	{
		animator.runtimeAnimatorController = controller;
		pendingRequest = null;
	}
	public void ChangeAnimatorController(DynamicAnimatorOverrider overrider)
	{
		// Hands the controller currently on the animator to the overrider, so the result depends
		// on which controller was assigned before.
		AnimatorOverrideController controller = overrider.Generate(animator.runtimeAnimatorController);
		ChangeAnimatorController(controller);
	}
	public void ResetAnimator()
	{
		ChangeAnimatorController(fieldAnimController);
	}
}
