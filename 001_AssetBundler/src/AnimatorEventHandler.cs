using System;
using UnityEngine;

/// <summary>
/// Watches the Animator on its object and reports each change of the current state of the base
/// layer as OnStateChanged(previous, current). The first state seen after start or Reset counts as
/// a change. Nothing is reported while the Animator is disabled.
/// </summary>
public class AnimatorEventHandler : MonoBehaviour
{
	public Action<AnimatorStateInfo, AnimatorStateInfo> OnStateChanged;

	private Animator animator;
	private AnimatorStateInfo previousState;
	private bool hasPreviousState;

	/// <summary>
	/// Forgets the state seen last, so the current state is reported again.
	/// </summary>
	public void Reset()
	{
		hasPreviousState = false;
	}

	void Update()
	{
		if (animator == null)
		{
			animator = GetComponent<Animator>();
		}
		if (animator == null || !animator.enabled)
		{
			return;
		}

		var currentState = animator.GetCurrentAnimatorStateInfo(0);
		if (hasPreviousState && currentState.fullPathHash == previousState.fullPathHash)
		{
			return;
		}

		var prev = previousState;
		previousState = currentState;
		hasPreviousState = true;
		if (OnStateChanged != null)
		{
			OnStateChanged(prev, currentState);
		}
	}
}
