/*
 * Drives two animation sets for one avatar, one for the front view and one for the back. Every
 * play, controller or cut-in request goes to both sets, while IsFront decides which set's object
 * is active. The end and loop queries look only at sets that are active, so a hidden set cannot
 * hold back or inflate the result. Call Setup once before use so that exactly one set is shown.
 */
using UnityEngine;

public class AvatarAnimationControl : MonoBehaviour
{
	[SerializeField]
	private AvatarAnimationSet front;
	[SerializeField]
	private AvatarAnimationSet back;

	private bool isFront;
	public bool IsFront {
		get { return isFront; }
		// The objects are toggled only on a real change. Because isFront starts false, Setup's
		// assignment of true does activate front and deactivate back.
		set {
			if(isFront != value)
			{
				front.SetActive(value);
				back.SetActive(!value);
			}
			isFront = value;
		}
	}

	public void Setup()
	{
		IsFront = true;
	}
	
	public void ChangeAnimation(AnimationRequest request)
	{
		front.ChangeAnimation(request);
		back.ChangeAnimation(request);
	}

	public void ChangeAnimatorController(AvatarAnimation animation)
	{
		front.ChangeAnimatorController(animation.front);
		back.ChangeAnimatorController(animation.back);
	}
	public void ChangeAnimatorController(DynamicAvatarAnimation animation)
	{
		front.ChangeAnimatorController(animation.front);
		back.ChangeAnimatorController(animation.back);
	}
	public void ResetAnimator()
	{
		front.ResetAnimator();
		back.ResetAnimator();
	}
	public void ChangeCutinAnimation(CutinType cutinType, int assignNumber)
	{
		front.ChangeCutinAnimation(cutinType, assignNumber);
		back.ChangeCutinAnimation(cutinType, assignNumber);
	}

	public bool IsPlayEnd {
		get {
			// Starts true, so when neither set is enabled the animation counts as ended.
			bool end = true;
			
			if(front.IsEnabled)
			{
				end = end && front.IsPlayEnd;
			}
			
			if(back.IsEnabled)
			{
				end = end && back.IsPlayEnd;
			}
			
			return end;
		}
	}

	public int CountOfPlayLoop {
		get {
			// Takes the larger loop count when both sets are enabled, and stays 0 when neither is.
			int countOfPlayLoop = 0;
			
			if(front.IsEnabled)
			{
				countOfPlayLoop = front.CountOfPlayLoop;
			}
			
			if(back.IsEnabled)
			{
				countOfPlayLoop = Mathf.Max(countOfPlayLoop, back.CountOfPlayLoop);
			}
			
			return countOfPlayLoop;
		}
	}
}
