/*
 * Abstract marker base for map icons; adds nothing to WorldMapObject.
 */
using UnityEngine;

public abstract class MapIcon : WorldMapObject
{
    protected MapIcon()
    {
    }
}
