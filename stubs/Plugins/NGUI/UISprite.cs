// Stand-in for NGUI's UISprite: a widget that shows a named sprite of an atlas; it keeps the name and draws nothing.
public class UISprite : UIBasicSprite
{
	string mSpriteName;

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}
