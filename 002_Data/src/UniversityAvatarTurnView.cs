/*
 * Avatar carousel used by the university screens. Each widget refresh scales the avatar panel,
 * sets the name and shows at most one status icon, with the entering icon taking precedence over
 * the enrolled one. The class also shows concentration effects and forwards the detail button to
 * onDetailButton when that is set.
 */
using System;
using UnityEngine;

public class UniversityAvatarTurnView : AvatarSwitchBase
{
	[SerializeField] private UIAvatarNameView nameView;
	[SerializeField] private GameObject entryingIcon;
	[SerializeField] private GameObject enrollingIcon;

	public Action<AvatarModel> onDetailButton;

	protected override void UpdateWidget()
	{
		base.UpdateWidget();

		avatarPanel.SetScale(1.3f);
		nameView.Initialize(avatar);

		SetUniversityIcon();
	}

	private void SetUniversityIcon()
	{
		// Both icons are hidden first, so neither shows for an avatar that is neither entering nor
		// enrolled.
		entryingIcon.SetActive(false);
		enrollingIcon.SetActive(false);

		if (IngameController.Instance.Universities.ExistEntryingAvatar(avatar))
		{
			entryingIcon.SetActive(true);
			return;
		}

		if (avatar.IsEnrolledInUniversity)
		{
			enrollingIcon.SetActive(true);
			return;
		}
	}

	public void ShowConcentrateUpEffect(int value)
	{
		avatarPanel.ShowPowerUpEffect(Localization.Get("UniversityTurnView.Concentration"), value);
	}

	public void ShowConcentrateDownEffect(int value)
	{
		avatarPanel.ShowPowerDownEffect(Localization.Get("UniversityTurnView.Concentration"), value);
	}

	public void OnDetailButton()
	{
		if (onDetailButton != null)
			onDetailButton(avatar);
	}
}
