/*
 * Loads the handler's asset synchronously from Resources on the first Load and returns it in an
 * already-resolved promise; a missing asset throws instead of producing a promise.
 */
using System;
using UniPromise;

public class ResourcesAssetHandler<T> : AssetHandler where T : UnityEngine.Object
{
	public ResourcesAssetHandler(string name) : base(name)
	{
	}

	public override Promise<UnityEngine.Object> Load()
	{
		if (IsDisposed)
		{
			return new DisposedPromise<UnityEngine.Object>();
		}

		if (LoadedAsset == null)
		{
			LoadedAsset = UnityEngine.Resources.Load<T>(Name);
		}

		if (LoadedAsset == null)
		{
			throw new Exception(Name + " is not found");
		}

		return new ResolvedPromise<UnityEngine.Object>(LoadedAsset);
	}

	protected override void Unload()
	{
		AssetUtil.Unload(LoadedAsset);
	}
}
