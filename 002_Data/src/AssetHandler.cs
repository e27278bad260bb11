/*
 * Base class for reference-counted loaders that each hold at most one loaded asset. Retain and
 * Release adjust a count, and a Release that leaves it at zero or below disposes the handler.
 * Dispose runs once, zeroes the count and passes cleanup to the subclass's Unload.
 */
using System;
using UnityEngine;
using UniPromise;

public abstract class AssetHandler : IDisposable
{
	UnityEngine.Object loadedAsset;
	string name;
	int referenceCount;

	bool completed;
	bool disposed;

	public AssetHandler(string name)
	{
		this.name = name;
	}

	public string Name { get { return name; } }
	public int ReferenceCount { get { return referenceCount; } }
	// AssetHandlerには状態によって一つのAssetしか保持しないという制約がある。
	// AssetBundleの再リクエストなどを並列化するならそれは別隠蔽レベル
	// 隠蔽はUniquenessを提供する仕様として
	public UnityEngine.Object LoadedAsset { get { return loadedAsset; } protected set { loadedAsset = value; } }
	public bool IsLoaded { get { return loadedAsset != null; } }

	public void Retain() { referenceCount++; }
	/// <summary>
	/// A Release on a handler whose count is still zero also disposes it, because the decremented
	/// count is -1.
	/// </summary>
	public void Release() { if (--referenceCount <= 0) Dispose(); }
	
	public bool IsDisposed { get { return disposed; } }

	public abstract Promise<UnityEngine.Object> Load();

	public void Dispose()
	{
		if (disposed)
		{
			return; // 2回Disposeしたらもう何もしない
		}
		disposed = true;

		// リファレンスカウントが合わない時でもキャッシュをクリアしてリロードされるように強制的に0にしておく
		referenceCount = 0;
		
		Unload();
	}

	protected abstract void Unload();
}
