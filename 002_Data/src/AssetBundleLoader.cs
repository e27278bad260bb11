/*
 * Puts the static request layer of the asset bundle library behind a singleton. Initialize must
 * run first: it removes the legacy cache folder and points the request layer at the configured
 * asset host while reporting manifest download progress. Load and UpdateCache start requests with
 * lowercased names, and the cache and version queries lowercase names the same way. ClearCache
 * wraps the callback-based cache cleaning in a promise that resolves when it finishes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections;
using AssetBundler;

public class AssetBundleLoader : SingletonBehaviour<AssetBundleLoader>
{
	public bool IsBusy { get { return AssetRequestBase.IsBusy; } }
	public int BusyNum { get { return AssetRequestBase.BusyNum; } }
	public int BusySemaphoreNum { get { return AssetRequestBase.BusySemaphoreNum; } }

	public IProgressive Initialize()
	{
		// Progress is tracked under the single key "manifest", which the progress callback below
		// updates.
		var progresses = new string[] { "manifest" }.ToList().Let(it => new DownloadProgresses(it));

		MigrateToUnity5AssetBundle();
		
		AssetRequestBase.Initialize(
			new System.Uri(AppConfig.Environment.AssetHost),
			p => progresses.Update("manifest", p),
			() => { },
			e => { throw e; }
		);

		return progresses;
	}

	public AssetRequest<T> Load<T>(string name, Action<T> onComplete, Action<float> onProgress = null) where T : UnityEngine.Object
	{
		// The request has already started loading when it is returned, and its errors are rethrown
		// from the error callback.
		return new AssetBundler.AssetRequest<T>(name.ToLower()).Also(it =>
		{
			it.OnProgress = onProgress;
			it.OnComplete = onComplete;
			it.OnError = e => { throw e; };
			it.Load();
		});
	}

    public void AbortAll()
    {
        AssetRequestBase.AbortAll();
    }

	public void Unload(UnityEngine.Object asset)
	{
		AssetUtil.Unload(asset);
	}

	public bool IsCacheExists(string name)
	{
		return AssetBundler.AssetRequestBase.IsCached(name.ToLower());
	}

	public Hash128 AssetVersion(string name)
	{
		return AssetBundler.AssetRequestBase.VersionHash(name.ToLower());
	}

	public void UpdateCache(string name, Action<float> onProgress = null)
	{
		new AssetBundler.DownloadRequest(name.ToLower()).Also(it =>
		{
			it.OnProgress = onProgress;
			it.OnError = e => { throw e; };
			it.Load();
		});
	}

	private void MigrateToUnity5AssetBundle()
	{
		if (Directory.Exists(AssetConfig.LegacyCachePath)) IODispatcher.Instance.Delete(AssetConfig.LegacyCachePath);
	}
	
	[ContextMenu("CacheClear")]
	public UniPromise.Promise<UniRx.Unit[]> ClearCache()
	{
		// Cache-clearing promises are joined with AllDone; only the manager cache is in the array,
		// so the result holds one element.
		return
			new UniPromise.Promise<UniRx.Unit>[]
			{
				ClearManagerCache()
			}
			.AllDone();
	}

	private UniPromise.Promise<UniRx.Unit> ClearManagerCache()
	{
		return new UniPromise.Deferred<UniRx.Unit>().Also(it =>
		{
			AssetBundler.AssetRequestBase.CleanCache(() => it.Resolve(UniRx.Unit.Default));
		});
	}

	private UniPromise.Promise<UniRx.Unit> CleanOldOfficialCache()
	{
		return new UniPromise.Deferred<UniRx.Unit>().Also(it =>
		{
			StartCoroutine(CleanOldOfficialCacheFlow(() => it.Resolve(UniRx.Unit.Default)));
		});
	}

	IEnumerator CleanOldOfficialCacheFlow(Action complete)
	{
		// Caching.CleanCache is called only after Unity reports the cache as ready.
		yield return new WaitUntil(() => Caching.ready);
		Caching.CleanCache();
		complete.Invoke();
	}
}
