/*
 * Pairs an avatar atlas with its cache level for the manager's memory cache; it retains the atlas
 * when constructed and releases it in Dispose, so CanRelease means only this wrapper still holds
 * it.
 */
using UnityEngine;

public class AtlasCache : System.IDisposable
{
    private AvatarAtlas atlas;
    private AtlasCacheLevel level;

    public string HashKey { get { return atlas.hashKey; } }
    public AvatarAtlas Atlas { get { return atlas; } }
    public AtlasCacheLevel Level { get { return level; } set { level = value; } }

    public bool CanRelease
    {
        get
        {
            return atlas.Reference <= 1;
        }
    }

    public AtlasCache(AvatarAtlas at, AtlasCacheLevel lv)
    {
        atlas = at;
        level = lv;
        atlas.Retain();
    }

    public void Dispose()
    {
        atlas.Release();
    }
}
