/*
 * Tooltip window that follows a world-space target. Each Update projects the target position plus
 * offset through the ingame camera to the screen, converts that into UI space, and adds
 * localOffset. It closes itself once the target is gone. With drag enabled, each collider below it
 * gets a drag detector one frame after Initialize.
 */
using UnityEngine;
using System.Collections;

public class ToolTipUI : BaseUI {
	[SerializeField]
	bool enableUIDrag;

	protected Transform target;
	Bounds bounds;
	Vector3 offset;
	Vector3 localOffset = Vector3.zero;
	bool permitClose = true;
	public bool IsPermittedCloseWhenUIOpen {
		get {
			return permitClose;
		}
		set {
			permitClose = value;
		}
	}

	public override void Awake () {
		base.Awake ();
		SetRenderQueue ();
	}

	public virtual void SetRenderQueue () {
		if (mainPanel != null) {
			// Raises the tooltip's render queue to 4000, only when a main panel exists.
			base.BaseRenderQueue = 4000;
		}
	}

	public virtual void Initialize (Transform target, Vector3 offset, Vector3? localOffset = null) {
		this.target = target;
		this.offset = offset;
		if (localOffset != null) {
			// Without an argument, the previous localOffset is kept.
			this.localOffset = localOffset.Value;
		}
		CalcBounds ();
		ApplyLocalOffset ();
		if (enableUIDrag) {
			// The detectors are added after a one-frame wait through the coroutine.
			StartCoroutine (DelaySettings ());
		}
	}

	protected void CalcBounds () {
		bounds = NGUIMath.CalculateRelativeWidgetBounds (transform, false);
	}

	IEnumerator DelaySettings () {
		yield return null;
		SetDragDetectors ();
	}

	protected void SetDragDetectors () {
		var colliders = GetComponentsInChildren<Collider>(true);
		foreach(var col in colliders) {
			// Skipping colliders that already have a detector keeps repeated calls from adding
			// duplicates.
			if(col.GetComponent<ToolTipDragDetector>() != null) {
				continue;
			}
			var detector = col.gameObject.AddComponent<ToolTipDragDetector>();
			detector.Initialize(this);
		}
	}

	protected virtual void Update () {
		ApplyLocalOffset ();
	}

	void ApplyLocalOffset () {
		// Closing and disabling stops Update from projecting a missing target every frame.
		if (target == null || this == null || gameObject == null) {
			base.Close ();
			enabled = false;
			return;
		}
		var pos = SingletonBehaviour<IngameCamera>.Instance.Camera.WorldToScreenPoint (target.position + offset);
		pos = UICamera.mainCamera.ScreenToWorldPoint (pos);
		// Depth is flattened so that only localOffset sets the final z.
		pos.z = 0;
		transform.position = pos + localOffset;
	}

	public override void Close (bool animation) {
		base.Close (animation);
	}

	public override Bounds GetBounds () {
		return bounds;
	}

	public void SetOffset(Vector3 newOffset){
		offset = newOffset;
	}
}
