/*
 * Keeps a two-sprite list for a UI2DSprite and flips between them: SetSprites shows the first, and
 * each ToggleSprite moves to the next (wrapping back to the first), shows it and fires onToggle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class RoulettePrizeSpriteSwitcher : MonoBehaviour {

	[SerializeField]
	private UI2DSprite sprite;
	private List<Sprite> sprites = new List<Sprite>();
	private int current;

	public Action onToggle;

	public void SetSprites(Sprite before, Sprite after) {
		sprites.Clear();
		sprites.Add(before);
		sprites.Add(after);
		current = 0;
		sprite.sprite2D = sprites[current];
	}

	public void ToggleSprite() {
		current++;
		if (current >= sprites.Count) {
			current -= sprites.Count;
		}
		sprite.sprite2D = sprites[current];

		if (onToggle != null) onToggle();
	}

}
