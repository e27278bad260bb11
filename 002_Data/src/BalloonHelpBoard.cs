/*
 * Help board for the balloon event: during the event period a tap on the home field opens the help
 * window behind the BalloonTap tutorial, and after the end it only shows the event-end message.
 */
using UnityEngine;

public class BalloonHelpBoard : BalloonBase
{
    private BalloonHelpWindow window;

    protected override void OnTapAfterStartAt(bool isHome)
    {
        if (isHome == false)
        {
            return;
        }

        if (this.window == null)
        {
            this.InsertTutorial(() =>
            {
                this.window = SingletonBehaviour<UIManager>.Instance.PresentUI<BalloonHelpWindow>("BalloonHelpWindow");
                this.window.Initialize();
            });
        }
    }

    protected override void OnTapInAfterEndAt(bool isHome)
    {
        NoticeFieldMessage(Localization.Get("Balloon.EventEnd"));
    }
}
