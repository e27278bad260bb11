/*
 * Standalone draggable sickle that harvests plowed fields itself, without a dialog callback. A
 * drag-drop start shows the recognizer. A finger-drag start marks the sickle as dropped, and
 * updates move it under the finger and collect any finished plowed field it touches. A release
 * fires OnRelease once it has been dropped; otherwise the sickle snaps back.
 */
using System;
using UnityEngine;
using Model;

public class Sickle : UIDragDropItem {
	[SerializeField]
	private GameObject		recognizer;

	protected Vector3		startLocalPos;
	/// <summary>
	/// Only the finger-drag start sets this, and nothing here clears it, so every later release
	/// fires OnRelease.
	/// </summary>
	private bool			isDroped;

	public Action			OnFieldDrop;
	public Action			OnRelease;

	protected override void Start() {
		base.Start();
		recognizer.SetActive(false);
	}

	protected override void OnDragDropStart () {
		base.OnDragDropStart();
		startLocalPos		= mTrans.localPosition;
		recognizer.SetActive(true);
	}

	protected override void OnDragDropRelease (GameObject surface) {
		if(isDroped) {
			if(OnRelease != null) OnRelease ();
		}
		else {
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
			FingerGestures.Finger finger	= gesture.Fingers[0];
			UpdatePosition(finger.Position);
			break;
		case ContinuousGesturePhase.Ended:
			break;
		}
	}

	public void OnDropToFiled() {
		isDroped								= true;
		if(OnFieldDrop != null) OnFieldDrop();
	}

	private void OnSelection(GameObject go) {
		var plow		= go.GetComponent<PlowFieldFacility>();

		if(plow != null && plow.FacilitySlot.IsCompleted) {
			var isSuccess		= plow.FacilitySlot.Collect();
			// A failed collection fires OnRelease; unfinished fields and other objects are
			// ignored.
			if(!isSuccess && OnRelease != null) OnRelease();
		}
	}

	private void UpdatePosition(Vector3 fingerPosition) {
		transform.position	= UICamera.mainCamera.ScreenToWorldPoint(fingerPosition);
	}
}
