/*
 * Holds one retain on an AssetHandler for as long as it lives and releases it on Dispose. Load
 * returns the handler's asset converted to T, at once if it is already loaded, otherwise through a
 * deferred that is disposed together with this reference.
 */
using System;
using System.Text;
using UnityEngine;
using UniPromise;
using UniRx;

public class AssetHandlerReference : IDisposable
{
	AssetHandler handler;

	CompositeDisposable disposables = new CompositeDisposable();

	public AssetHandlerReference(AssetHandler handler)
	{
		this.handler = handler;
		handler.Retain();
	}

	public Promise<T> Load<T>() where T : UnityEngine.Object
	{
		if (handler.LoadedAsset != null)
		{
			return new ResolvedPromise<T>(AssetUtil.Convert<T>(handler.LoadedAsset));
		}

		return new Deferred<T>().Also(deferred =>
		{
			var parentLoad = handler.Load().Done(a => deferred.Resolve(AssetUtil.Convert<T>(a))).AddTo(disposables);
			deferred.AddTo(disposables);
			deferred.Disposed(() => parentLoad.Dispose());
		});
	}

	public void Dispose()
	{
		if (handler != null)
		{
			handler.Release();
		}

		disposables.Dispose();
	}
}
