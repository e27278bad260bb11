/*
 * Bundles a cache level with an adult flag for AtlasManager.GetAvatarAtlas. The constructor is
 * private, so only the two presets exist; both are NoCache with default priority, and one builds
 * the adult variant even for baby models.
 */
using UnityEngine;

public class AtlasOption
{
    private AtlasCacheLevel level;
    private bool forceAdult;

    private AtlasOption(AtlasCacheLevel level, bool forceAdult)
    {
        this.level = level;
        this.forceAdult = forceAdult;
    }

    public bool IsForceAdult { get { return forceAdult; } }
    public AtlasCacheLevel Level { get { return level; } }

    public static AtlasOption NoCache
    {
        get
        {
            AtlasCacheLevel level = default(AtlasCacheLevel);
            level.depth = AtlasCacheLevel.Depth.NoCache;
            return new AtlasOption(level, false);
        }
    }

    public static AtlasOption ForceAdultNoCache
    {
        get
        {
            return new AtlasOption(new AtlasCacheLevel { depth = AtlasCacheLevel.Depth.NoCache },true);
        }
    }
}
