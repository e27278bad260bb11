using System.Collections;
using UniRx;
using UnityEngine;

public class SequenceRetire : SequenceBase
{
    AvatarModel retireAvatar;
    

    public void SetParameters(AvatarModel avatar)
    {
        retireAvatar = avatar;
    }
    

    protected override IEnumerator Flow()
    {
        yield return PlayRetireCutin();
    }


    /// <summary>
    /// Runs the retire step in the AvatarManager, then the server retire call, and waits until the
    /// rank points are granted or the call fails.
    /// </summary>
    IEnumerator PlayRetireCutin()
    {
        bool finish = false;

        SingletonBehaviour<AvatarManager>.Instance.Retire(retireAvatar, false, working =>
        {
            retireAvatar
                .Retire()
                .WithLock(UIManager.LockType.Normal)
                .Fail(_ => finish = true)
                .Done(increaseRankPoint =>
                {
                    IngameController.Instance.AddRankPoint(increaseRankPoint, Vector3.zero, IconLauncher.Type.Homing);
                    finish = true;
                })
                .AddTo(this);
        });

        while (!finish) { yield return null; }
    }
}
