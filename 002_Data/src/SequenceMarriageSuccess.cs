/*
 * Base marriage-success sequence. It plays the proposal-success cut-in for both avatars, then the
 * spouse-receiving cut-in through AvatarManager, and adds the stored rank points only after both.
 * Subclasses reuse these fields and cut-ins while reordering or extending Flow.
 */
using System.Collections;
using UnityEngine;

public class SequenceMarriageSuccess : SequenceBase
{
    protected AvatarModel fromAvatar;
    protected AvatarModel toAvatar;
    protected int rankPoint;

    /// <summary>
    /// Virtual so a subclass can reinterpret the third argument, as the tutorial sequence does with
    /// an NPC index.
    /// </summary>
    public virtual void Initialize(AvatarModel from, AvatarModel to, int rankPoint)
    {
        fromAvatar = from;
        toAvatar = to;
        this.rankPoint = rankPoint;
    }

    protected override IEnumerator Flow()
    {
        yield return PlaySuccessCutin();
        yield return PlayMarriageCutin();

        IngameController.Instance.AddRankPoint(rankPoint, Vector3.zero, IconLauncher.Type.Homing);
    }

    protected IEnumerator PlaySuccessCutin()
    {
        bool finish = false;
        var cutin = SingletonBehaviour<UIManager>.Instance.PresentUI<CutinAvatarWindow>("CutinProposeSuccess", null);
        cutin.Initialize(CutinType.ProposeSuccess, fromAvatar, toAvatar);
        cutin.onWindowClose = () => finish = true;
        while (!finish)
        {
            yield return null;
        }
    }

    protected virtual IEnumerator PlayMarriageCutin()
    {
        bool finish = false;
        SingletonBehaviour<AvatarManager>.Instance.ReceiveSpouse(fromAvatar, toAvatar, () => finish = true);
        while (!finish)
        {
            yield return null;
        }
    }
}
