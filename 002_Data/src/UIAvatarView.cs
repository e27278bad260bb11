/*
 * Avatar view that flips by asking the control to change direction: it keeps the control's current
 * facing and passes the inverted flip, and does nothing before a control exists.
 */
using UnityEngine;

public class UIAvatarView : AbstractAvatarView
{
    protected override void SetFlip( bool flip )
    {
        if ( control == null )
            return;

        this.control.SetDirection( control.IsFront, !flip );
    }
}
