/*
 * Plays an "On" or "Off" animation on request and stops when it settles. Reaching "Shown" disables
 * the animator, and reaching "Hidden" deactivates the whole object. Awake disables the animator so
 * nothing plays before a Play method.
 */
using UnityEngine;

public class LookingPartnerIcon : MonoBehaviour
{
	[SerializeField]
	private Animator animator = null;
	[SerializeField]
	private AnimatorEventHandler animatorEventHandler = null;

	private void Awake()
	{
		animatorEventHandler.OnStateChanged = (oldState, currentState) =>
		{
			if(currentState.IsName("Hidden"))
			{
				gameObject.SetActive(false);
			}
			else if(currentState.IsName("Shown"))
			{
				animator.enabled = false;
			}
		};
		animator.enabled = false;
	}

	public void PlayEnableAnimation()
	{
		gameObject.SetActive(true);
		animator.enabled = true;
		animator.Play("On");
	}

	public void PlayDisableAnimation()
	{
		gameObject.SetActive(true);
		animator.enabled = true;
		animator.Play("Off");
	}
}
