/*
 * After the base settings apply, adds a ParadeKnightControl to the character root and gives it the
 * animation control and background sprites.
 */
using UnityEngine;

public class ParadeKnightSettings : ParadeAvatarSettingsBase
{
	protected override void ApplySettings()
	{
		base.ApplySettings();
		var control = characterRoot.AddComponent<ParadeKnightControl>();
		control.Setup(animControl, bgSprites);
	}
}
