/*
 * Asks the shared manager to fetch a bundle without loading any asset from it, reporting through
 * progress, completion and error callbacks. It latches like AssetRequest: once completed or
 * disposed, Load, CallComplete and CallError are ignored, while CallProgress stops only after
 * disposal. Dispose just sets the flag and unloads nothing.
 */
using System;
using System.IO;

namespace AssetBundler
{
    public class DownloadRequest : AssetRequestBase
    {
        string assetBundleName;
        string assetName;
        Action<float> onProgress;
        Action onComplete;
        Action<Exception> onError;
        bool isCompleted;
        bool isDisposed;

        public DownloadRequest(string assetBundleName)
        {
            // Applies the same ".unity3d" normalisation as AssetRequest, so both request kinds
            // name a bundle the same way.
            this.assetBundleName = Path.ChangeExtension(assetBundleName, "unity3d");
        }

        public string AssetBundleName 
        {
            get 
            {
                return assetBundleName;
            }
        }

        public void Load()
        {
            if (isCompleted || isDisposed) return;
            Manager.Download(this);
        }

        public bool IsCompleted 
        {
            get 
            {
                return isCompleted;
            }
        }

        public bool IsDisposed 
        {
            get 
            {
                return isDisposed;
            }
        }

        public override void Dispose()
        {
            if (!isDisposed)
			{
                isDisposed = true;
			}
        }

		public Action<float> OnProgress 
		{
			set 
			{
				onProgress = value;
			}
		}

		public Action OnComplete 
		{
			set 
			{
				onComplete = value;
			}
		}

		public Action<Exception> OnError 
		{
			set 
			{
				onError = value;
			}
		}

		public void CallError(Exception e)
		{
			if (isCompleted || isDisposed) return;
			if (onError != null) onError(e);
		}

		public void CallComplete()
		{
			if (isCompleted || isDisposed) return;
			// Latched before the callback, so a nested call made from onComplete is ignored.
			isCompleted = true;
			if (onComplete != null) onComplete();
		}

		public void CallProgress(float progress)
		{
			if (isDisposed) return;
			if (onProgress != null) onProgress(progress);
		}
    }
}
