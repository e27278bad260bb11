// Stand-in for NGUI's UISprite: a widget that shows a named sprite of an atlas; it keeps the name and draws nothing.
using UnityEngine;

public class UISprite : UIBasicSprite
{
	[SerializeField] string mSpriteName;

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}
