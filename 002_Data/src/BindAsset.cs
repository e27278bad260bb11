/*
 * Holds a list of assets that can be looked up by object name. Get returns the first match, or
 * null. Dispose passes each asset to AssetResources.Unload.
 */
using System.Collections.Generic;
using UnityEngine;

public class BindAsset : ScriptableObject, System.IDisposable
{
	public List<Object> objects = new List<Object>();

	public BindAsset()
	{
	}

	// 指定した名前のアセットを渡す.
	public Object Get(string name)
	{
		return objects.Find((Object o) => { return (o.name == name); });
	}

	public void Dispose()
	{
		foreach(Object obj in objects)
		{
			AssetResources.Unload(obj);
		}
	}
}
