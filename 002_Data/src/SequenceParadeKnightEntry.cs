/*
 * Brings the parade knight troops on screen. Music stops, input is locked and the camera follows
 * the troops until their enter callback reports arrival. Then the drag camera, input and
 * rank-based music are restored.
 */
using System.Collections;
using UnityEngine;

public class SequenceParadeKnightEntry : SequenceBase
{
    private ParadeTroopsHandler troopsHandler;

    public void Initialize(ParadeTroopsHandler troopsHandler)
    {
        this.troopsHandler = troopsHandler;
    }

    protected override IEnumerator Flow()
    {
        SingletonBehaviour<BgmManager>.Instance.Stop();
        yield return EntryKnight();
        SoundUtil.PlayBGMWithUserRank(Game.User.Rank.Level);
    }

    private IEnumerator EntryKnight()
    {
        bool arrived = false;
        troopsHandler.Enter(() => arrived = true);
        // Input stays locked until arrival, covering the whole entry.
        IngameController.Instance.LockInput();
        SingletonBehaviour<IngameCamera>.Instance.ToFollowCamera(troopsHandler.Troops.transform, 100);
        while (!arrived)
        {
            yield return null;
        }
        SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera(NormalCamera.Mode.Drag);
        IngameController.Instance.UnlockInput();
    }
}
