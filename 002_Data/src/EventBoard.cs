/*
 * Event board that plays its tap sound when one is set and opens the event board window, keeping
 * the reference so no second window opens while it is set.
 */
using UnityEngine;

public class EventBoard : TileObject
{
    [SerializeField]
    public string tapSE;
    private EventBoardWindow window;

    public override void OnTap(bool isHome)
    {
        if (tapSE.Length > 0)
        {
            SingletonBehaviour<SoundManager>.Instance.PlaySound(tapSE);
        }

        base.OnTap(isHome);

        if (this.window == null)
        {
            this.window = SingletonBehaviour<UIManager>.Instance.PresentUI<EventBoardWindow>("EventBoardWindow");
        }
    }
}
