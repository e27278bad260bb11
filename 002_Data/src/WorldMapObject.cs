/*
 * Base for map objects that exposes their local position as a 2D Position. Setting it makes the
 * local z zero.
 */
using UnityEngine;

public abstract class WorldMapObject : MonoBehaviour
{
    protected WorldMapObject()
    {

    }
    
    public Vector2 Position {
        get {
            return transform.localPosition;
        }
        set {
            transform.localPosition = value;
        }
    }
}
