/*
 * Base for tool dialogs. Initialize wires the content's drag callbacks to this class, so
 * subclasses only override OnSelect and OnSelectedCamera. The first selection hides the main panel
 * and switches the camera. A release or a direct Close stops the drag, returns the camera to drag
 * mode and raises OnClose.
 */
using UnityEngine;
using System;
using Model;

public class CollectDialogBase : ToolTipUI {
	public Action		OnClose;
	[SerializeField]
	private UIPanel dragObjectRootPanel;

	[SerializeField] protected CollectContent	content;
	public override void Initialize(Transform target, Vector3 offset, Vector3? localOffset=null) {
		base.Initialize(target, offset, localOffset);
		content.Initialize(mainPanel);
		content.OnFieldDrop		= OnFieldDrop;
		content.OnRelease		= OnItemRelease;
		content.OnSelect		= OnSelect;
		content.OnUnSelect		= OnUnSelect;
		content.OnDragReset		= OnDragReset;
		content.OnDragStart		= OnDragStart;
	}

	void Start ()
	{
		// Draws the dragged icon's panel one depth above the dialog panel, so the icon stays in
		// front of it.
		dragObjectRootPanel.depth = mainPanel.depth + 1;
	}

	private void OnDragStart() {
	}

	private void OnDragReset() {
	}

	public virtual bool OnSelect(GameObject facilityObj) {
		// The panel stays hidden afterwards, so later selections during the same drag skip the
		// camera switch.
		if (mainPanel.gameObject.activeSelf) {
			mainPanel.gameObject.SetActive (false);

			OnSelectedCamera();
		}
		// Returns false; subclasses that want the dialog to stay open override this and return
		// their own result.
		return false;
	}

	public virtual void OnUnSelect() {
	}

	protected virtual void OnSelectedCamera() {
		IngameCamera.Instance.ToNormalCamera(NormalCamera.Mode.Fixed, true);
	}

	private void OnFieldDrop() {
	}

	private void OnItemRelease() {
		Close(false);
	}

	public override void Close(bool animation) {
		if(content != null) content.StopDragging();
		IngameCamera.Instance.ToNormalCamera(NormalCamera.Mode.Drag, true);
		base.Close(animation);
		if(OnClose != null)OnClose();
	}
}
