// Stand-in for Unity's asset store: blank placeholders of the type asked for, named after their path.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Assets
	{
		// A placeholder asset: a GameObject prefab (with the component asked for), a ScriptableObject,
		// or a blank object of the asset type; null when the type cannot be made.
		internal static Object Placeholder(Type type, string path)
		{
			var name = path;
			var slash = name.LastIndexOf('/');
			if (slash >= 0)
				name = name.Substring(slash + 1);
			if (type == null || type == typeof(Object) || type == typeof(GameObject))
				return Engine.CreatePrefab(name);
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract)
					return null;
				var prefab = Engine.CreatePrefab(name);
				return prefab.AddComponent(type);
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				if (type.IsAbstract)
					return null;
				var so = ScriptableObject.CreateInstance(type);
				so.name = name;
				return so;
			}
			if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract)
				return null;
			try
			{
				var asset = (Object)Activator.CreateInstance(type, true);
				asset.name = name;
				return asset;
			}
			catch (MissingMethodException)
			{
				return null;
			}
		}

		// Each path gives the same asset until it is unloaded, as in Unity.
		internal sealed class Cache
		{
			readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();

			internal Object Load(string path, Type type)
			{
				if (type == null || type == typeof(Object))
					type = (Engine.AssetType != null ? Engine.AssetType(path) : null) ?? typeof(GameObject);
				var key = type.FullName + "|" + path;
				Object asset;
				if (m_Assets.TryGetValue(key, out asset) && asset)
					return asset;
				asset = Placeholder(type, path);
				if (asset != null)
				{
					m_Assets[key] = asset;
					if (Engine.AssetBuilder != null)
						Engine.AssetBuilder(asset, path);
				}
				return asset;
			}

			internal void Unload(Object asset)
			{
				foreach (var pair in new List<KeyValuePair<string, Object>>(m_Assets))
					if (pair.Value == asset)
						m_Assets.Remove(pair.Key);
			}

			internal void Clear()
			{
				m_Assets.Clear();
			}
		}
	}
}
