/*
 * Applies the NGUI avatar setup first, then the front and back baby bone settings, in that order.
 */
using UnityEngine;

public class AvatarBabyNGUISettings : AvatarNGUISettings 
{
	[SerializeField] BabySetting	front;
	[SerializeField] BabySetting	back;


	#region Settings
	protected override void ApplySettings()
	{
		base.ApplySettings();

		this.front.Apply();
		this.back.Apply();
	}
	#endregion

}
