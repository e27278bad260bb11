/*
 * Represents one request to load a single asset of type T from an asset bundle and passes the
 * outcome to callbacks set by the caller. Load hands the request to the shared manager from
 * AssetRequestBase, which later drives it through CallProgress, CallComplete, CallError or
 * CallAbort. Completion and disposal both latch: once either is set, Load, CallComplete and
 * CallError do nothing. The bundle is unloaded through the manager either right after completion
 * or at Dispose, depending on UnloadWhenComplete.
 */
using System;
using UnityEngine;
using System.IO;

namespace AssetBundler
{
	public class AssetRequest<T> : AssetRequestBase where T : UnityEngine.Object
	{
		string assetBundleName;
		string assetName;
		Action<float> onProgress;
		Action<T> onComplete;
		Action<Exception> onError;
		Action onAbort;
		bool isCompleted;
		bool isDisposed;
		bool unloadWhenComplete = true;

		public AssetRequest(string assetBundleName, string assetName)
		{
			// Normalises the bundle name so every request uses the same key form; for example
			// "ui/title" and "ui/title.bytes" both become "ui/title.unity3d".
			this.assetBundleName = System.IO.Path.ChangeExtension(assetBundleName, "unity3d");
			this.assetName = assetName;
		}

		/// <summary>
		/// Derives the asset name from the bundle's file name without its extension:
		/// "ui/title.unity3d" gives "title.unity3d" from GetFileName, then "title".
		/// </summary>
		public AssetRequest(string assetBundleName)
			: this(assetBundleName, System.IO.Path.ChangeExtension(System.IO.Path.GetFileName(assetBundleName), null))
		{
		}

		public override string ToString()
		{
			return String.Format("[AssetRequest: AssetBundleName={0}, AssetName={1}, UnloadWhenComplete={2}, IsCompleted={3}, IsDisposed={4} ]", 
				AssetBundleName,
				AssetName,
				UnloadWhenComplete,
				IsCompleted,
				IsDisposed);
		}

		public string AssetBundleName 
		{
			get 
			{
				return assetBundleName;
			}
		}

		public string AssetName 
		{
			get 
			{
				return assetName;
			}
		}

		public void Load()
		{
			// Returns early once the request is completed or disposed, so a second Load cannot
			// start a duplicate load.
			if (isCompleted || isDisposed) return;
			Manager.LoadAsset<T>(this);
		}

		/// <summary>
		/// Indicates whether to unload the assetBundle when complete or not.
		/// If you access to other AssetBundles which reference the same assetBundle, You should pick true.
		/// If you does not access to, recommend false to prevent double loading.
		/// But when you use LoadAllAssets, Should pick false.
		/// </summary>
		public bool UnloadWhenComplete 
		{
			get 
			{
				return unloadWhenComplete;
			}
			set 
			{
				unloadWhenComplete = value;
			}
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

        void UnloadAssetBundle()
        {
            Manager.UnloadAssetBundle(assetBundleName);
        }

        public override void Dispose()
        {
            if (!isDisposed)
			{
                // CallComplete already unloads when UnloadWhenComplete is true, so this branch
                // covers only the other case and the bundle is not unloaded twice; a request that
                // never completed unloads nothing.
                if (isCompleted && !unloadWhenComplete)
                {
                    UnloadAssetBundle();
                }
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

		public Action<T> OnComplete 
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

		public Action OnAbort 
		{
			set 
			{
				onAbort = value;
			}
		}

		public bool IsActiveAbort 
		{
			get 
			{
				// True once an abort handler has been assigned; assigning null makes it false
				// again.
				return onAbort != null;
			}
		}

		public void CallError(Exception e)
		{
			if (isCompleted || isDisposed) return;
			if (onError != null) onError(e);
		}

		public void CallComplete(T asset)
		{
			if (isCompleted || isDisposed) return;
			// Set before the callback runs, so a nested CallComplete or CallError made from inside
			// onComplete is ignored.
			isCompleted = true;
			if (onComplete != null) onComplete(asset);
            if (unloadWhenComplete)
            {
                UnloadAssetBundle();
            }
		}

		public void CallProgress(float progress)
		{
			if (isDisposed) return;
			if (onProgress != null) onProgress(progress);
		}

		public void CallAbort()
		{
			if (onAbort != null) onAbort();
		}
	}
}
