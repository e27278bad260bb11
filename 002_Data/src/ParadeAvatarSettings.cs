/*
 * After the base settings apply, adds a ParadeAvatarControl to the character root and gives it the
 * animation control and background sprites.
 */
using UnityEngine;

public class ParadeAvatarSettings : ParadeAvatarSettingsBase
{
	protected override void ApplySettings()
	{
		base.ApplySettings();
		var control = characterRoot.AddComponent<ParadeAvatarControl>();
		control.Setup(animControl, bgSprites);
	}
}
