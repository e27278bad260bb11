/*
 * Shares loaded bind assets between atlases with a reference count per path. Every Get counts a
 * reference before anything else and must be matched by one Release. Requests for a path that is
 * already loading are queued on that load instead of starting another. When a path's count falls
 * to zero, its asset is dropped and unloaded.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class AvatarPartsCache
{
    public AvatarPartsCache()
    {
    }

    private static Dictionary<string, BindAsset> referedAssets = new Dictionary<string, BindAsset>();
    private static Dictionary<string, List<Action<BindAsset>>> loading = new Dictionary<string, List<Action<BindAsset>>>();
    private static Dictionary<string, int> references = new Dictionary<string, int>();

    /// <summary>
    /// Unloads every stored asset and forgets all counts and queued requests, so loads still in
    /// flight find no callbacks to run.
    /// </summary>
    public static void Clear()
    {
        foreach (var asset in referedAssets)
        {
            if (asset.Value != null)
            {
                AssetBundleLoader.Instance.Unload(asset.Value);
            }
        }

        loading.Clear();
        references.Clear();
        referedAssets.Clear();
    }

    /// <summary>
    /// Get the specified path and onSuccess.
    /// </summary>
    /// <param name="path">Path.</param>
    /// <param name="onSuccess">On success.</param>
    public static void Get(string path, Action<BindAsset> onSuccess )
    {
        GetFromAssetBundleOrReference( path, onSuccess );
    }

    public static void Release( string path )
    {
        ReleaseReference( path );
    }

    static void GetFromAssetBundleOrReference( string path, Action<BindAsset> onSuccess )
    {
        RetainReference(path);

        BindAsset asset = null;
        if ( referedAssets.TryGetValue(path, out asset))
        {
            onSuccess( asset );
            return;
        }

        List<Action<BindAsset>> loaders = null;
        if (loading.TryGetValue(path, out loaders))
        {
            loaders.Add(onSuccess);
            return;
        }
        loaders = new List<Action<BindAsset>>();
        loading.Add(path, loaders);
        loaders.Add(onSuccess);

        // The result is stored only if the path still has references; each queued callback is then
        // called with it.
        AssetBundleLoader.Instance.Load<BindAsset>(path, bindAsset =>
        {
            if ( references.ContainsKey(path) )
            {
                if (referedAssets.ContainsKey(path))
                {
                    referedAssets.Remove(path);
                }
                referedAssets.Add(path, bindAsset);
            }

            List<Action<BindAsset>> callback = null;
            if (loading.TryGetValue(path, out callback))
            {
                foreach (var action in callback)
                {
                    action(bindAsset);
                }
                loading.Remove(path);
            }
        }, null);
    }

    static void RetainReference(string path)
    {
        if (references.ContainsKey(path))
        {
            references[path] += 1;
        }
        else
        {
            references.Add(path, 1);
        }
    }

    /// <summary>
    /// Releasing a path that holds no references does nothing.
    /// </summary>
    static void ReleaseReference(string path)
    {
        if (!references.ContainsKey(path) )
        {
            return;
        }

        // Two Gets and one Release leave a count of 1, keeping the asset; the second Release
        // unloads it.
        references[path] -= 1;
        if (references[path] <= 0)
        {
            BindAsset asset = null;
            if ( referedAssets.TryGetValue(path, out asset))
            {
                // アセットもユースされてなければ捨てる
                referedAssets.Remove(path);
            }

            references.Remove(path);
            if ( asset != null )
            {
                AssetBundleLoader.Instance.Unload(asset);
            }
        }
    }
}
