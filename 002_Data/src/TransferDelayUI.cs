/*
 * Places a delay indicator over a facility by projecting the facility's world position to the
 * screen through the in-game camera, then back through the parent UI camera.
 */
using UnityEngine;

public class TransferDelayUI : BaseUI {
	public UISpriteAnimation anim;
	[SerializeField]
	private GameObject		transferDelay;

	public void Initialize(FacilityBase facility) {
		var ingameCam = IngameCamera.Instance.gameObject.GetComponent<Camera>();
		var uiCam = transform.parent.GetComponent<Camera>();
		var facilityPos = ingameCam.WorldToScreenPoint(facility.Position);
		var uiPos = uiCam.ScreenToWorldPoint(facilityPos);
		uiPos.z = 0f;
		transform.position = uiPos;
		// Z is zeroed first to keep the indicator on the UI plane; it is then shifted 120 local
		// units left and up from the facility.
		transform.localPosition += new Vector3(-120f, 120f);
	}
}
