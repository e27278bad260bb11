using UnityEngine;
using Xunit;

/// <summary>Job 5, asset bundles: the manifest and then a bundle come from the asset host and are kept in the cache.</summary>
public class AssetBundleTests
{
	/// <summary>The game started, its environment set by the version check, and the manifest loaded.</summary>
	static AssetBundleLoader LoaderWithManifest()
	{
		GameHarness.Start();
		AppConfig.Environment.Update(GameHarness.Await(Api.GameApi.CheckVersionEndpoint(), 5000));
		var loader = SingletonBehaviour<AssetBundleLoader>.Instance;
		var manifest = loader.Initialize();
		GameHarness.RunUntil(() => manifest.IsDone, 5000);
		return loader;
	}

	[Fact]
	public void TheManifestThenABundleComeFromTheAssetHostAndAreCached()
	{
		var loader = LoaderWithManifest();
		var loaded = false;
		loader.Load<Object>("Icons/Item", asset => loaded = asset != null);
		GameHarness.RunUntil(() => loaded, 5000);

		Assert.True(loader.IsCacheExists("Icons/Item"));
	}

	[Fact]
	public void ABundleTheAssetHostFailsToSendEndsInAnError()
	{
		LoaderWithManifest();

		System.Exception error = null;
		using (new ServedAnswer("assetbundles/android/broken.unity3d.status.json", "500"))
		{
			var request = new AssetBundler.AssetRequest<Object>("broken");
			request.OnError = e => error = e;
			request.Load();
			GameHarness.RunUntil(() => error != null, 5000);
		}
	}

	[Fact]
	public void ABundleAbortedWhileItLoadsCanBeLoadedAgain()
	{
		var loader = LoaderWithManifest();

		// A scene change aborts every load, here one that waits for the bundle's bytes.
		loader.Load<Object>("Icons/Item", asset => { });
		loader.AbortAll();
		var loaded = false;
		loader.Load<Object>("Icons/Item", asset => loaded = asset != null);
		GameHarness.RunUntil(() => loaded, 5000);
	}

	[Fact]
	public void AnAssetAskedForBeforeTheManifestIsThereGetsAnError()
	{
		GameHarness.Start();
		System.Exception error = null;
		var request = new AssetBundler.AssetRequest<Object>("icons/item");
		request.OnError = e => error = e;
		request.Load();
		GameHarness.RunUntil(() => error != null, 50);
	}
}
