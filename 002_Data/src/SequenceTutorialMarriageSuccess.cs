/*
 * Tutorial marriage: rank points come from TutorialModel, and the third argument is used as the
 * NPC avatar index instead. After the success cut-in the spouse avatars are created and the
 * spouse-receiving cut-in plays. Its callback adds rank points and completes one tutorial step.
 */
using System.Collections;
using UniRx;
using UnityEngine;

public class SequenceTutorialMarriageSuccess : SequenceMarriageSuccess
{
    private int npcAvatarIndex;

    public override void Initialize(AvatarModel from, AvatarModel to, int npcAvatarIndex)
    {
        base.Initialize(from, to, TutorialModel.marriageNpcRankPoint);
        this.npcAvatarIndex = npcAvatarIndex;
    }

    protected override IEnumerator Flow()
    {
        yield return PlaySuccessCutin();
        yield return PlayTutorialMarriageCutin();
    }

    private IEnumerator PlayTutorialMarriageCutin()
    {
        bool finish = false;
        TutorialModel.CreateSpouseAvatars(npcAvatarIndex).Done(
            to =>
            {
                // The created spouse replaces the target passed to Initialize.
                toAvatar = to;
                SingletonBehaviour<AvatarManager>.Instance.ReceiveSpouse(fromAvatar, toAvatar, () =>
                {
                    IngameController.Instance.AddRankPoint(rankPoint, Vector3.zero, IconLauncher.Type.Homing);
                    finish = true;
                    SingletonBehaviour<TutorialManager>.Instance.CompleteOneStep();
                });
            }).AddTo(this);
        while (!finish)
        {
            yield return null;
        }
    }
}
