/*
 * Extends the base setup in three steps. It tags the character root "Player" and adds a trigger
 * CircleCollider2D with the inspector centre and radius. It then moves every object Util.ScanTree
 * visits from the root onto the Avatar layer.
 */
using UnityEngine;

public class FieldSettings : CharacterSettingsBase
{
	protected const string playerTag = "Player";
	protected const string layerName = "Avatar";

	[SerializeField] Vector2	colliderCenter;
	[SerializeField] float 		colliderRadius;

	#region Settings
	protected override void ApplySettings()
	{
		base.ApplySettings();

		// set player tag
		this.characterRoot.tag = playerTag;

		// collider settings
		var circle = this.characterRoot.AddComponent<CircleCollider2D>();
		circle.isTrigger = true;
		circle.offset = this.colliderCenter;
		circle.radius = this.colliderRadius;

		// set avatar layer 
		var layer = LayerMask.NameToLayer(layerName);
		Util.ScanTree(this.characterRoot, delegate(GameObject g)
		{
			g.layer = layer;
		});
	}
	#endregion
}
