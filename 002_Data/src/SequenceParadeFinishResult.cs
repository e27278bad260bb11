/*
 * Finishes the current parade noble and shows its result. If the parade event is hidden, it just
 * force-finishes locally. Otherwise it closes the summary and sends the finish request with the
 * penalty flag, then shows the result window unless the server reported a conflict. Finally it
 * reloads the parade bundle and reopens the summary with rank-based music.
 */
using System.Collections;
using UniRx;

public class SequenceParadeFinishResult : SequenceBase
{
    private ParadeNobleResultModel result;
    private ParadeMembersController membersController;
    private bool penalty;
    private bool conflict;

    public void Initialize(ParadeMembersController membersController, bool penalty)
    {
        this.membersController = membersController;
        this.penalty = penalty;
    }

    protected override IEnumerator Flow()
    {
        if (!EvtParade.Current.IsVisible)
        {
            Game.User.ParadeBundle.Parade.ForceFinish();
            yield break;
        }

        var ingamePanel = IngameController.Instance.IngameUIRoot.IngamePanel;
        if (ingamePanel.IsOpen)
        {
            ingamePanel.ParadeSummary.Close(true);
        }

        yield return Finish();
        if (!conflict)
        {
            yield return Result();
        }
        yield return ReloadParade();

        ingamePanel.ParadeSummary.Open();
        SoundUtil.PlayBGMWithUserRank(Game.User.Rank.Level);
    }

    private IEnumerator Finish()
    {
        // The first Done stores the result that ends the wait, and the second applies totals to
        // the summary. A conflict ends the wait with result still null.
        Game.User.ParadeBundle.Parade.CurrentNoble.Finish(penalty).WithLock(UIManager.LockType.Transparent).Done(res => result = res).Done(
            res =>
            {
                Game.User.ParadeBundle.Summary.ApplyTotalCount(res);
            }).Conflict(_ => conflict = true).AddTo(this);
        while (result == null && !conflict)
        {
            yield return null;
        }
    }

    private IEnumerator Result()
    {
        bool finish = false;
        SingletonBehaviour<UIManager>.Instance.PresentUI<ParadeResultWindow>(window =>
        {
            window.Initialize(result);
            window.OnDisappeared = () => finish = true;
        });
        // Runs right after the window is requested, without waiting for it to close.
        if (!Game.User.ParadeBundle.Parade.IsFinished)
        {
            membersController.ResetAvatarPoint();
        }
        while (!finish)
        {
            yield return null;
        }
    }

    private IEnumerator ReloadParade()
    {
        bool finish = false;
        Game.User.ParadeBundle.Reload().WithLock(UIManager.LockType.Transparent).Done(_ => finish = true).AddTo(this);
        while (!finish)
        {
            yield return null;
        }
    }
}
