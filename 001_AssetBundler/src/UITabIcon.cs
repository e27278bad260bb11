/*
 * Exposes the name of the UISprite on the same object, fetched lazily, so callers can swap a tab's
 * icon.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class UITabIcon : MonoBehaviour
{
	private UISprite sprite;

	private UISprite Sprite
	{
		get
		{
			if (sprite == null)
			{
				sprite = GetComponent<UISprite>();
			}
			return sprite;
		}
	}

	public string SpriteName
	{
		get
		{
			return Sprite.spriteName;
		}
		set
		{
			Sprite.spriteName = value;
		}
	}
}
