/*
 * Base settings for field parade avatars. After the base settings apply, it copies the serialized
 * animation settings into the animation control, before any subclass adds its own avatar control.
 */
using UnityEngine;

public abstract class ParadeAvatarSettingsBase : FieldSettings
{
	[SerializeField]
	protected ParadeAvatarAnimationControl animControl;
	[SerializeField]
	protected ParadeAvatarAnimationSettings animSettings;
	[SerializeField]
	protected SpriteRenderer[] bgSprites;

	protected override void ApplySettings()
	{
		base.ApplySettings();
		animControl.Setup(animSettings);
	}
}
