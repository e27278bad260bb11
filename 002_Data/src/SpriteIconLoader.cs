/*
 * Loads sprites into one UI2DSprite through AssetPool, tying loaded references to a disposer that
 * is disposed along with the sprite's object. Each Load clears the previous references and the
 * shown sprite, and it shows a loading icon while the path is not yet loaded.
 */
using UnityEngine;
using UniRx;
using UniPromise;

public class SpriteIconLoader
{
	CompositeDisposable disposer = new CompositeDisposable();

	UI2DSprite uiSprite;

	LoadingIcon loading;

	LoadingIconType loadingIconType;
	public enum LoadingIconType
	{
		Mini,
		Normal,
		None,
	}
	
	public SpriteIconLoader(UI2DSprite uiSprite, LoadingIconType loadingType = LoadingIconType.Mini)
	{
		this.uiSprite = uiSprite;
		loadingIconType = loadingType;
		
		disposer.AddTo(uiSprite);
	}

	public UniPromise.Promise<Sprite> Load(string path)
	{
		disposer.Clear();
		uiSprite.sprite2D = null;

		PrepareLoadingIconIfNeed(path);

		return AssetPool.Load<Sprite>(path, disposer)
			.Done(_ =>
			{
				if (loading != null)
				{
					loading.Destroy();
					loading = null;
				}
			})
			.Done(sprite => uiSprite.sprite2D = sprite);
	}

	void PrepareLoadingIconIfNeed(string path)
	{
		if (loadingIconType != LoadingIconType.None && loading == null && !AssetPool.IsLoaded(path))
		{
			loading = LoadingIcon.InstantiateTo(uiSprite.transform, loadingIconType == LoadingIconType.Mini);
		}
	}
}
