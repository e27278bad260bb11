/*
 * Frees a loaded asset: a sprite unloads its texture, other non-GameObject assets unload directly,
 * and GameObjects are not unloaded here.
 */
using UnityEngine;

public class AssetResources
{
	public static void Unload(Object obj)
	{
		if(obj is GameObject)
		{
			// MEMO: メモリリークが発生しても、破棄できる方を優先する.
			obj = null;
		}
		else if(obj is Sprite)
		{
			Sprite sprite = obj as Sprite;
			Resources.UnloadAsset(sprite.texture);
		}
		else
		{
			Resources.UnloadAsset(obj);
		}
	}
}
