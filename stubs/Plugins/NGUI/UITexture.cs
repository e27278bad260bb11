// Stand-in for NGUI's UITexture: a widget that shows a texture; it keeps the texture and draws nothing.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}
}
