/*
 * Singleton list of Prefab wrappers looked up by their GameObject's name; a miss logs an error and
 * returns null.
 */
using System;
using UnityEngine;

public class SharedPrefab : SingletonBehaviour<SharedPrefab>
{
	public Prefab[] prefabs;

	public static Prefab Find(string name)
	{
		var ret = Array.Find(Instance.prefabs, c => c.gameObject.name == name);

		if (ret == null)
		{
			Debug.LogError("Not found Prefab - " + name);
		}

		return ret;
	}

	public static T Find<T>(string name) where T : Component
	{
		var ret = Find(name);

		// Returns the component on the prefab asset itself, not on an instance.
		return ret.gameObject.GetComponent<T>();
	}
}
