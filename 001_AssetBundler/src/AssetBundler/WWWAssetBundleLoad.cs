/*
 * Loads one bundle with Unity's WWW, either through the built-in versioned cache or as a plain
 * download. WWW advances on its own, so Update does nothing and all state is read straight from
 * the WWW object. Once LoadAssetBundle hands out the bundle, the loader disposes itself; the
 * loaded flag then keeps IsDone true, while Error reports null and Progress reports 1.
 */
using System;
using UnityEngine;

namespace AssetBundler
{
    public class WWWAssetBundleLoad : IDisposable, IAssetBundleLoad
    {
        WWW www;
        Uri url;
        bool isDisposed;
        bool loaded;

        public WWWAssetBundleLoad()
        {
        }

        public void LoadFromCacheOrDownload(Uri url, Hash128 versionHash)
        {
            this.url = url;
            // Unity's cache keys the entry by URL and versionHash, so a changed hash forces a new
            // download.
            this.www = WWW.LoadFromCacheOrDownload(url.ToString(), versionHash);
        }

        public void Download(Uri url)
        {
            this.url = url;
            this.www = new WWW(url.ToString());
        }

        public void Update()
        {
        }

        public bool IsDone
        {
            get {
                // loaded is checked first because www is null after LoadAssetBundle has run.
                return loaded || www.isDone;
            }
        }

        public bool IsPreDone
        {
            get
            {
                return www.isDone;
            }
        }

        public string Error 
        {
            get 
            {
                if (isDisposed) return null;
                if (www.error == null) return null;
                return url.ToString() + " : " + www.error;
            }
        }

        public float Progress 
        {
            get
            {
                if (isDisposed) return 1f;
                return www.progress;
            }
        }

        public AssetBundle LoadAssetBundle()
        {
            if (isDisposed) return null;
            if (!IsDone) return null;
            loaded = true;

            // The bundle is read before Dispose, which releases www and sets it to null.
            var assetBundle = www.assetBundle;
            Dispose();

            return assetBundle;
        }

        public void LoadAssetBundleAsync(Action<AssetBundle> onComplete, Action<Exception> onError)
        {
            // Runs synchronously; a failed download goes to onError, as it holds no bundle.
            if (Error != null)
            {
                onError(new Exception(Error));
                return;
            }
            onComplete(LoadAssetBundle());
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
        }

        public void ReportGlobalError(Exception ex)
        {
        }

        public void OnPause(bool isPause)
        {
        }
    }
}
