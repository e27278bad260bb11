/*
 * Shows the basket tool dialog over a target and collects any finished tree slot the drag touches;
 * a false result makes the shared drag handling close the dialog.
 */
using UnityEngine;
using Model;

public class BasketDialog : CollectDialogBase {
	public static BasketDialog Generate(GameObject target, Vector3 offset) {
		var ui = SingletonBehaviour<UIManager>.Instance.PresentUI<BasketDialog>("BasketDialog");
		ui.Initialize(target.transform,offset);
		return ui;
	}

	public override bool OnSelect(GameObject facilityObj) {
		base.OnSelect(facilityObj);

		var returnValue = true;
		var treeSlot = facilityObj.GetComponent<TreeSlot>();

		// Anything that is not a finished tree slot keeps true, so only a failed Collect closes
		// the dialog.
		if (treeSlot != null && treeSlot.IsCompleted) {
			returnValue = treeSlot.Collect();
		}
		return returnValue;
	}
}
