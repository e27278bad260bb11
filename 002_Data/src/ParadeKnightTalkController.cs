/*
 * Knight version of the noble talk bubble, mirrored and using the knight message; while the parade
 * event is inactive it stops the random talk cycle and, if a reward can still be received, shows
 * one fixed reward notice.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;

public class ParadeKnightTalkController : ParadeNobleTalkController
{
    protected override void StartRoutine()
    {
        if (!EvtParade.Current.IsActive)
        {
            Deactivate();
            if (Game.User.ParadeBundle.IsExistRecievableReward)
            {
                base.enabled = true;
                this.isActive = true;
                // No coroutine is started here, so the notice stays until Deactivate or Suspend
                // closes it.
                this.GenerateTalkPopup(this.avatar, EvtDecorator.ReceivableReward(EvtParade.Current.displayUntil), true);
            }
            return;
        }
        base.StartRoutine();
    }

    protected override void GenerateTalkPopup(FieldAvatarBase control, string message, bool isResizeFreely)
    {
        base.GenerateTalkPopup(control, message, isResizeFreely);
        this.talkPopup.Reverse();
    }

    protected override string GetMessage()
    {
        ParadeModel parade = Game.User.ParadeBundle.Parade;
        return ParadeNobleDecorator.KnightEmotionalMessage(parade);
    }
}
