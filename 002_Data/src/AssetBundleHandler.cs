/*
 * Loads a single asset of type T from an asset bundle on first demand and shares it with every
 * caller of Load. Each caller gets its own deferred, which is kept in a list until the bundle
 * request completes and resolves them all with the same object; after that, Load returns an
 * already-resolved promise. If every waiting deferred is disposed before completion, the request
 * is disposed and a later Load starts a new one. Unload, reached through the base Dispose, tears
 * down the request, the pending deferreds and the loaded asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using SpriteBundle = AssetBundler.AssetRequest<UnityEngine.Sprite>;
using PrefabBundle = AssetBundler.AssetRequest<UnityEngine.GameObject>;
using BindBundle = AssetBundler.AssetRequest<BindAsset>;
using AssetBundler;
using UniPromise;

public class AssetBundleHandler<T> : AssetHandler where T : UnityEngine.Object
{
	AssetRequest<T> request;
	List<Deferred<UnityEngine.Object>> deferreds;
	// AssetBundleHandler の状態として complete状態であることは変わりがない。
	// AssetBundleLoaderの仕様として、一度Completeした後でもキャッシュ状況を見てロードを行うことがあり、
	// もう一度Completeすることがある。
	// ここで何度complete処理を行っても無意味なので制限する。
	bool completed = false;

	public AssetBundleHandler(string name) : base(name)
	{
		deferreds = new List<Deferred<UnityEngine.Object>>();
	}

	void Request()
	{
		// Bundle names are lowercased here, so callers may pass mixed-case paths.
		request = new AssetBundler.AssetRequest<T>(Name.ToLower());
		request.OnComplete = OnComplete;
		request.OnError = e => { Dispose(); throw e; };
		request.OnAbort = () => {
			if (IsDisposed)
			{
				return;
			}
			if (completed)
			{
				return;
			}
			Dispose();
		};
		request.Load();
	}

	void OnComplete(T obj)
	{
		if (IsDisposed)
		{
			return;
		}
		
		completed = true;
		LoadedAsset = obj;
		deferreds.ForEach(d => d.Resolve(obj));
		deferreds.Clear();
		// The list becomes null, so after completion Load must take the completed branch before it
		// touches deferreds.
		deferreds = null;
		request = null;
	}

	public override Promise<UnityEngine.Object> Load()
	{
		if (IsDisposed)
		{
			return new DisposedPromise<UnityEngine.Object>();
		}

		// キャッシュがあってもCompleteハンドラはここまで Request() なんとかで起こるかもしれない。
		// ｃｐ(CLIENT-803)　Completeのプログレス再生あとにロードが完了するとプログレスが不正になる
		// だけど、リソース自体はキャッシュの参照で Complete ハンドラに来るので使うのには問題ない
		if (completed)
		{
			return new ResolvedPromise<UnityEngine.Object>(LoadedAsset);
		}

		var deferred = new Deferred<UnityEngine.Object>();
		deferreds.Add(deferred);

		deferred.Disposed(() =>
		{
			if (IsDisposed)
			{
				return;// すでにDisposeされたあとの場合は通らない
			}

			deferreds.Remove(deferred);
			if (deferreds.Count == 0 && request != null && LoadedAsset == null)
			{
				request.Dispose();
				request = null;
			}
		});

		if (request == null)
		{
			Request();
		}
		return deferred;
	}

	protected override void Unload()
	{
		if (request != null)
		{
			request.Dispose();
			request = null;
		}

		if (deferreds != null)
		{
			deferreds.ForEach(d => d.Dispose());
			deferreds.Clear();
			deferreds = null;
		}
		if (LoadedAsset != null)
		{
			AssetUtil.Unload(LoadedAsset);
		}
	}
}
