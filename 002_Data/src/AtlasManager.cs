/*
 * Hands out avatar atlases from a singleton component. A hit in the memory dictionary, which is
 * keyed by atlas hash, is reused; otherwise a new atlas is loaded from the disk cache or, failing
 * that, assembled from part assets or a Resources holder. Each new atlas is stored in memory
 * inside an AtlasCache whose level decides whether it is also saved to disk and how early it is
 * evicted. Eviction runs before each insert and in Refresh, removes only entries nothing else
 * holds, and takes Secondary before Primary. Reserve sets which models Refresh restores to
 * Primary.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class AtlasManager : MonoBehaviour
{
	private static AtlasManager instance;
    public static AtlasManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Models whose atlases get Primary priority; replaced as a whole by Reserve and read by
    /// DefaultCacheLevel and Refresh.
    /// </summary>
    private AvatarCollection reservePrimary = new AvatarCollection();

    /// <summary>
    /// Static, and overwritten by SetCacheLimit in Awake. Before each insert, entries are evicted
    /// until fewer than the limit remain, as far as enough are releasable; Refresh trims down to
    /// the smaller retain count.
    /// </summary>
    private static int CacheLimitOnMemory = 50;
    private static int CacheRetainOnMemory = 30;

    private CacheCleaner cleaner;

    /// <summary>
    /// A second instance removes only this component and stops, so the first one keeps serving. The
    /// limits are set before any atlas can be cached.
    /// </summary>
    public void Awake()
    {
        if (instance != null)
        {
            Destroy(this);
            return;
        }
        instance = this;

        SetCacheLimit();

        cleaner = new CacheCleaner(AtlasDiskCache.CacheDirectory, "atlas");

        // NPC holders are built up front; their atlases are eternal, so releasing them never
        // destroys the texture.
        foreach ( var npcAtlas in npcAtlases )
        {
            npcAtlas.BuildAtlas();
        }

        AtlasDiskCache.CreanUpOldCacheDirectory();
    }

    void SetCacheLimit()
    {
        if (DeviceMemory.IsLarge)
        {
            CacheLimitOnMemory = 100;
            CacheRetainOnMemory = 60;
        }
        else
        {
            CacheLimitOnMemory = 50;
            CacheRetainOnMemory = 30;
        }
    }

    /// <summary>
    /// Keyed by atlas hash; each value holds one reference on its atlas until it is removed.
    /// </summary>
    private Dictionary<string, AtlasCache> caching = new Dictionary<string, AtlasCache>();
    public Dictionary<string, AtlasCache> Caching
    {
        get { return caching; }
    }
    
    /// <summary>
    /// Affects DefaultCacheLevel for later requests and the re-promotion done in Refresh; existing
    /// entries keep their priority until then.
    /// </summary>
    public void Reserve(AvatarCollection primary)
    {
        reservePrimary = primary;
    }

    /// <summary>
    /// An option overrides both the cache level and the adult flag. Without one, the level comes
    /// from DefaultCacheLevel and baby models get the baby variant.
    /// </summary>
    public AvatarAtlas GetAvatarAtlas(AvatarModel model, AtlasOption option = null)
    {
        if (option != null)
        {
            return GetAvatarAtlas(model, option.Level, option.IsForceAdult);
        }

        return GetAvatarAtlas(model, DefaultCacheLevel(model));
    }

    [SerializeField]
    private AvatarAtlasHolder[] npcAtlases;

    [SerializeField]
    private List<Texture2D> babyTextures;

    /// <summary>
    /// An NPC model named by a serialized holder gets that holder's atlas directly, bypassing the
    /// memory cache; other NPC models fall through to the hash path. On a miss the returned atlas
    /// is usually not packed yet, so callers wait through PackedCallback. It is cached in memory
    /// even when its depth is NoCache, and such entries are dropped on the next shift once nothing
    /// else holds them.
    /// </summary>
    private AvatarAtlas GetAvatarAtlas(AvatarModel model, AtlasCacheLevel level, bool forceAdult = false)
    {
        if (model is DummyAvatarModel)
        {
            var dummy = (DummyAvatarModel)model;
            foreach (var holder in npcAtlases)
            {
                if (holder.name == dummy.atlasName)
                {
                    return holder.atlas;
                }
            }
        }

        string hash = AvatarAtlas.HashKey(model, forceAdult);

        AvatarAtlas atlas = LoadAtlasFromMemory(hash);
        if (atlas != null)
        {
            return atlas;
        }

        atlas = new AvatarAtlas();
        atlas.hashKey = hash;

        // ディスクキャッシュにマッチすれば終わり
        var observable = AtlasDiskCache.LoadAtlasFromDisk(atlas);
        
        // Runs only when the disk cache misses; the chosen builder fills the same atlas object
        // that is returned below.
        observable.Fail(_ =>
        {
            if (model is DummyAvatarModel)
            {
                CreateAtlasFromResources(model, forceAdult, level, atlas);
            }
            else
            {
                CreateAtlasFromAsset(model, forceAdult, level, atlas);
            }
        });


        // キャッシュをメモリーに格納
        CacheAtlasToMemory(atlas, level);

        return atlas;
    }

    /// <summary>
    /// A null id, an NPC model, or a game that is not ready gives NoCache. The local user's own
    /// model, a head model, or a model whose familyId is the user's id is also written to disk;
    /// others stay in memory only. Example: another player's model listed in reservePrimary gets
    /// Memory with Primary priority.
    /// </summary>
    AtlasCacheLevel DefaultCacheLevel(AvatarModel model)
    {
        AtlasCacheLevel level = default(AtlasCacheLevel);

        if (model.id == null // モデルのID安定しないので常にキャッシュしない
            || model is DummyAvatarModel // npcも安定しいないので作りっぱなし
            || !Game.IsReady)
        {
            level.depth = AtlasCacheLevel.Depth.NoCache;
            return level;
        }

        bool isTopPlayer = false;
        if (model.userId == Game.User.Id)
        {
            isTopPlayer = true;
        }
        else if (model.IsHead)
        {
            isTopPlayer = true;
        }
        else if ( model.familyId == Game.User.Id && model.familyId != null )
        {
            isTopPlayer = true;
        }

        if (isTopPlayer)
        {
            level.depth = AtlasCacheLevel.Depth.MemoryAndDisk;
        }
        else
        {
            level.depth = AtlasCacheLevel.Depth.Memory;
        }
        
        if (reservePrimary.Exists(a => { return a.id == model.id; }))
        {
            level.priority = AtlasCacheLevel.Priority.Primary;
        }
        else
        {
            level.priority = AtlasCacheLevel.Priority.Secondary;
        }

        return level;
    }

    /// <summary>
    /// Room is made first. With the limit 50 and 50 evictable entries, one is dropped and the count
    /// returns to 50 after the add. Callers reach this only after a memory miss on the same key,
    /// which Add requires.
    /// </summary>
    void CacheAtlasToMemory(AvatarAtlas atlas, AtlasCacheLevel level)
    {
        ShiftCacheAsPossible(CacheLimitOnMemory);

        caching.Add(atlas.hashKey, new AtlasCache(atlas, level));
    }

    AvatarAtlas LoadAtlasFromMemory(string hash)
    {
        if (caching.ContainsKey(hash))
        {
            return caching[hash].Atlas;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Disposing drops the cache's reference on the atlas, which destroys its texture if no other
    /// holder remains.
    /// </summary>
    void RemoveCacheFromMemory(AtlasCache cache)
    {
        if (caching.ContainsKey(cache.HashKey))
        {
            caching.Remove(cache.HashKey);
        }
        cache.Dispose();
    }

    /// <summary>
    /// The first pass drops every NoCache entry that nothing else holds. Entries are then evicted
    /// one at a time while the count is at or above the limit, stopping early when ShiftCache finds
    /// nothing releasable, so the cache can stay over the limit.
    /// </summary>
    void ShiftCacheAsPossible(int limit)
    {
        //使われていないキャッシュを飛ばす
        List<AtlasCache> single = new List<AtlasCache>(caching.Values);
        List<AtlasCache> noCache = single.FindAll(c=>c.Level.depth == AtlasCacheLevel.Depth.NoCache);
        foreach ( var c in noCache)
        {
            if ( c.CanRelease )
            {
                RemoveCacheFromMemory( c );
            }
        }

        //キャッシュを飛ばす
        while (caching.Count >= limit)
        {
            bool continueShift = ShiftCache();
            if (!continueShift)
            {
                break;
            }
        }
    }

    public void RemoveUnusedCache()
    {
        ShiftCacheAsPossible(CacheLimitOnMemory);
    }

    // 優先度が低い順におとす。
    bool ShiftCache()
    {
        // Picks the first releasable Secondary entry in dictionary order, otherwise the first
        // releasable Primary one; entries still held elsewhere, such as atlases being generated,
        // are never chosen. Returning false ends the caller's loop.
        if (caching.Count == 0)
        {
            return false;
        }

        List<AtlasCache> single = new List<AtlasCache>(caching.Values);
        single = single.FindAll(c => { return c.CanRelease; });


        if (single.Count == 0)
        {
            return false;
        }

        AtlasCache target = single.Find(i => { return i.Level.priority == AtlasCacheLevel.Priority.Secondary; });

        if (target == null)
        {
            target = single.Find(i => { return i.Level.priority == AtlasCacheLevel.Priority.Primary; });
        }

        if (target == null)
        {
            return false;
        }

        RemoveCacheFromMemory(target);

        return true;
    }

    /// <summary>
    /// The baby variant is assembled unless forceAdult is set; generation then continues in a
    /// coroutine until the asynchronous part loads finish.
    /// </summary>
    void CreateAtlasFromAsset(AvatarModel model, bool forceAdult, AtlasCacheLevel level, AvatarAtlas atlas)
    {
        if (!forceAdult && model.IsBaby)
        {
            RegistBabyAtlas(model, atlas);
        }
        else
        {
            RegistAtlas(model, atlas);
        }

        StartCoroutine(AsyncGenerateAtlas(atlas, level));
    }

    Texture2D FindBabyTexture(string name)
    {
        return babyTextures.Find(t => { return t.name == name; });
    }

    /// <summary>
    /// Registers the same parts, with the same male-only beard rule, that AvatarAtlas.HashKey
    /// hashes, so the key reflects every part in the atlas.
    /// </summary>
    void RegistAtlas(AvatarModel model, AvatarAtlas atlas)
    {
        atlas.Register (model.resource.BaseBindAssetPath ());
        atlas.Register (model.resource.HeadBindAssetPath ());
        atlas.Register (model.resource.FrontHairBindAssetPath ());
        atlas.Register (model.resource.BackHairBindAssetPath ());
        atlas.Register (model.resource.EyebrowAssetPath ());
		atlas.Register (model.resource.EyeLBindAssetPath ());
		atlas.Register (model.resource.EyeRBindAssetPath ());
        atlas.Register (model.resource.MouthAssetPath ());
        if ( model.IsMale )
        {
            atlas.Register (model.resource.BeardBindAssetPath ());
        }
        atlas.Register (model.resource.CostumeBindAssetPath ());
    }

    /// <summary>
    /// Hair, mouth and both costume sides come from the serialized babyTextures list under fixed
    /// keys. A name with no matching texture yields null, which Register skips.
    /// </summary>
    void RegistBabyAtlas(AvatarModel model, AvatarAtlas atlas)
    {
        atlas.Register("m_0_hair_000_00_F", FindBabyTexture(model.resource.BabyHairName()));
        atlas.Register("m_0_mouth_000_00", FindBabyTexture(model.resource.BabyMouthName()));

        atlas.Register (model.resource.BaseBindAssetPath ());
        atlas.Register (model.resource.HeadBindAssetPath ());
        atlas.Register (model.resource.EyebrowAssetPath ());
		atlas.Register (model.resource.EyeLBindAssetPath ());    
		atlas.Register (model.resource.EyeRBindAssetPath ());

        atlas.Register("m_0_tops_000_00_C", FindBabyTexture(model.resource.BabyFrontCostumeName()));
        atlas.Register("m_1_tops_000_00_C", FindBabyTexture(model.resource.BabyBackCostumeName()));
    }

    /// <summary>
    /// The extra reference keeps the atlas from being evicted while it loads, packs and saves,
    /// since CanRelease needs a count of at most one. It waits at least one frame, then until every
    /// pending part load has finished.
    /// </summary>
    IEnumerator AsyncGenerateAtlas( AvatarAtlas atlas, AtlasCacheLevel level )
    {
        atlas.Retain();

        if ( atlas.CanPack() )
        {
            yield return null;
        }
        else
        {
            while (!atlas.CanPack())
            {
                yield return null;
            }
        }

        atlas.Pack();

        bool isDone = false;

        // Only MemoryAndDisk atlases are written out; the coroutine waits for the save to succeed
        // or fail before dropping its reference.
        if (level.depth == AtlasCacheLevel.Depth.MemoryAndDisk)
        {
            AtlasDiskCache.SaveAtlasToDisk(atlas)
                .Done(_ => { isDone = true; }).Fail(_=>{isDone = true;});
        }
        else 
        {
            isDone = true;
        }

        while ( !isDone )
        {
            yield return null;
        }

        atlas.Release();
    }

    void CreateAtlasFromResources(AvatarModel model, bool forceAdult, AtlasCacheLevel level, AvatarAtlas atlas)
    {
        if (model is DummyAvatarModel)
        {
            var dummy = (DummyAvatarModel)model;
            string path = string.Format("AvatarAtlasHolder/{0}", dummy.atlasName);
            AvatarAtlasHolder atlasHolder = Resources.Load<AvatarAtlasHolder>(path);
            atlasHolder.BuildAtlas(atlas.hashKey);
            atlas.hashKey = atlasHolder.atlas.hashKey;

            foreach (var spriteName in atlasHolder.atlas.Sprites.Keys)
            {
                atlas.Add(spriteName, atlasHolder.atlas.SpriteFromKey(spriteName));
            }
            atlas.Build();

            atlasHolder.atlas = null;//テクスチャをアタッチしてしまうとアンロード出来ないため
        }
    }

    public void Refresh()
    {
        // Stopping the generation coroutines leaves their references unreleased, so each atlas is
        // released until only the cache's own reference remains.
        StopAllCoroutines();

        foreach (var atlas in caching.Values)
        {
            while (!atlas.CanRelease)
            {
                atlas.Atlas.Release();
            }
        }

        // Atlases whose generation was cut off never become ready, so they are removed rather than
        // kept half built.
        List<AtlasCache> notReleaseAtlases = new List<AtlasCache>();
        foreach ( var atlas in caching.Values )
        {
            if ( !atlas.Atlas.IsReady )
            {
                notReleaseAtlases.Add(atlas);
            }
        }
        
        foreach ( var atlas in notReleaseAtlases)
        {
            RemoveCacheFromMemory(atlas);
        }

        // Every entry is demoted, then models still in reservePrimary get their full default level
        // back, depth included. The lookup uses the non-forced hash, so entries cached with
        // forceAdult for baby models are not matched.
        foreach (var atlas in caching.Values)
        {
            var level = atlas.Level;
            level.priority = AtlasCacheLevel.Priority.Secondary;
            atlas.Level = level;
        }
        
        foreach ( var model in reservePrimary )
        {
            string key = AvatarAtlas.HashKey(model);
            if ( caching.ContainsKey(key) )
            {
                caching[key].Level = DefaultCacheLevel(model);
            }
        }
        
        // Trims down to the retain count, then calls the cleaner built over the disk cache
        // directory in Awake.
        ShiftCacheAsPossible(CacheRetainOnMemory);

        cleaner.TryCleanup();
    }


    public Coroutine ClearAllLocalCache()
    {
        return cleaner.CacheAllClearAsync(this);
    }

    #region Debug
    public void ForceShiftCache() { }
    #endregion
}
