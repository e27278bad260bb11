// Stand-in for UnityEngine.Resources: the assets built into the game, here blank placeholders; a data file that ships with
// the game (Resources/<path>.<extension> in the player's folder) is a text asset of its bytes.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Assets.Cache s_Cache = new Assets.Cache();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", path);
			var shipped = systemTypeInstance == typeof(TextAsset) && Directory.Exists(Path.GetDirectoryName(file))
				? Directory.GetFiles(Path.GetDirectoryName(file), Path.GetFileName(file) + ".*").FirstOrDefault() : null;
			if (shipped != null)
				return new TextAsset(File.ReadAllBytes(shipped)) { name = Path.GetFileName(path) };
			return s_Cache.Load(path, systemTypeInstance);
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		// What a folder holds is not known here: nothing.
		public static Object[] LoadAll(string path)
		{
			return new Object[0];
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			if (assetToUnload is GameObject || assetToUnload is Component)
			{
				Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components or AssetBundles");
				return;
			}
			s_Cache.Unload(assetToUnload);
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.Finish();
			return op;
		}
	}
}
