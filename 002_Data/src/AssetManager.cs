/*
 * Sets up the global asset lookup at startup. Two dictionaries are registered with AssetPool so
 * that lookups hit them before any handler: one is filled from Resources during awake and one by
 * preloading asset bundles. A preload reloads a path only when its bundle is not cached or the
 * path is not registered, and it unloads the old entry first. A coroutine warms up the override
 * animation controllers on a hidden Animator.
 */
using UnityEngine;
using PathologicalGames;
using PoolManagerExtention;
using System.Collections.Generic;
using System.Collections;
using UniLinq;
using UniPromise;
using UniRx;

public class AssetManager : SingletonBehaviour<AssetManager>
{
	// Override AnimationClips with zero length will cause latency.
	// For avoiding the latency case, cache it at first.
	[SerializeField] Prefab obstaclePoolPrefab;
	SpawnPool obstaclePool;

	Dictionary<string, UnityEngine.Object> staticClientAssets = new Dictionary<string, UnityEngine.Object>();
	Dictionary<string, UnityEngine.Object> preloadAssets = new Dictionary<string, UnityEngine.Object>();
	
	public override void SingleAwake()
	{
		// Registration order sets lookup priority: static client assets are searched before
		// preloaded ones.
		AssetPool.AddExternalDictionary(staticClientAssets);
		AssetPool.AddExternalDictionary(preloadAssets);

		LoadClientAssetFromResources("Prefabs/Facility");

		StartCoroutine(PrewarmOverrideAnimations());
		obstaclePool = obstaclePoolPrefab.Instantiate<SpawnPool>();
	}

	bool IsNeedReload(string preloadPath)
	{
		// True if the bundle is missing from the cache or the path is not registered yet; either
		// case forces a reload.
		return !AssetBundleLoader.Instance.IsCacheExists(preloadPath)|| !preloadAssets.ContainsKey(preloadPath);
	}

	public IProgressive PreloadImageAssets()
	{
		var paths = new string[]
		{
			"Icons/Item",
			"Icons/Shop",
			"Icons/Facility",
			"Trade/Icons/TradeCity",
			"Trade/Icons/TradeItem",
			"Trade/WorldMap"
		};

		var needReload = paths.Where(p => IsNeedReload(p)).ToList();
		if (needReload.Count == 0) return DownloadProgresses.Empty;
		
		var progresses = new DownloadProgresses(needReload);
		// Old entries are unloaded before any load starts, so RegisterPreloadAssets can Add the
		// path without hitting a duplicate key.
		needReload.ForEach(path => UnloadPreloadAsset(path) );
		needReload.ForEach(path => AssetBundleLoader.Instance.Load<UnityEngine.Object>(path, asset => RegisterPreloadAssets(path, asset), n => progresses.Update(path, n)));
		return progresses;
	}

	// 実際は多くないが、ロードタイムが長いAssetBundleを早めに読み込んでしまうことで
	// 次回起動時にチュートリアルの無音/無振動のバグを防ぐ対策
	public IProgressive PreloadSoundAssets()
	{
		var path = "Sounds/SE/SEDB";

		if (!IsNeedReload(path)) return DownloadProgresses.Empty;

		var paths = new List<string>() { path };
		var progresses = new DownloadProgresses(paths);
		// The old SEDB is removed from the sound manager before reloading; the new one is added
		// once the bundle arrives.
		SoundManager.Instance.ClearAdditionalSEDB();
		UnloadPreloadAsset(path);
		AssetBundleLoader.Instance.Load<UnityEngine.Object>(path, sedb =>
		{
			RegisterPreloadAssets(path, sedb);
			SoundManager.Instance.AddSEDB(sedb as SEDB);
		}, n => progresses.Update(path, n));
		return progresses;
	}

	IEnumerator PrewarmOverrideAnimations()
	{
		yield return new WaitForSeconds(0.5f);// サウンドなどの起動直後の豪華な処理が終わってからにしたいので

		var aadb = SharedDB.Find<AvatarAnimationDB>();
		var dummy = new GameObject();
		dummy.transform.parent = this.transform;
		var animator = dummy.AddComponent<Animator>();
		foreach (var animation in aadb.animations)
		{
			animator.runtimeAnimatorController = animation.front;
			// ゼロアニメで発生
			yield return null;// アニメの適用はUpdateの実行直前らしい
			animator.runtimeAnimatorController = animation.back;
			yield return null;
		}
		animator.runtimeAnimatorController = null;

		Destroy(animator);
		Destroy(dummy);
	}

	void RegisterPreloadAssets(string path, UnityEngine.Object asset)
	{
		if (asset == null) { return; }

		// A BindAsset also registers each sub-object under path/name, e.g. "Icons/Item" with a
		// sub-object named "Sword" gives "Icons/Item/Sword"; a null sub-object aborts with an
		// exception.
		if (asset is BindAsset)
		{
			var bindAsset = asset as BindAsset;
			foreach (var subAsset in bindAsset.objects)
			{
				if (subAsset == null)
				{
					var error = "Preload assets failed. === ファイルがあるか、BindIconを実行してるか、など確認してください === " + path;
					throw new System.Exception(error);
				}
				var key = path + "/" + subAsset.name;
				if (!preloadAssets.ContainsKey(key))
				{
					preloadAssets.Add(key, subAsset);
				}
			}
		}
		// The path itself maps to the whole asset, and Add throws if the path is already present.
		preloadAssets.Add(path, asset);
	}
	
	void LoadClientAssetFromResources(string path)
	{
		var assets = Resources.LoadAll(path);
		var pathes = new List<string>();
		foreach (var asset in assets)
		{
			// Keys mirror the Resources path, e.g. an asset named Shop becomes
			// "Prefabs/Facility/Shop"; the first asset with a given name wins.
			var nameKey = path + "/" + asset.name;
			if (!staticClientAssets.ContainsKey(nameKey))
			{
				staticClientAssets.Add(nameKey, asset);
				pathes.Add(nameKey);
			}
		}
	}
	
	void UnloadPreloadAsset(string path)
	{
		if (!preloadAssets.ContainsKey(path))
		{
			return;
		}
		
		var asset = preloadAssets[path];
		
		if (asset is BindAsset)
		{
			var bindAsset = asset as BindAsset;
			foreach (var subAsset in bindAsset.objects)
			{
				if (subAsset == null) continue;
				
				var key = path + "/" + subAsset.name;
				preloadAssets.Remove(key);
			}
		}
		
		preloadAssets.Remove(path);
		AssetUtil.Unload(asset);
	}

	public bool IsLoaded(string path)
	{
		return AssetPool.IsLoaded(path);
	}

	public void Get<T>(string path, System.Action<T> onSuccess) where T : UnityEngine.Object
	{
		AssetPool.Load<T>(path).Done(a => {
			// The callback runs only while its target still exists; Equals(null) also catches
			// destroyed Unity objects, and static-method callbacks have a null Target and are
			// skipped.
			if (onSuccess != null && onSuccess.Target != null && !onSuccess.Target.Equals(null))
			{
				onSuccess(a);
			}
		});
	}

	public void Cleanup()
	{
		//Clear Instantiated objects. for preventing Animation of Pool (It's bug of Animation Component)
		obstaclePool.DespawnReparentAll();
		AssetPool.Cleanup();
	}

	public void UnloadUnusedAssets()
	{
		// Disposes pooled handlers not touched since the last Cleanup, then lets Unity free
		// unreferenced assets.
		AssetPool.UnloadUntouchedAssets();
		Resources.UnloadUnusedAssets();
	}
}
