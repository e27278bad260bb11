/*
 * Serializable pairing of a prefab with its grid UV position.
 */
using System;
using UnityEngine;

[Serializable]
public struct PrefabUV
{
	public Prefab prefab;
	public GridUV uv;
}
