/*
 * Manager for the custom loader, which keeps its cache in CustomCaching files rather than Unity's
 * Caching. It is always ready, checks the cache synchronously against the version hash, and cleans
 * by deleting the whole custom cache folder.
 */
using UnityEngine;
using System;
using System.Collections;

namespace AssetBundler
{
	public class WWWCustomAssetBundleManager : AssetBundleManagerBase<WWWCustomAssetBundleLoad>
	{
		public override bool IsReady 
		{
			get
			{
                return true;
			}
		}

        public override bool IsCached(string assetBundleName)
        {
            var hash = VersionHash(assetBundleName);
            return CustomCaching.IsCached(assetBundleName, hash);
        }

        public override void CleanCache(Action complete)
        {
            StartCoroutine(CleanCacheFlow(complete));
        }

        IEnumerator CleanCacheFlow(Action complete)
        {
            yield return new WaitUntil(() => IsReady);
            CleanCache();
            complete();
        }

        public static void CleanCache()
        {
            CustomCaching.CleanCache();
        }
	}
}
