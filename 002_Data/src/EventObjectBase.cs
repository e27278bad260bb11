/*
 * Base for event field objects that splits a tap by game time into three phases (start to end, end
 * to display-until, after display-until), calling a virtual hook for each; every hook does nothing
 * unless overridden.
 */
using UnityEngine;

public abstract class EventObjectBase : TileObject
{
    protected void CallOnSituation(bool isHome, GameTime startAt, GameTime endAt, GameTime displayUntil)
    {
        // Before startAt, with startAt ≤ endAt ≤ displayUntil, no branch matches and the tap does
        // nothing.
        var now = GameTime.Now;
        // start ~ end
        if (startAt <= now && now < endAt)
        {
            this.OnTapAfterStartAt(isHome);
        }
        // end ~ disp
        else if (endAt <= now && now < displayUntil)
        {
            this.OnTapInAfterEndAt(isHome);
        }
        // after disp:
        else if (displayUntil <= now)
        {
            this.OnTapInAfterDisplayUntil(isHome);
        }
    }

    protected virtual void OnTapAfterStartAt(bool isHome)
    {
    }

    protected virtual void OnTapInAfterEndAt(bool isHome)
    {
    }

    protected virtual void OnTapInAfterDisplayUntil(bool isHome)
    {
    }
}
