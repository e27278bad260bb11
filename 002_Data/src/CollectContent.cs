/*
 * Draggable tool icon that passes drag events to callbacks assigned by its dialog. An NGUI
 * drag-drop start records the start position and shows the recognizer. Finger-gesture updates then
 * report the object under the finger and move the icon to that finger. A release fires OnRelease,
 * unless the icon was dropped on the dialog's own panel, in which case it snaps back.
 */
using System;
using UnityEngine;

public class CollectContent : UIDragDropItem {
	[SerializeField]
	private GameObject		recognizer;

	protected Vector3		startLocalPos;

	public Action			OnFieldDrop;
	public Action			OnRelease;
	/// <summary>
	/// Returns whether the touched object was handled; a false result or a null delegate makes
	/// OnSelection fire OnRelease.
	/// </summary>
	public Func<GameObject, bool>	OnSelect;
	public Action			OnUnSelect;
	public Action			OnDragStart;
	public Action			OnDragReset;

	private UIPanel		parentMainPanel;

	public void Initialize(UIPanel mainPanel) {
		parentMainPanel = mainPanel;
	}

	protected override void Start() {
		base.Start();
		recognizer.SetActive(false);
	}

	protected override void OnDragDropStart () {
		base.OnDragDropStart();
		startLocalPos		= mTrans.localPosition;
		recognizer.SetActive(true);

		if(OnDragStart != null) OnDragStart();
	}
		
	protected override void OnDragDropRelease (GameObject surface) {
		// Dropping back onto the owning dialog's panel counts as a cancel. Initialize must run
		// before any release, because this comparison reads parentMainPanel.
		if(surface != parentMainPanel.gameObject) {
			if(OnRelease != null) OnRelease ();
		}
		else {
			if(OnDragReset != null) OnDragReset();
			transform.localPosition = startLocalPos;
			recognizer.SetActive(false);
		}

		base.OnDragDropRelease(surface);
	}

	public void OnFingerGestureDrag(DragGesture gesture) {
		switch (gesture.Phase) {
		case ContinuousGesturePhase.Started:
			OnDropToFiled();
			break;
		case ContinuousGesturePhase.Updated:
			if(gesture.Selection != null) OnSelection(gesture.Selection);
			else OnUnSelection();

			// Only the first finger steers the icon, and its screen point is mapped through the UI
			// camera.
			FingerGestures.Finger finger	= gesture.Fingers[0];
			UpdatePosition(finger.Position);
			break;
		case ContinuousGesturePhase.Ended:
			break;
		}
	}

	public void OnDropToFiled() {
		if(OnFieldDrop != null) OnFieldDrop();
	}

	private void OnSelection(GameObject go) {
		var isSelected = OnSelect != null && OnSelect(go);

		if(!isSelected && OnRelease != null) OnRelease();
	}

	private void OnUnSelection() {
		if(OnUnSelect != null) OnUnSelect();
	}

	private void UpdatePosition(Vector3 fingerPosition) {
		transform.position	= UICamera.mainCamera.ScreenToWorldPoint(fingerPosition);
	}
}
