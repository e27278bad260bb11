/*
 * Tooltip that shows a message next to a target object, drawn at a fixed render queue of 2999
 * whenever it has a main panel.
 */
using Model;
using UnityEngine;

public class MessagePlate : ToolTipUI
{
	[SerializeField]
	protected UILabel label;

	public override void SetRenderQueue()
	{
		if (mainPanel != null) {
			BaseRenderQueue = 2999;
		}
	}

	public void Initialize(GameObject target, Vector3 offset, string message)
	{
		base.Initialize(target.transform, offset);
		this.label.text = message;
	}
}
