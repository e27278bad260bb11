/*
 * Forwards each OnDrag event on this object to onDrag, passing itself as the sender.
 */
using UnityEngine;

public class ApparelDragDetector : MonoBehaviour
{
    public System.Action<ApparelDragDetector> onDrag;

    private void OnDrag()
    {
        if (this.onDrag != null)
        {
            this.onDrag(this);
        }
    }
}
