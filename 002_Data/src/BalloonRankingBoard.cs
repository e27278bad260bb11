/*
 * Ranking board for the balloon event. During the event period a tap on any field opens the
 * ranking window behind the BalloonTap tutorial. After the end, only a home player who finished
 * that tutorial can open it; everyone else sees the event-end message.
 */
using UnityEngine;

public class BalloonRankingBoard : BalloonBase
{
    private BalloonRankingWindow window;

    protected override void OnTapAfterStartAt(bool isHome)
    {
        this.ShowRankingWindow();
    }

    protected override void OnTapInAfterEndAt(bool isHome)
    {
        if (isHome && this.IsTutorialDone())
        {
            this.ShowRankingWindow();
        }
        else
        {
            this.NoticeFieldMessage(Localization.Get("Balloon.EventEnd"));
        }
    }

    private void ShowRankingWindow()
    {
        if (this.window == null)
        {
            this.InsertTutorial(() =>
            {
                this.window = SingletonBehaviour<UIManager>.Instance.PresentUI<BalloonRankingWindow>("BalloonRankingWindow");
                this.window.Initialize();
            });
        }
    }
}
