/*
 * Location-matching marriage success. After the success and marriage cut-ins, it yields a
 * location-matching ticket sequence when a ticket can be earned. It counts the achievement on the
 * first match and adds rank points last.
 */
using System.Collections;
using UnityEngine;

public class SequenceLocationMarriageSuccess : SequenceMarriageSuccess
{
    private bool canGetTicket;
    private bool isFirstTime;

    /// <summary>
    /// The base Initialize stores the avatars and rank points; the two flags only steer the extra
    /// steps in Flow.
    /// </summary>
    public void Initialize(AvatarModel from, AvatarModel to, int rankPoint, bool canGetTicket, bool isFirstTime)
    {
        base.Initialize(from, to, rankPoint);
        this.canGetTicket = canGetTicket;
        this.isFirstTime = isFirstTime;
    }

    protected override IEnumerator Flow()
    {
        yield return PlaySuccessCutin();
        yield return PlayMarriageCutin();
        if (canGetTicket)
        {
            yield return SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceLocationMatchingTicket>();
        }
        if (isFirstTime)
        {
            IngameController.Instance.Achieve(Model.MstAchievement.Categories.LocationMatching, 1);
        }
        IngameController.Instance.AddRankPoint(rankPoint, Vector3.zero, IconLauncher.Type.Homing);
    }
}
