using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the face icons of avatars. Each Generate gives a new icon whose texture is set, firing its
/// OnReady, once the avatar's atlas is packed, never within the Generate call itself.
/// </summary>
public class AvatarIconManager : SingletonBehaviour<AvatarIconManager>
{
	private readonly List<AvatarAtlas> pendingAtlases = new List<AvatarAtlas>();

	public AvatarIcon Generate(AvatarModel model)
	{
		var icon = new AvatarIcon();
		var atlas = AtlasManager.Instance.GetAvatarAtlas(model);
		atlas.Retain();
		pendingAtlases.Add(atlas);
		StartCoroutine(Draw(icon, atlas));
		return icon;
	}

	IEnumerator Draw(AvatarIcon icon, AvatarAtlas atlas)
	{
		// Waits at least one frame, so the caller can set OnReady first.
		do
		{
			yield return null;
		}
		while (!atlas.IsReady);

		pendingAtlases.Remove(atlas);
		atlas.Release();
		icon.Texture = new Texture2D(AvatarIcon.Width, AvatarIcon.Height);
	}

	/// <summary>
	/// Drops the icons still being made; their OnReady never fires.
	/// </summary>
	public void Cleanup()
	{
		StopAllCoroutines();
		foreach (var atlas in pendingAtlases)
		{
			atlas.Release();
		}
		pendingAtlases.Clear();
	}

	public Coroutine CacheAllClear()
	{
		Cleanup();
		return StartCoroutine(Cleared());
	}

	IEnumerator Cleared()
	{
		yield break;
	}
}
