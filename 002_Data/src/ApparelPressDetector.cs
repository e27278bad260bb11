/*
 * Forwards each press and release on this object to onPressed, with the sender and whether it is
 * now pressed.
 */
using UnityEngine;

public class ApparelPressDetector : MonoBehaviour
{
    public System.Action<ApparelPressDetector, bool> onPressed;

    private void OnPress(bool isPressed)
    {
        if (this.onPressed != null)
        {
            this.onPressed(this, isPressed);
        }
    }
}
