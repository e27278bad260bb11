// Stand-in for UnityEngine.AssetBundle and its requests: a loaded bundle gives blank placeholder assets.
using System;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly Assets.Cache m_Assets = new Assets.Cache();
		internal byte[] m_Bytes;

		AssetBundle(string name, byte[] bytes)
		{
			this.name = name;
			m_Bytes = bytes;
		}

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			// Any non-null bytes give a bundle here, and its contents are never read; Unity
			// returns null for data that is not an asset bundle.
			return binary == null ? null : new AssetBundle("", binary);
		}

		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
		{
			return new AssetBundleCreateRequest(LoadFromMemory(binary));
		}

		internal static AssetBundle FromDownload(string url, byte[] bytes)
		{
			var name = url;
			var q = name.IndexOf('?');
			if (q >= 0)
				name = name.Substring(0, q);
			return new AssetBundle(name.Substring(name.LastIndexOf('/') + 1), bytes);
		}

		public Object LoadAsset(string name)
		{
			return LoadAsset(name, typeof(Object));
		}

		public Object LoadAsset(string name, Type type)
		{
			if (!this)
				return null;
			return m_Assets.Load(name, type);
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return LoadAsset(name, typeof(T)) as T;
		}

		public AssetBundleRequest LoadAssetAsync(string name)
		{
			return LoadAssetAsync(name, typeof(Object));
		}

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			// The request is finished before it is returned, unlike Unity, where it completes on a
			// later frame.
			return new AssetBundleRequest(LoadAsset(name, type));
		}

		/// <summary>
		/// unloadAllLoadedObjects is ignored: the loaded assets stay alive, unlike Unity, which
		/// destroys them when it is true.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			m_Assets.Clear();
			DestroyImmediate(this);
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		readonly Object m_Asset;

		internal AssetBundleRequest(Object asset)
		{
			m_Asset = asset;
			Finish();
		}

		public Object asset
		{
			get { return m_Asset; }
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		readonly AssetBundle m_AssetBundle;

		internal AssetBundleCreateRequest(AssetBundle bundle)
		{
			m_AssetBundle = bundle;
			Finish();
		}

		public AssetBundle assetBundle
		{
			get { return m_AssetBundle; }
		}
	}

	// A bundle manifest that lists nothing: no dependencies and no known hashes.
	public class AssetBundleManifest : Object
	{
		AssetBundleManifest()
		{
		}

		public string[] GetAllDependencies(string assetBundleName)
		{
			return new string[0];
		}

		public Hash128 GetAssetBundleHash(string assetBundleName)
		{
			return default(Hash128);
		}
	}
}
