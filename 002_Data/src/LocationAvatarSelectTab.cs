/*
 * Draws one gender tab and forwards clicks to onSelect when a handler is set.
 */
using System;
using UnityEngine;

/// <summary>
/// 男女タブ
/// </summary>
public class LocationAvatarSelectTab : MonoBehaviour
{
	[SerializeField] UIButton tabButton;
	[SerializeField] UISprite tabOff;
	[SerializeField] UISprite tabOn;
	[SerializeField] UISprite icon;

	readonly Color genderInvalidColor = new Color(0.5f, 0.5f, 0.5f);

	public Action onSelect = null;

	public void SetActive(bool flag)
	{
		// The selected tab disables its button so it cannot be clicked again, shows the on sprite
		// and draws its icon in white; other tabs draw the icon in 0.5 grey.
		this.tabButton.enabled = !flag;
		this.tabOff.gameObject.SetActive(!flag);
		this.tabOn.gameObject.SetActive(flag);
		this.icon.color = flag ? Color.white : this.genderInvalidColor;
	}

	public void OnButtonClicked()
	{
		if (this.onSelect != null)
		{
			this.onSelect();
		}
	}
}
