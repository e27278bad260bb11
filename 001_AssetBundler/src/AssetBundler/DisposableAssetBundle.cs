/*
 * Wraps a non-null AssetBundle so it can be unloaded through IDisposable, and exposes only
 * asynchronous asset loading from it.
 */
using System;
using UnityEngine;

namespace AssetBundler
{
    public class DisposableAssetBundle : IDisposable
    {
        AssetBundle assetBundle;

        public DisposableAssetBundle(AssetBundle assetBundle)
        {
            if (assetBundle == null)
            {
                throw new ArgumentException("[DisposableAssetBundle] argument 'assetBundle' is null.");
            }
            this.assetBundle = assetBundle;
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            return assetBundle.LoadAssetAsync(name, type);
        }

        public void Dispose()
        {
            if (assetBundle != null)
            {
                // Unload(false) frees the bundle but leaves assets already loaded from it alive;
                // nulling the field makes repeat Dispose calls do nothing.
                assetBundle.Unload(false);
                assetBundle = null;
            }
        }
    }
}
