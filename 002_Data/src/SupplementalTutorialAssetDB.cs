/*
 * Stores named entries of tutorial titles and prefabs as a Unity asset; FindContent returns the
 * first entry whose name matches exactly, or logs and returns null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SupplementalTutorialAssetDB : ScriptableObject
{
	[Serializable]
	public class Content
	{
		public string name;
		public List<string> titles = new List<string>();
		public List<Prefab> prefabs = new List<Prefab>();
	}

	public Content[] contents;

	public Content FindContent(string name)
	{
		var content = Array.Find(contents, (c) => c.name == name);
		if (content == null) {
			Debug.Log("not found SupplementalTutorialAssetDB: " + name);
			return null;
		}
		return content;
	}
}
