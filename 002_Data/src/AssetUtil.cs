/*
 * Releases and converts loaded Unity objects: Unload disposes objects that implement IDisposable
 * and otherwise asks Resources to unload them, and Convert turns a Texture2D into a Sprite when a
 * Sprite is requested.
 */
using System;
using UnityEngine;

public class AssetUtil
{
	public static void Unload(UnityEngine.Object asset)
	{
		if (asset == null) { return; }

		if (asset is IDisposable)
		{
			var disposable = asset as IDisposable;
			disposable.Dispose();
		}
		else
		{
			UnloadWhenPossible(asset);
		}
	}
	
	static void UnloadWhenPossible(UnityEngine.Object asset)
	{
		if (asset is GameObject)
		{
			// ほぼ効果なし。
			asset = null;
		}
		else if (asset is Sprite)
		{
			var sprite = asset as Sprite;
			// UnloadAsset(asset) ではスプライト生成に利用されているテクスチャが解放されない
			Resources.UnloadAsset(sprite.texture);
		}
		else
		{
			Resources.UnloadAsset(asset);
		}
	}

	public static T Convert<T>(UnityEngine.Object asset) where T : UnityEngine.Object
	{
		if (typeof(T) == typeof(Sprite))
		{
			var texture = asset as Texture2D;
			if (texture != null)
			{
				// The sprite covers the whole texture, with a centred pivot and 1 pixel per unit,
				// so a 128x64 texture becomes a 128x64-unit sprite.
				var sprite = Sprite.Create(
					texture,
					new Rect(0f, 0f, texture.width, texture.height),
					new Vector2(0.5f, 0.5f),
					1.0f
				);
				return sprite as T;
			}
		}

		return asset as T;
	}
}
