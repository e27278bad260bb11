/*
 * Builds an AnimatorOverrideController that swaps clips by name. Each non-null entry in the
 * subclass's Clips replaces every original clip whose name contains "@" followed by the entry's
 * key. Override puts the generated controller on an Animator. Dispose drops the dictionary
 * reference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class DynamicAnimatorOverrider : IDisposable
{
	public DynamicAnimatorOverrider()
	{
	}

	public virtual Dictionary<string, AnimationClip> Clips
	{
		set; get;
	}

    public AnimatorOverrideController Generate(RuntimeAnimatorController controller)
    {
        var overrideController = new AnimatorOverrideController();
        overrideController.runtimeAnimatorController = controller;

        // アニメーション用のディクショナリを作成.
        AnimationClipPair[] clips = overrideController.clips;

        // アニメーションを上書き.
        foreach (var pair in Clips)
        {
            AnimationClip clip = pair.Value;
            if (clip == null) continue;

            foreach (var item in clips)
            {
                // This is a substring test, so key working01 matches "avatar@working01". A key of
                // working0 would also match @working00 and @working01.
                if (item.originalClip.name.Contains("@" + pair.Key))
                {
                    item.overrideClip = clip;
                }
            }
        }

        // Writing the array back applies the changed pairs to the controller.
        overrideController.clips = clips;

        return overrideController;
    }

    public void Override(Animator animator)
    {
        animator.runtimeAnimatorController = (RuntimeAnimatorController)Generate(animator.runtimeAnimatorController);
    }

    public void Dispose()
    {
        if (Clips == null) return;
        Clips = null;
    }
}
