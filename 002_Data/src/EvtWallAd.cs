/*
 * Wall ad window, active from startAt to endAt inclusive.
 */
using UnityEngine;

public class EvtWallAd
{
    public GameTime startAt;
    public GameTime endAt;

    public bool IsActive
    {
        get {
            var now = GameTime.Now;
            return startAt <= now && now <= endAt;
        }
    }
}
