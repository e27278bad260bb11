/*
 * Location-matching variant of the marry-in flow. It adds a proposal-success cut-in between the
 * two avatars before the marry-in cut-in. It then optionally yields the ticket sequence, records
 * the first-time achievement and adds rank points last.
 */
using System.Collections;
using UnityEngine;

public class SequenceLocationMarry : SequenceMarry
{
    /// <summary>
    /// Held here because the base marry sequence stores only the target avatar; only the success
    /// cut-in reads it.
    /// </summary>
    protected AvatarModel fromAvatar;
    private bool canGetTicket;
    private bool isFirstTime;

    public void Initialize(AvatarModel from, AvatarModel to, int rankPoint, bool canGetTicket, bool isFirstTime)
    {
        // Sets the base target and rank points before the location-specific fields.
        Initialize(to, rankPoint);
        fromAvatar = from;
        this.canGetTicket = canGetTicket;
        this.isFirstTime = isFirstTime;
    }

    protected override IEnumerator Flow()
    {
        yield return PlaySuccessCutin();
        yield return PlayMarryCutin();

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
}
