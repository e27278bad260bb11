/*
 * A tab button that swaps between its enabled and disabled sprites and shows a localized count. It
 * raises onSelect only when clicked while not already active.
 */
using System;
using UnityEngine;

public class ExchangedTab : MonoBehaviour
{
	[SerializeField]
	private UIButton button;
	[SerializeField]
	private UILabel countLabel;
	[SerializeField]
	private UISprite enableSprite;
	[SerializeField]
	private UISprite disableSprite;

	private bool isActive;

	public Action onSelect;

	public void Initialize(bool flag, int count)
	{
		SetActive(flag);
		SetCount(count);
	}

	public void SetActive(bool flag)
	{
		isActive = flag;
		enableSprite.gameObject.SetActive(flag);
		disableSprite.gameObject.SetActive(!flag);
	}

	private void SetCount(int count)
	{
		countLabel.text = Localization.Format("ExchangedAvatarListView.Count", count);
	}

	public void EnableButtons()
	{
		button.isEnabled = true;
	}

	public void DisableButtons()
	{
		button.isEnabled = false;
	}

	/// <summary>
	/// Clicking the active tab only reasserts it; an inactive tab notifies its listener first, then
	/// marks itself active.
	/// </summary>
	public void OnButtonClicked()
	{
		if (!isActive && onSelect != null)
		{
			onSelect();
		}
		SetActive(true);
	}
}
