/*
 * Holds two serialized asset GUID strings, one per language, with no behaviour of its own.
 */
using UnityEngine;

public class UITextureLocalize : MonoBehaviour {

	public string jpAssetGUID;
	public string twAssetGUID;
}
