/*
 * Runs the parade cheering scene. It closes the in-game panel and summary and points a follow
 * camera at the troops' front point. It plays a start jingle with preloaded parade music, and the
 * noble's cheer runs while the troops march out. Finally it restores the normal camera and panel;
 * Flow yields each phase coroutine in order.
 */
using System.Collections;
using UnityEngine;

public class SequenceParadeCheering : SequenceBase
{
    private ParadeTroopsHandler troopsHandler;
    private ParadeMembersController membersController;

    public void Initialize(ParadeTroopsHandler troopsHandler, ParadeMembersController membersController)
    {
        this.troopsHandler = troopsHandler;
        this.membersController = membersController;
    }

    protected override IEnumerator Flow()
    {
        IngameController.Instance.IngameUIRoot.IngamePanel.Close();
        IngameController.Instance.IngameUIRoot.IngamePanel.ParadeSummary.Close();
        Vector2 troopsPos = troopsHandler.Troops.transform.position;
        // Aims the camera at the troops' front point rather than their transform origin.
        Vector3 offset = troopsHandler.Troops.FrontPoint - troopsPos;
        FollowCamera.Target target = new FollowCamera.Target(troopsHandler.Troops.transform, offset);
        SingletonBehaviour<IngameCamera>.Instance.ToFollowCamera(target, 80);
        yield return PrepareCheering();
        yield return ParadeMarchAndCheering();
        yield return CleanUpCheering();
    }

    private IEnumerator PrepareCheering()
    {
        SingletonBehaviour<BgmManager>.Instance.Stop();
        SingletonBehaviour<BgmManager>.Instance.PreloadBgm("Sounds/BGM/KING_PARADE");
        // Waits half a second after stopping the music. The start prefab and jingle follow, then
        // 1.5 more seconds pass before the preloaded music starts, two seconds in all.
        yield return new WaitForSeconds(0.5f);
        troopsHandler.ClearIcon();
        Prefab readyGo = SharedPrefab.Find("ParadeStart");
        readyGo.InstantiateTo(SingletonBehaviour<UIManager>.Instance.Camera.transform);
        SingletonBehaviour<SoundManager>.Instance.PlaySoundImmediate("jingle_parade_start");
        yield return new WaitForSeconds(1.5f);
        SingletonBehaviour<BgmManager>.Instance.PlayPreloadedBgm();
    }

    private IEnumerator ParadeMarchAndCheering()
    {
        var noble = Game.User.ParadeBundle.Parade.CurrentNoble;
        noble.StartCheer();
        membersController.PrepareCheering(noble);
        var cheerPanel = SingletonBehaviour<UIManager>.Instance.GenerateUI<ParadeCheerPanel>();
        cheerPanel.transform.localPosition = new Vector3(0.0f, -100.0f);
        cheerPanel.Initialize();

        // パレード行進開始.
        bool wait = true;
        // The first callback returns the camera to fixed normal mode; only the second ends the
        // wait.
        troopsHandler.Exit(
            () => SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera(NormalCamera.Mode.Fixed),
            () => wait = false,
            true);
        while (wait)
        {
            yield return null;
        }

        // 行進から戻ってきた時点で応援を終了する.
        membersController.ResetCheering();
        // The cheer panel is closed only once it reports it can be, checked each frame.
        while (!cheerPanel.IsClosable())
        {
            yield return null;
        }
        cheerPanel.Close();
    }

    private IEnumerator CleanUpCheering()
    {
        // Sets the fixed normal camera again, independent of the Exit callback, then reopens the
        // panel and stops the parade music.
        SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera(NormalCamera.Mode.Fixed);
        IngameController.Instance.IngameUIRoot.IngamePanel.Open();
        SingletonBehaviour<BgmManager>.Instance.Stop();
        yield return new WaitForSeconds(0.5f);
    }
}
