/*
 * Extends the base setup by putting every object Util.ScanTree visits under the character root on
 * the NGUI layer.
 */
using UnityEngine;

public class NGUISettings : CharacterSettingsBase
{
	protected const string layerName = "NGUI";

	#region Settings
	protected override void ApplySettings()
	{
		base.ApplySettings();

		// set NGUI layer
		var layer = LayerMask.NameToLayer(layerName);
		Util.ScanTree(this.characterRoot, delegate(GameObject g)
		{
			g.layer = layer;
		});
	}
	#endregion
}
