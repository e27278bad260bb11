/*
 * Moves the ingame camera into fixed mode while a tooltip collider is dragged, and restores the
 * tooltip camera, or drag mode without a tooltip, afterward.
 */
using UnityEngine;

public class ToolTipDragDetector : MonoBehaviour {
	ToolTipUI toolTipUI;

	public void Initialize (ToolTipUI toolTipUI) {
		this.toolTipUI = toolTipUI;
	}

	void OnDragStart () {
		SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera (NormalCamera.Mode.Fixed, true);
	}

	void OnDragEnd () {
		// isComparisonがonのBaseUI限定一時対応
		if(toolTipUI != null) {
			SingletonBehaviour<IngameCamera>.Instance.ToToolTipUICamera (toolTipUI);
		} else {
			SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera (NormalCamera.Mode.Drag, true);
		}
	}
}
