/*
 * Pairs a resource path with named part paths. AddPartsPath uses Dictionary.Add, so adding a
 * duplicate key throws.
 */
using System.Collections.Generic;
using UnityEngine;

public class BindAssetPath
{
	public string assetPath; // リソースパス.
	public Dictionary<string, string> partsPathList; // 個別部品アセットパスリスト.

	public BindAssetPath()
	{
		partsPathList = new Dictionary<string, string>();
	}

	public void AddPartsPath(string key, string value)
	{
		partsPathList.Add(key, value);
	}
}
