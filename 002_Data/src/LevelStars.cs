/*
 * Shows three star sprites for a level. For example, level 2 enables the first two stars, and 0 or
 * below enables none.
 */
using System;
using UnityEngine;

[Serializable]
public struct LevelStars
{
	public UISprite firstStarSprite;
	public UISprite secondStarSprite;
	public UISprite thirdStartSprite;

	public void SetSprites(int level)
	{
		firstStarSprite.enabled = level > 0;
		secondStarSprite.enabled = level > 1;
		thirdStartSprite.enabled = level > 2;
	}
}
