/*
 * Plays the adopted-child cut-in for one avatar through AvatarManager, polling once per frame
 * until the manager's completion callback fires.
 */
using System.Collections;
using UnityEngine;

public class SequenceAdoptedChild : SequenceBase
{
    private AvatarModel adoptedAvatar;

    public void SetParameters(AvatarModel avatar)
    {
        this.adoptedAvatar = avatar;
    }

    protected override IEnumerator Flow()
    {
        yield return PlayAdoptedChildCutin();
    }
    
    private IEnumerator PlayAdoptedChildCutin()
    {
        bool finish = false;
        SingletonBehaviour<AvatarManager>.Instance.AdoptedChild(adoptedAvatar, () => finish = true);
        while (!finish)
        {
            yield return null;
        }
    }
}
