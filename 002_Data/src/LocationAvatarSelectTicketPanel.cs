/*
 * Shows a ticket icon sprite in a window during date selection.
 */
using UnityEngine;

/// <summary>
/// デート選択用チケット表示パネル
/// </summary>
public class LocationAvatarSelectTicketPanel : WindowUI
{
	[SerializeField] UI2DSprite sprite;

	public void Initialize(Sprite iconSprite)
	{
		this.sprite.sprite2D = iconSprite;
	}
}
