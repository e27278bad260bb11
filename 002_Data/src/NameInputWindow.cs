/*
 * Name entry window prefilled with the avatar's name. OK passes the window and the entered text to
 * onOK, if it is set.
 */
using UnityEngine;

public class NameInputWindow : WindowUI
{
	[SerializeField] UIInput nameInput;

	public System.Action<NameInputWindow, string> onOK = null;

	public void ReceiveSettings(AvatarModel avatar)
	{
		nameInput.value = avatar.name;
	}

	public void OnOKButton()
	{
		if (onOK != null) {
			onOK(this, nameInput.value);
		}
	}
}
