/*
 * Plays the marry-into cut-in for the target avatar via AvatarManager. The stored rank points are
 * added once the cut-in's callback has fired.
 */
using System.Collections;
using UnityEngine;

public class SequenceMarry : SequenceBase
{
    protected AvatarModel toAvatar;
    protected int rankPoint;

    /// <summary>
    /// Non-virtual; subclasses call it from their own Initialize overloads.
    /// </summary>
    public void Initialize(AvatarModel to, int rankPoint)
    {
        toAvatar = to;
        this.rankPoint = rankPoint;
    }

    protected override IEnumerator Flow()
    {
        yield return PlayMarryCutin();
        IngameController.Instance.AddRankPoint(rankPoint, Vector3.zero, IconLauncher.Type.Homing);
    }

    protected IEnumerator PlayMarryCutin()
    {
        bool finish = false;
        SingletonBehaviour<AvatarManager>.Instance.MarryInto(toAvatar, () => { finish = true; });
        while (!finish)
        {
            yield return null;
        }
    }
}
