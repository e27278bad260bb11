/*
 * Sets a tab sprite's depth from two serialized values, 1 for selected and -1 otherwise by
 * default. The Selected setter and SetDepth do the same thing.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class UITabDepth : MonoBehaviour
{
	private UISprite sprite;

	[SerializeField]
	private int selected = 1;

	[SerializeField]
	private int unSelected = -1;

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

	public bool Selected
	{
		set
		{
			Sprite.depth = value ? selected : unSelected;
		}
	}

	public void SetDepth(bool isSelected)
	{
		Sprite.depth = isSelected ? selected : unSelected;
	}
}
