/*
 * Manager for the WWW loader that relies on Unity's built-in Caching. Initialize sets the cache
 * limits before the base initialization runs, and cache queries and cleaning go to Caching.
 */
using UnityEngine;
using System;
using System.Collections;

namespace AssetBundler
{
	public class WWWAssetBundleManager : AssetBundleManagerBase<WWWAssetBundleLoad>
	{
		/// <summary>
		/// One day is 86,400 seconds, so expireSeconds is 60 days, or 5,184,000 s, and
		/// maximumCacheBytes is 500 MiB, or 524,288,000 bytes.
		/// </summary>
		const int days2Seconds = 1 * 24 * 60 * 60;
		const long mibBytes2Bytes = 1024 * 1024;
		const int expireSeconds = 60 * days2Seconds;
		const long maximumCacheBytes = 500 * mibBytes2Bytes;

		public override bool IsReady 
		{
			get
			{
				return Caching.ready;
			}
		}

		public override void Initialize(Uri baseURL, Action<float> progress, Action complete, Action<Exception> error)
		{
            Caching.expirationDelay = expireSeconds;
            Caching.maximumAvailableDiskSpace = maximumCacheBytes;
            base.Initialize(baseURL, progress, complete, error);
		}

        public override bool IsCached(string assetBundleName)
        {
            var hash = VersionHash(assetBundleName);
            return Caching.IsVersionCached(assetBundleName, hash);
        }

        public override void CleanCache(Action complete)
        {
            StartCoroutine(CleanCacheFlow(complete));
        }

        IEnumerator CleanCacheFlow(Action complete)
        {
            // Caching.CleanCache is called only after Unity reports that the cache is ready.
            yield return new WaitUntil(() => IsReady);
            CleanCache();
            complete();
        }

        public static void CleanCache()
        {
            Caching.CleanCache();
        }
	}
}
