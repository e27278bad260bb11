/*
 * Adds nothing to the field avatar setup; ApplySettings only calls the base.
 */
using UnityEngine;

public class AvatarChildSettings : AvatarSettings 
{
	#region Settings
	protected override void ApplySettings()
	{
		base.ApplySettings();
	}
	#endregion
}
