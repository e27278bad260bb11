/*
 * Collects part textures under string keys, packs them into one texture, turns each packed
 * rectangle into a sprite and then runs the callbacks waiting for completion. Parts arrive through
 * Register, either by bind asset path (loaded asynchronously via AvatarPartsCache) or as ready
 * textures. Pack must wait until CanPack reports no pending loads. Holder atlases skip packing and
 * fill their sprites with Add before Build. A reference count controls the texture's lifetime, and
 * HashKey derives the cache key from the model's part asset versions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;
using UniRx;

[Serializable]
public class AvatarAtlas
{
	/// <summary>
	/// Starting size only; PackTextures resizes the texture to fit the packed parts.
	/// </summary>
	const int textureSize = 1;
	const int padding = 1;

    /// <summary>
    /// Set for holder atlases; their texture is never destroyed on release.
    /// </summary>
    private bool eternalAtlas;
    public string hashKey;
    /// <summary>
    /// Counts Register calls whose part asset has not been processed yet; it is decremented only
    /// when the asset loaded.
    /// </summary>
    private int loadingCounter;
	private bool packed;
    private int refCount;

    private Texture2D texture;
    private Dictionary<string, Rect> rects;
    private List<string> bindAssets;

    private Dictionary<string, Texture2D> unpackedTexture;
    private Dictionary<string, Sprite> sprites;
	
    public AvatarAtlas() : this(false){}

    List<Action> onPacked = new List<Action>();

    public AvatarAtlas(bool eternal)
    {
        eternalAtlas = eternal;

        sprites = new Dictionary<string, Sprite> ();
        rects = new Dictionary<string, Rect> ();
        refCount = 0;

        bindAssets = new List<string> ();
        unpackedTexture = new Dictionary<string, Texture2D>();
    }

    public Texture2D Texture { get { return texture; } set { texture = value; texture.name = "Avatar Atlas : " + hashKey; } }

    /// <summary>
    /// アトラスの内のSpriteの位置
    /// </summary>
    /// <value>The rects.</value>
    public Dictionary<string, Rect> Rects { get { return rects; } set { rects = value; } }

    /// <summary>
    /// A callback added after packing runs the queued callbacks at once; otherwise they run when
    /// Build finishes.
    /// </summary>
    public Action PackedCallback
    {
        set
        {
            onPacked.Add(value);
            if (packed)
            {
                PackedCall();
            }
        }
    }

    public int Reference
    {
        get
        {
            return refCount;
        }
    }

    bool IsReferenced
    {
        get
        {
            return refCount > 0;
        }
    }

    public Dictionary<string, Sprite> Sprites { get { return sprites; } }

    public Sprite SpriteFromKey(string key)
    {
        if (sprites.ContainsKey(key))
        {
            return sprites[key];
        }
        return null;
    }

    public bool HasHood
    {
        get
        {
            return sprites.ContainsKey("m_0_hood_000_00_F")
                && sprites.ContainsKey("m_0_hood_000_00_B")
                && sprites.ContainsKey("m_1_hood_000_00_B");
        }
    }

    public bool CanPack()
    {
        return loadingCounter <= 0;
    }

    /// <summary>
    /// True only after Pack or Build, with no textures still waiting to be packed and no loads
    /// pending.
    /// </summary>
    public bool IsReady
    {
        get
        {
            return packed && unpackedTexture.Count <= 0 && !(loadingCounter >0);
        }
    }
        
	/// <summary>
	/// The cache callback may run at once for an asset that is already loaded. Each region key gets
	/// its texture and, when the asset has one, a second entry with the "_flip" suffix.
	/// </summary>
	public void Register(BindAssetPath bindAssetPath)
    {
        if (IsReady)
        {
            Debug.LogWarning("Already packed AvatarAtlas.");
            return;
        }

        loadingCounter++;
        AvatarPartsCache.Get(bindAssetPath.assetPath, bindAsset =>
        {
            if (this == null)
            {
                return;
            }

            if (bindAsset != null)
            {
                bindAssets.Add(bindAssetPath.assetPath);

                foreach (var regionPath in bindAssetPath.partsPathList)
                {
                    Texture2D assetTex = BindAssetUtil.GetAsset ( bindAsset, regionPath.Value, ErrorHint(bindAssetPath.assetPath)) as Texture2D;
                    Register (regionPath.Key, assetTex);

                    var obj = BindAssetUtil.GetAsset(bindAsset, regionPath.Value + "_flip", ErrorHint(bindAssetPath.assetPath));
                    if ( obj != null)
                    {
                        Texture2D flip = obj as Texture2D;
                        Register(regionPath.Key + "_flip", flip);
                    }

                }

                loadingCounter--;
            }
            else
            {
                Debug.LogWarning("Avatar Parts Broke.");
            }
        });
    }

    private string ErrorHint(string assetPath)
    {
        return string.Format("AssetBundleのBindAvatarを実行してください {0}", assetPath);
    }

    /// <summary>
    /// The first texture registered under a key wins; null textures are ignored.
    /// </summary>
    public void Register(string key,Texture2D t )
    {
        if (t != null && !unpackedTexture.ContainsKey(key))
        {
            unpackedTexture.Add(key, t);
		}
	}

	/// <summary>
	/// Replaces any sprite already stored under the key; null sprites are rejected with a warning.
	/// </summary>
	public void Add(string key, Sprite sprite)
	{
        if ( sprite == null )
        {
            Debug.LogWarning ( "Error: Common Atlas Sprite null!" );
            return;
        }

		sprites.Remove (key);
        sprites.Add(key, sprite);
    }

    /// <summary>
    /// Makes a center-pivot sprite at one pixel per unit for each packed rectangle. Sprites put in
    /// with Add stay, so holder atlases with no rects keep only those.
    /// </summary>
    public void Build()
    {
        foreach (var key in rects.Keys)
        {
            Rect rect = rects[key];
            var pivot = new Vector2(0.5f, 0.5f);
            Sprite sprite = Sprite.Create(texture, rect, pivot, 1);
            sprite.name = key;
            Add(key, sprite);
        }
        packed = true;

        PackedCall();
    }

    /// <summary>
    /// A second Pack is ignored once the atlas is ready.
    /// </summary>
    public void Pack()
    {
        if (IsReady)
        {
            return;
        }

        Texture = new Texture2D(textureSize, textureSize);
        var atlasRects = texture.PackTextures(unpackedTexture.Values.ToArray(), padding);

        for ( int i = 0;  i < atlasRects.Length; i ++)
        {
            // PackTextures returns normalized rectangles, which are scaled here to pixels: with a
            // 512-pixel-wide result, x 0.25 becomes 128. The index matches because a dictionary's
            // Keys and Values enumerate in the same order.
            Rect r = atlasRects[i];
            Rect rect = new Rect(r.x * texture.width, r.y * texture.height, r.width * texture.width, r.height * texture.height);
            string spriteName = unpackedTexture.Keys.ElementAt(i);
            rects.Remove(spriteName);
            rects.Add(spriteName, rect);
        }

        // The pixels now live in the atlas texture, so the part assets are handed back to
        // AvatarPartsCache.
        unpackedTexture.Clear();

        foreach ( var path in bindAssets)
        {
            AvatarPartsCache.Release(path);
        }
        bindAssets.Clear();

        Build();
    }

    /// <summary>
    /// Invokes queued callbacks in the order they were added, removing each before calling it and
    /// skipping nulls; the count on entry bounds the loop.
    /// </summary>
    void PackedCall()
	{
        var l = onPacked.Count;
        if ( l <= 0 )
        {
            return;
        }

		for (int i = 0; i < l; i++)
		{
            if (onPacked.Count <= 0)
            {
                break;
            }
            var callback = onPacked[0];
			onPacked.Remove (callback);
            if (callback != null)
            {
                callback();
            }
		}

        onPacked.Clear();
    }

    public void RemovePackedCallback(Action callback)
    {
        onPacked.Remove(callback);
    }

    public void Retain()
    {
        refCount++;
    }

    /// <summary>
    /// When the count reaches zero the texture is destroyed immediately, unless the atlas is
    /// eternal.
    /// </summary>
    public void Release()
    {
        refCount--;

        if ( !IsReferenced && !eternalAtlas)
        {
            ReleaseUnmanagedResource();
        }
    }

    void ReleaseUnmanagedResource()
    {
        if ( texture != null )
        {
            GameObject.DestroyImmediate(texture);
            texture = null;
        }
    }


    /// <summary>
    /// NPC keys come from the holder name. Other models hash the variant word followed by each
    /// part's asset version, including the beard only for male models as in RegistAtlas. Any new
    /// asset version therefore changes the key and misses older memory and disk entries.
    /// </summary>
    public static string HashKey(AvatarModel model,bool forceAdult = false)
    {
        if ( model is DummyAvatarModel )
        {
            return "npc_icon_" + (model as DummyAvatarModel).atlasName;
        }else
        {
            string basis = string.Empty;
            basis += (model.IsBaby && !forceAdult) ? "baby" : "adult";
            basis += GetVersion(model.resource.BaseBindAssetPath());
            basis += GetVersion(model.resource.HeadBindAssetPath());
            basis += GetVersion(model.resource.FrontHairBindAssetPath());
            basis += GetVersion(model.resource.BackHairBindAssetPath ());
            basis += GetVersion(model.resource.EyebrowAssetPath ());
            basis += GetVersion(model.resource.EyeLBindAssetPath ());
            basis += GetVersion(model.resource.EyeRBindAssetPath ());
            basis += GetVersion(model.resource.MouthAssetPath ());
            basis += model.IsMale ? GetVersion(model.resource.BeardBindAssetPath ()) : string.Empty;
            basis += GetVersion(model.resource.CostumeBindAssetPath ());

            return MD5.Generate(basis);
        }
    }

    static string GetVersion(BindAssetPath bindAssetPath)
    {
        return AssetBundleLoader.Instance.AssetVersion(bindAssetPath.assetPath).ToString();
    }


}
