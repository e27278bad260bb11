/*
 * Forces one avatar to retire. The retire cut-in plays and the server retire request runs inside
 * its callback, with rank points added on success. The avatar-retire supplemental tutorial is then
 * inserted and awaited.
 */
using System.Collections;
using UniRx;
using UnityEngine;

public class SequenceForceRetire : SequenceBase
{
    private AvatarModel retireAvatar;

    public void SetParameters(AvatarModel avatar)
    {
        retireAvatar = avatar;
    }

    protected override IEnumerator Flow()
    {
        // リタイアを実行.
        yield return PlayForceRetireCutin();

        // リタイアしたチュートリアルを再生.
        yield return SupplementTutorialForceRetire();
    }

    private IEnumerator PlayForceRetireCutin()
    {
        bool finish = false;
        // The server retire call runs inside the cut-in callback, so rank points arrive only after
        // both succeed; a failed request ends the wait without rank points.
        SingletonBehaviour<AvatarManager>.Instance.Retire(retireAvatar, true, working =>
        {
            // The request holds a normal UI lock while pending, and its subscription is added to
            // this sequence.
            retireAvatar.Retire()
             .WithLock(UIManager.LockType.Normal)
             .Fail(_ => finish = true)
             .Done(increaseRankPoint =>
             {
                 IngameController.Instance.AddRankPoint(increaseRankPoint, Vector3.zero, IconLauncher.Type.Homing);
                 finish = true;
             }).AddTo(this);
        });
        while (!finish)
        {
            yield return null;
        }
    }

    private IEnumerator SupplementTutorialForceRetire()
    {
        bool finish = false;
        // Runs only after the cut-in wait ends, whether the request succeeded or failed.
        SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.AvatarRetire, () => finish = true);
        while (!finish)
        {
            yield return null;
        }
    }
}
