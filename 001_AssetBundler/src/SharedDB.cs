/*
 * Singleton registry of ScriptableObject assets keyed by asset name; generic overloads use the
 * type's simple name as the key. Find logs an error on a miss, while Contains checks silently.
 */
using UnityEngine;
using System.Collections.Generic;

public class SharedDB : SingletonBehaviour<SharedDB>
{
	public List<ScriptableObject> dbs;

	public static bool Contains<T>() where T : ScriptableObject
	{
		return Contains(typeof(T).Name);
	}

	public static bool Contains(string name)
	{
		return Instance.dbs.Exists(o => o.name == name);
	}

	public static T Find<T>(string name) where T : ScriptableObject
	{
		// The cast yields null when the named asset is of another type, without logging.
		return Find(name) as T;
	}

	public static T Find<T>() where T : ScriptableObject
	{
		return Find<T>(typeof(T).Name);
	}

	private static ScriptableObject Find(string name)
	{
		var ret = Instance.dbs.Find(o => o.name == name);

		if (ret == null)
		{
			Debug.LogError("Not found DB - " + name);
		}

		return ret;
	}
}
