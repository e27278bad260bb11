/*
 * Keeps a process-wide cache of asset handlers keyed by path, created lazily on first access. Load
 * checks the external dictionaries first, then finds or creates a handler: paths under
 * Prefabs/RankFacility/ load from Resources and all others load from asset bundles. Loads given a
 * disposer take a counted reference and move the path to the newest end of an age list; above 200
 * entries, a collection disposes the oldest unreferenced ones. Cleanup clears the touched set and
 * disposes every unreferenced listed handler.
 */
using System;
using System.Collections.Generic;
using UniPromise;
using UniRx;
using UniLinq;
using UnityEngine;

public class AssetPool
{
	const int MaxCache = 200;
	const int MinCache = MaxCache - 20;

	private static AssetPool instance;

	private Dictionary<string, AssetHandler> assetHandlers = new Dictionary<string, AssetHandler>();
	private HashSet<string> touched = new HashSet<string>();

	// 古いものから順に並んでいる
	List<string> disposablePriority = new List<string>();

	// GC内部用
	private List<string> willDispose = new List<string>();

	List<Dictionary<string, UnityEngine.Object>> externalDictionaries = new List<Dictionary<string, UnityEngine.Object>>();

	private AssetPool() { }
	
	static AssetPool Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new AssetPool();
			}
			return instance;
		}
	}

	public static List<string> Assets => new List<string>(Instance.assetHandlers.Keys);
	
	public static List<string> DisposablePriority => new List<string>(Instance.disposablePriority);
	
	void AssetGC(bool hard = false)
	{
		willDispose.Clear();

		for (var i = 0; i < disposablePriority.Count; i++)
		{
			var path = disposablePriority[i];
			// The pool's own Retain counts as one, so a count of 1 means that no
			// AssetHandlerReference holds the handler.
			if (assetHandlers[path].ReferenceCount <= 1)
			{
				willDispose.Add(path);
			}

			// With 201 listed, one pick leaves 200 and the loop goes on; the twenty-first pick
			// leaves 180, which reaches MinCache and stops it.
			if (!hard)
			{
				// 検出したものと合わせてMinCache件以下になったらやめる
				if (disposablePriority.Count - willDispose.Count <= MinCache)
				{
					break;
				}
			}
		}

		for (var i = 0; i < willDispose.Count; i++)
		{
			var path = willDispose[i];
			assetHandlers[path].Dispose();
			assetHandlers.Remove(path);
			disposablePriority.Remove(path);
		}
	}

	AssetHandler FindOrCreateHandler<T>(string path) where T : UnityEngine.Object
	{
		AssetHandler handler = null;
		if (!assetHandlers.TryGetValue(path, out handler))
		{
			if (path.StartsWith("Prefabs/RankFacility/"))
			{
				handler = new ResourcesAssetHandler<T>(path);
			}
			else
			{
				handler = new AssetBundleHandler<T>(path);
			}
			// The pool holds its own retain, so a handler outlives its last reference until
			// collection or unloading disposes it.
			handler.Retain();
			assetHandlers.Add(path, handler);
		}
		else if (handler.IsDisposed)
		{
			// A disposed handler is replaced by a fresh one under the same path.
			assetHandlers.Remove(path);
			return this.FindOrCreateHandler<T>(path);
		} 
		return handler;
	}

	UnityEngine.Object FindFromExternalDictionary(string path)
	{
		UnityEngine.Object external = null;
		for (var i = 0; i < externalDictionaries.Count; i++)
		{
			var d = externalDictionaries[i];
			if (d.TryGetValue(path, out external))
			{
				return external;
			}
		}
		// Null when no dictionary holds the path.
		return external;
	}
	
	Promise<T> LoadInternal<T>(string path, CompositeDisposable disposer = null) where T : UnityEngine.Object
	{
		if (!touched.Contains(path))
		{
			touched.Add(path);
		}

		var external = FindFromExternalDictionary(path);
		if (external != null)
		{
			// External entries bypass handlers, so they are never counted or collected.
			return new ResolvedPromise<T>(AssetUtil.Convert<T>(external));
		}
		
		var handler = FindOrCreateHandler<T>(path);
		if (disposer != null)
		{
			var reference = new AssetHandlerReference(handler);
			reference.AddTo(disposer);

			// GC対象に記録する。古いものから順に並んでいる
			disposablePriority.Remove(path);
			disposablePriority.Add(path);
			if (disposablePriority.Count > MaxCache)
			{
				AssetGC();
			}

			return reference.Load<T>();
		}
		else
		{
			// Without a disposer no reference is taken, and removing the path from the age list
			// keeps AssetGC from disposing it; only UnloadUntouchedAssets can still remove it.
			disposablePriority.Remove(path);
			return handler.Load().Select(a => AssetUtil.Convert<T>(a));
		}
	}
	
	void CleanupInternal()
	{
		touched.Clear();
		AssetGC(true);
	}

	void UnloadUntouchedAssetsInternal()
	{
		var pathes = new List<string>(assetHandlers.Keys);
		foreach (var path in pathes)
		{
			if (touched.Contains(path))
			{
				continue;
			}
			assetHandlers[path].Dispose();
			assetHandlers.Remove(path);
			disposablePriority.Remove(path);
		}
	}

	bool IsLoadedInternal(string path)
	{
		AssetHandler handler = null;
		if (!assetHandlers.TryGetValue(path, out handler))
		{
			return false;
		}
		return handler.IsLoaded;
	}
	
	public static bool IsLoaded(string path)
	{
		return Instance.IsLoadedInternal(path);
	}
	
	public static Promise<T> Load<T>(string path, CompositeDisposable disposer = null) where T : UnityEngine.Object
	{
		return Instance.LoadInternal<T>(path, disposer);
	}

	public static void Cleanup()
	{
		Instance.CleanupInternal();
	}

	public static void UnloadUntouchedAssets()
	{
		Instance.UnloadUntouchedAssetsInternal();
	}

	public static void AddExternalDictionary(Dictionary<string, UnityEngine.Object> dictionary)
	{
		Instance.externalDictionaries.Add(dictionary);
	}

	public static void RemoveExternalDictionary(Dictionary<string, UnityEngine.Object> dictionary)
	{
		Instance.externalDictionaries.Remove(dictionary);
	}
}
