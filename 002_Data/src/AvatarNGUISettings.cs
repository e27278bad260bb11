/*
 * After the NGUI layer setup, adds an NGUIAvatarControl to the character root and calls its Setup.
 */
using UnityEngine;

public class AvatarNGUISettings : NGUISettings 
{
	protected override void ApplySettings()
	{
		base.ApplySettings();

		var avatarNGUIControl = characterRoot.AddComponent<NGUIAvatarControl>();
		avatarNGUIControl.Setup();
	}
}
