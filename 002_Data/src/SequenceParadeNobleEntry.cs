/*
 * Brings the parade noble on screen after the honorary-costume supplemental tutorial. Input is
 * locked while the camera follows a point below the troops. The commandable avatar moves to the
 * head's wait point if its tile fails the parade stand check. Control returns once the camera move
 * completes or the player touches the right move area.
 */
using System.Collections;
using UnityEngine;

public class SequenceParadeNobleEntry : SequenceBase
{
    private ParadeTroopsHandler troopsHandler;

    public void Initialize(ParadeTroopsHandler troopsHandler)
    {
        this.troopsHandler = troopsHandler;
    }

    protected override IEnumerator Flow()
    {
        yield return EntryNoble();
    }

    private IEnumerator EntryNoble()
    {
        bool finish = false;
        SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.ParadeHonoraryCostume, () => finish = true);
        var noble = troopsHandler.Noble;
        // The princess order tooltip starts only for a princess whose demand is a costume, while
        // the tutorial is still running.
        if (noble != null && noble.NobleType == ParadeNobleType.Princess && noble.Demand != null && noble.Demand.IsCostume)
        {
            ApparelToolTip.StartPrincessOrder();
        }
        while (!finish)
        {
            yield return null;
        }
        // Reused for the camera callback below.
        finish = false;

        troopsHandler.Enter(() => {});
        IngameController.Instance.LockInput();
        FollowCamera.Target target = new FollowCamera.Target(troopsHandler.Troops.transform, new Vector3(0, -150.0f));
        SingletonBehaviour<IngameCamera>.Instance.ToFollowCamera(target, 100, () => finish = true);
        AvatarControl avatar = SingletonBehaviour<FarmRoot>.Instance.CommandableAvatar;
        if (avatar != null && avatar.CanMoveFreely() && !ParadeManager.Instance.CanStandTile(avatar.GetGridPoint()))
        {
            avatar.GoToTarget(SingletonBehaviour<AvatarManager>.Instance.WaitPointForHead);
        }
        while (!finish && !SingletonBehaviour<IngameCamera>.Instance.IsTouchingMoveArea(CameraBase.TouchMoveArea.Right))
        {
            yield return null;
        }
        SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera(NormalCamera.Mode.Drag);
        IngameController.Instance.UnlockInput();
    }
}
