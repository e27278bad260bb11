/*
 * Exposes the 3D Collider on the same GameObject as an ICollierHandler and hands tagged enable
 * requests to a ColliderHandlerImplement, which reads and switches the collider through the two
 * state methods.
 */
using UnityEngine;
using System.Collections.Generic;
using Alrezo;

public class ColliderHandler : MonoBehaviour, ICollierHandler
{
    UnityEngine.Collider target;
    UnityEngine.Collider Collider
    {
        get
        {
            // GetComponent is repeated on each access until a collider is found, then the result
            // is kept.
            return target ?? 
                (target = GetComponent<UnityEngine.Collider>());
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
            // Built lazily, so the empty-tag entry captures the collider's state at the first
            // tagged call.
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
