/*
 * NGUI version of the parade settings base. After the base settings apply, it copies the animation
 * settings into the animation control.
 */
using UnityEngine;

public abstract class ParadeNGUIAvatarSettingsBase : NGUISettings
{
	[SerializeField]
	protected ParadeAvatarAnimationControl animControl;
	[SerializeField]
	protected ParadeAvatarAnimationSettings animSettings;

	protected override void ApplySettings()
	{
		base.ApplySettings();
		this.animControl.Setup(animSettings);
	}
}
