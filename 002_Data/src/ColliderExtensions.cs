/*
 * Lets plain Collider and Collider2D components be called with the same enable methods as the
 * tag-aware handlers; the tag is ignored, so the last call alone decides the enabled state.
 */
using UnityEngine;

public static class ColliderExtensions
{
    public static bool GetEnabled(this Collider collider, string tag = null)
    {
        return collider.enabled;
    }
    public static bool GetEnabled(this Collider2D collider, string tag = null)
    {
        return collider.enabled;
    }

    public static void SetEnabled(this Collider collider, bool flg, string tag = null)
    {
        collider.enabled = flg;
    }
    public static void SetEnabled(this Collider2D collider, bool flg, string tag = null)
    {
        collider.enabled = flg;
    }
}
