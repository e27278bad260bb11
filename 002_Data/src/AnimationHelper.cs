/*
 * Resets Animators by detaching and reattaching their runtime controller and then disabling them;
 * the list overload applies the same reset to every entry in order.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationHelper
{
    public static void ResetAnime(Animator animator)
    {
        var ac = animator.runtimeAnimatorController;
        animator.runtimeAnimatorController = null;
        animator.runtimeAnimatorController = ac;
        animator.enabled = false;
    }
    
    public static void ResetAnimes(List<Animator> animators)
    {
        foreach (var animator in animators)
        {
            ResetAnime(animator);
        }
    }
}
