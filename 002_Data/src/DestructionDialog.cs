/*
 * Tool dialog whose selection result comes from a listener the caller sets. The listener is only
 * called when the drag touches this dialog's own target. SetToolItem shows the tool item on the
 * dragged content.
 */
using UnityEngine;
using System;
using Model;

public class DestructionDialog : CollectDialogBase {
	private Func<GameObject, bool> selectListener;

	public static DestructionDialog Generate(GameObject target, Vector3 offset) {
		var ui = SingletonBehaviour<UIManager>.Instance.PresentUI<DestructionDialog>("DestructionDialog");
		ui.Initialize(target.transform, offset);
		return ui;
	}
		
	public void SetToolItem(ItemModel toolItem) {
		var inventoryItem = content.GetComponent<InventoryItem>();
		inventoryItem.Initialize(toolItem);
	}

	public void SetOnSelectListener(Func<GameObject, bool> listener) {
		selectListener = listener;
	}

	public override bool OnSelect(GameObject facilityObj) {
		base.OnSelect(facilityObj);

		// Unity's Equals override treats destroyed objects as null. A missing target returns
		// false, which closes the dialog, while other objects return true so dragging continues.
		if (target.Equals(null) || target.gameObject.Equals(null)) {
			return false;
		} else if (!target.gameObject.Equals(facilityObj)) {
			return true;
		}

		if (selectListener == null) {
			return false;
		}
		var isSelected = selectListener(facilityObj);
		return isSelected;
	}
}
