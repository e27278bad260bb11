/*
 * Singleton list of materials looked up by name; a miss logs an error and returns null.
 */
using System;
using UnityEngine;

public class SharedMaterial : SingletonBehaviour<SharedMaterial>
{
	public Material[] materials;
	
	public static Material Find(string name)
	{
		var ret = System.Array.Find(Instance.materials, (Material m) => m.name == name);
		if (ret == null)
		{
			Debug.LogError("Not found Material - " + name);
		}

		return ret;
	}
}
