/*
 * After the field setup, adds an AvatarControl to the character root and sets it up with the
 * background sprites assigned in the inspector.
 */
using UnityEngine;

public class AvatarSettings : FieldSettings
{
	[SerializeField] SpriteRenderer[] bgSprites;

	#region Settings
	protected override void ApplySettings()
	{
		base.ApplySettings();

		var avatarControl = characterRoot.AddComponent<AvatarControl>();
		avatarControl.Setup(this.bgSprites);
	}
	#endregion

}
