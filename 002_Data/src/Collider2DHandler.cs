/*
 * Adapts the Collider2D on the same GameObject to ICollierHandler and forwards tagged enable
 * requests to a ColliderHandlerImplement, which switches the collider back through
 * GetColliderState and SetColliderState.
 */
using UnityEngine;
using System.Collections.Generic;
using Alrezo;

public class Collider2DHandler : MonoBehaviour, ICollierHandler
{
    UnityEngine.Collider2D target;
    UnityEngine.Collider2D Collider
    {
        get
        {
            // A missing collider is looked up again on each access; once found it stays cached.
            return target ?? 
                (target = GetComponent<UnityEngine.Collider2D>());
        }
    }
    public bool GetColliderState()
    {
        return Collider != null && Collider.enabled;
    }
    public void SetColliderState(bool flg)
    {
        if (Collider != null)
            Collider.enabled = flg;
    }

    ColliderHandlerImplement implement;
    ColliderHandlerImplement Implement
    {
        get
        {
            // Created on first use, so the empty tag is seeded from the collider's state at that
            // moment.
            if(implement == null)
                implement = new ColliderHandlerImplement(this);
            return implement;
        }
    }
    public bool GetEnabled(string tag)
    {
        return Implement.GetEnabled(tag);
    }
    public void SetEnabled(bool flg, string tag)
    {
        Implement.SetEnabled(flg, tag);
    }
    public Dictionary<string, bool>.Enumerator GetEnumerator()
    {
        return Implement.GetEnumerator();
    }

}
