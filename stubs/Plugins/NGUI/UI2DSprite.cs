// Stand-in for NGUI's UI2DSprite: a widget that shows a Unity sprite; it keeps the sprite and draws nothing.
using UnityEngine;

public class UI2DSprite : UIBasicSprite
{
	[SerializeField] Sprite mSprite;

	public Sprite sprite2D
	{
		get { return mSprite; }
		set { mSprite = value; }
	}

	/// <summary>
	/// The sprite to show next; it replaces the shown one at once.
	/// </summary>
	public Sprite nextSprite
	{
		get { return mSprite; }
		set { mSprite = value; }
	}
}
