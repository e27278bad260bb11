/*
 * Sickle tool dialog that collects any finished plowed field the drag touches. It returns false
 * only when that collection fails, which closes the dialog. It switches to the wide finger-point
 * camera instead of the fixed one used by the base dialog.
 */
using UnityEngine;
using Model;

public class SickleDialog : CollectDialogBase {
	public static SickleDialog Generate(GameObject target, Vector3 offset) {
		var ui = SingletonBehaviour<UIManager>.Instance.PresentUI<SickleDialog>("SickleDialog");
		ui.Initialize(target.transform, offset);
		return ui;
	}

	public override bool OnSelect(GameObject facilityObj) {
		base.OnSelect(facilityObj);

		bool returnValue						= true;
		var plowField							= facilityObj.GetComponent<PlowFieldFacility>();
		if(plowField != null && plowField.FacilitySlot.IsCompleted) {
			returnValue							= plowField.FacilitySlot.Collect();
		}
		return returnValue;
	}

	protected override void OnSelectedCamera() {
		IngameCamera.Instance.ToNormalCamera(NormalCamera.Mode.WideFingerPoint, true);
	}
}
