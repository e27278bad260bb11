/*
 * Helpers that jump an Animator to the end of a named state, after deactivating any given objects,
 * and that report whether a layer's current state has reached its end by normalized time.
 */
using UnityEngine;

public class AnimationUtil 
{
	public static void SkipToLastKeyFrame(Animator animator, GameObject[] disableObjs = null, string stateName = "InitialState")
	{
		if (animator == null)
			return;

		if (disableObjs != null && disableObjs.Length > 0)
		{
			foreach (var obj in disableObjs)
			{
				obj.SetActive(false);
			}	
		}
		
		animator.Play(stateName, -1, 1.0f);
	}

	public static bool IsPlayCompleted(Animator animator, int layerIndex = 0)
	{
		if (animator == null)
			return false;

		return animator.GetCurrentAnimatorStateInfo(layerIndex).normalizedTime >= 1.0f;
	}
}
