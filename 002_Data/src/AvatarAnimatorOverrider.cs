/*
 * Supplies the three working clips to the base class's override logic under the keys working00,
 * working01 and working02.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AvatarAnimatorOverrider : DynamicAnimatorOverrider
{
    public AnimationClip working00;
    public AnimationClip working01;
    public AnimationClip working02;

    private Dictionary<string, AnimationClip> clips;

    private void CreateDictionary()
    {
        clips = new Dictionary<string, AnimationClip>()
        {
            { "working00", working00 },
            { "working01", working01 },
            { "working02", working02 },
        };
    }

    public override Dictionary<string, AnimationClip> Clips
    {
        get
        {
            // The dictionary is built on the first read of Clips, from whatever the fields hold
            // then. A null clip stays in the dictionary, but Generate skips it.
            if (clips == null) CreateDictionary();
            return clips;
        }

        set
        {
            clips = value;
        }
    }
}
