/*
 * Loads one bundle by way of CustomCaching. It first checks asynchronously whether valid bytes are
 * stored for the URL's path and version, then either reads them or downloads them with WWW and
 * writes them back to the cache. The bytes are held in memory and turned into a bundle by
 * LoadFromMemory, or by LoadFromMemoryAsync with one retry and a timeout. Callbacks set fields
 * such as isCached, bytes, downloadOrReadDone and craeteRequest, and Update, polled by the caller,
 * picks the next step from them. Download skips the cache entirely.
 */
using System;
using System.Diagnostics;
using UnityEngine;

namespace AssetBundler
{
    public class WWWCustomAssetBundleLoad : IDisposable, IAssetBundleLoad
    {
        /// <summary>
        /// Limit that timeoutWatch is compared against while LoadFromMemoryAsync runs; the watch is
        /// stopped while OnPause(true) is in effect.
        /// </summary>
        const int timeoutSeconds = 5;


        WWW www;
        Uri url;
        /// <summary>
        /// Allows one extra LoadFromMemoryAsync attempt after a null result.
        /// </summary>
        int retryableCount = 1;
        Hash128 versionHash;
        bool isDisposed;
        bool loaded;
        bool downloadOrReadDone;
        bool downloadOnly;
        byte[] bytes;
        /// <summary>
        /// Null until the cache check answers; then true for the cached path and false for the
        /// download path.
        /// </summary>
        bool? isCached;
        string assetBundleName;
        AssetBundleCreateRequest craeteRequest;
        Action<AssetBundle> onCompleteLoadFromMemoryAsync;
        Action<Exception> onErrorLoadFromMemoryAsync;
        Stopwatch timeoutWatch;
        Exception globalException;

        public WWWCustomAssetBundleLoad()
        {
        }

        bool isCheckedCaching
        {
            get
            {
                return isCached != null;
            }
        }

        /// <summary>
        /// True when progress comes from WWW: always for Download, and for LoadFromCacheOrDownload
        /// only after the cache check found nothing usable.
        /// </summary>
        bool useWww 
        {
            get
            {
                if (downloadOnly) return true;
                return isCheckedCaching && !isCached.Value;
            }
        }

        public void LoadFromCacheOrDownload(Uri url, Hash128 versionHash)
        {
            this.url = url;
            this.versionHash = versionHash;
            // The URL's LocalPath is the cache key, so the same path under different hosts shares
            // one entry.
            this.assetBundleName = url.LocalPath;
            CustomCachingLog.LogFormat("begin LoadFromCacheOrDownload & IsCachedAsync() {0}", url);
            CustomCaching.IsCachedAsync(url.LocalPath, versionHash, (result) =>
            {
                if (isDisposed)
                {
                    UnityEngine.Debug.LogWarningFormat("[caching] loadl is already disposed in wait for IsCachedAsync() {0}", url);
                    return;
                }
                CustomCachingLog.LogFormat("done IsCachedAsync() as {0} {1}", result, url);
                isCached = result;
                // A cache hit reads the bytes, which ends the fetch phase; a miss or a failed read
                // starts a WWW download that UpdateForUncached completes.
                if (isCached.Value)
                {
                    CustomCaching.ReadCacheAsync(url.LocalPath, (b) =>
                    {
                        bytes = b;
                        downloadOrReadDone = true;
                        
                    }, (exception) => {
                        // The broken entry is removed even if the loader was disposed in the
                        // meantime, so the next request does not read it again.
                        CustomCaching.CleanCache(url.LocalPath);
                        if (isDisposed) return;
                        UnityEngine.Debug.LogWarningFormat("[caching] failed ReadCacheAsync() {0} : {1}", url, exception.Message);
                        isCached = false;
                        this.www = new WWW(url.ToString());
                    });
                }
                else
                {
                    this.www = new WWW(url.ToString());
                }
            });
        }

        public void Download(Uri url)
        {
            this.url = url;
            this.www = new WWW(url.ToString());
            // No cache key or version is set here; downloadOnly makes Update, useWww and
            // UpdateForUncached skip all cache work.
            this.downloadOnly = true;
        }

        public void Update()
        {
            // Order matters: download-only comes first, then waiting for the cache answer, then a
            // running LoadFromMemoryAsync, which takes over whatever the cache state is, then
            // polling the WWW download. A cache hit needs no polling, because its read callback
            // sets the bytes.
            if (downloadOnly)
            {
                UpdateForUncached();
                return;
            }
            
            if (!isCheckedCaching) return;

            if (beginLoadFromMemory)
            {
                UpdateForLoadFromMemoryAsync();
                return;
            }

            if (!isCached.Value)
            {
                UpdateForUncached();
                return;
            }

        }

        void UpdateForUncached()
        {
            if (downloadOrReadDone) return;
            // A failed request holds no bytes, so Error can report it and nothing is cached.
            if (!www.isDone) return;
            if (www.error != null) return;
            // The bytes are taken before www is disposed below, and downloadOrReadDone makes later
            // calls return at once.
            downloadOrReadDone = true;
            bytes = www.bytes;
            if (!downloadOnly)
            {
                var assetBundleName = url.LocalPath;
                Action<Exception> onError = (ex) =>
                {
                    CustomCaching.CleanCache(assetBundleName);
                    throw ex;
                };
                // The version file is written only after the data write reports success, and
                // IsCachedAsync treats a missing version file as not cached, so an interrupted
                // data write is never used.
                CustomCaching.WriteCacheAsync(assetBundleName, bytes, () =>
                {
                    CustomCaching.WriteVersionAsync(assetBundleName, versionHash, () =>
                    {
                        // isCached becomes true only after both writes have finished.
                        isCached = true;
                    }, onError);
                }, onError);
            }
            // The WWW is released right away; with downloadOrReadDone set, Error stays null from
            // here on.
            www.Dispose();
            www = null;
        }

        string CachePath
        {
            get
            {
                return CustomCaching.GetCachePath(url.LocalPath);
            }
        }

        public bool IsDone
        {
            get
            {
                // A failed download also ends the wait, so callers see its Error.
                return downloadOrReadDone || loaded || Error != null;
            }
        }

        public bool IsPreDone
        {
            get
            {
                return downloadOrReadDone || Error != null;
            }
        }

        public string Error 
        {
            get 
            {
                if (isDisposed) return null;
                // Null once the bytes are in hand, and also while no WWW exists, as when the cache
                // check is pending or the cache is being read.
                if (downloadOrReadDone) return null;
                if (www == null) return null;
                if (www.error == null) return null;
                return url.ToString() + " : " + www.error;
            }
        }

        public float Progress 
        {
            get
            {
                // Progress stays 0 while the cache is checked or read, since only WWW reports
                // partial progress.
                if (downloadOrReadDone) return 1f;
                if (isDisposed) return 1f;
                if (useWww) return www.progress;
                return 0f;
            }
        }

        public AssetBundle LoadAssetBundle()
        {
            if (isDisposed) return null;
            if (!downloadOrReadDone) return null;
            loaded = true;
            // On the synchronous path there is one immediate second attempt; if that also fails,
            // the stored file is deleted so the next load downloads again, and the failure is
            // thrown.
            var assetBundle = AssetBundle.LoadFromMemory(bytes);
            if (assetBundle == null)
            {
                assetBundle = AssetBundle.LoadFromMemory(bytes);
                UnityEngine.Debug.LogWarning("[caching] retry LoadFromMemory() : " + url);
            }
            if (assetBundle == null)
            {
                System.IO.File.Delete(CachePath);
                throw new UnityException(string.Format("[caching] failed LoadFromMemory() : {0} , {1} ", url, CachePath));
            }
            // Dispose drops www and the byte buffer, and loaded keeps IsDone true afterwards.
            Dispose();

            return assetBundle;
        }

        bool beginLoadFromMemory
        {
            get
            {
                return craeteRequest != null;
            }
        }

        public void LoadAssetBundleAsync(Action<AssetBundle> onComplete, Action<Exception> onError)
        {
            // The callbacks are stored first, so each early failure below and the later polling
            // can report through them.
            onCompleteLoadFromMemoryAsync = onComplete;
            onErrorLoadFromMemoryAsync = onError;

            if (isDisposed)
            {
                var ex = new Exception("call LoadAssetBundleAsync() when already disposed : " + url.LocalPath);
                onErrorLoadFromMemoryAsync(ex);
                return;
            }


            if (Error != null)
            {
                onErrorLoadFromMemoryAsync(new Exception(Error));
                return;
            }

            if (!IsDone)
            {
                var ex = new Exception("call LoadAssetBundleAsync() when waiting LoadFromMemoryAsync() : " + url.LocalPath);
                onErrorLoadFromMemoryAsync(ex);
                return;
            }
            // The stopwatch times this attempt, and Update now routes to
            // UpdateForLoadFromMemoryAsync because craeteRequest is set.
            timeoutWatch = new Stopwatch();
            timeoutWatch.Start();
            craeteRequest = AssetBundle.LoadFromMemoryAsync(bytes);
        }

        void UpdateForLoadFromMemoryAsync()
        {

            if (loaded) return;

            if (craeteRequest.isDone)
            {
                if (craeteRequest.assetBundle == null)
                {
                    // The cache entry is deleted before any retry, so if loading keeps failing the
                    // next request downloads fresh bytes; the retry itself reuses the bytes in
                    // memory.
                    CustomCaching.CleanCache(url.LocalPath);
                    if (canRetry)
                    {
                        Retry();
                        return;
                    }
                    var ex = new Exception("LoadAssetBundleAsync is done, but assetbundle is Null !! data was broken. or Maybe low free space in storage : " + url.ToString());
                    onErrorLoadFromMemoryAsync(ex);
                    return;
                }
                // loaded is set before the callback, so a nested Update returns at once; Dispose
                // then frees the buffer.
                loaded = true;
                onCompleteLoadFromMemoryAsync(craeteRequest.assetBundle);
                Dispose();
            }


            // Returns after a successful load, because Dispose ran above, so a finished load is
            // not also reported as a timeout.
            if (isDisposed) return;
            if (timeoutWatch.Elapsed.Seconds > timeoutSeconds)
            {
                var message = string.Format("timeout LoadFromMemoryAsync, Maybe low free space in strage : {0} dispose:{1}", assetBundleName, isDisposed);
                var ex = new Exception(message);
                onErrorLoadFromMemoryAsync(ex);
            }

        }

        public void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;

            if (www != null)
            {
                www.Dispose();
                www = null;
            }
            url = null;
            bytes = null;
        }

        bool canRetry
        {
            get
            {
                return retryableCount > 0;
            }
        }

        void Retry()
        {
            // With retryableCount starting at 1, the first Retry drops it to 0, and any later null
            // result goes to the error callback.
            if (!canRetry) throw new Exception("[caching] retryable count over " + retryableCount + " : " + url.LocalPath);
            --retryableCount;
            // Logs any error passed in through ReportGlobalError since the last attempt, then
            // clears it and restarts the timeout from zero.
            UnityEngine.Debug.LogWarningFormat("[caching] null done Retry {0} : {1} ", url.LocalPath, globalException == null ? "no globalException" : globalException.Message);
            globalException = null;
            timeoutWatch.Reset();
            timeoutWatch.Start();
            craeteRequest = AssetBundle.LoadFromMemoryAsync(bytes);
        }

        bool hasGlobalException
        {
            get
            {
                return globalException != null;
            }
        }

        /// <summary>
        /// Stored so that the next Retry can include it in its log message.
        /// </summary>
        public void ReportGlobalError(Exception ex)
        {
            globalException = ex;
        }

        public void OnPause(bool isPause)
        {
            // No stopwatch exists until LoadAssetBundleAsync starts one; stopping it while paused
            // keeps time spent in the background out of the timeout.
            if (timeoutWatch == null) return;
            if (isPause)
            {
                timeoutWatch.Stop();
            } else {
                timeoutWatch.Start();
            }
        }
    }
}
