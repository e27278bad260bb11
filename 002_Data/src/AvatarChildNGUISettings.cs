/*
 * Adds nothing to the NGUI avatar setup; ApplySettings only calls the base.
 */
using UnityEngine;

public class AvatarChildNGUISettings : AvatarNGUISettings
{
	#region Settings
	protected override void ApplySettings()
	{
		base.ApplySettings();
	}
	#endregion
}
