/*
 * After the base settings apply, adds an NGUIParadeAvatarControl to the character root and gives
 * it the animation control.
 */
using UnityEngine;

public class ParadeNGUIAvatarSettings : ParadeNGUIAvatarSettingsBase
{
	protected override void ApplySettings()
	{
		base.ApplySettings();
		var control = characterRoot.AddComponent<NGUIParadeAvatarControl>();
		control.Setup(this.animControl);
	}
}
