/*
 * On-screen controls for moving a facility, with every decision delegated to a TransferStrategy.
 * Initialize must run first: it sets up the strategy, turns picking on, keeps OK disabled until
 * the strategy is ready, and shows rotate and put-back only when allowed. Each frame the controls
 * follow the target's screen position. Drags on the target move it through the strategy, and OK,
 * cancel and put-back notify the strategy before closing.
 */
using System.Collections;
using UnityEngine;

public class TransferUI : BaseUI {
	[SerializeField]
	protected UIGrid		grid;
	[SerializeField]
	protected UIButton		okButton;
	[SerializeField]
	protected UIButton		putbackButton;
	[SerializeField]
	protected UIButton		rotateButton;

	protected bool			picked;
	protected TransferStrategy	strategy;

	/// <summary>
	/// Null when the strategy's target is not a FacilityBase.
	/// </summary>
	public FacilityBase		Facility {
		get {
			return strategy.Target as FacilityBase;
		}
	}

	public virtual void Initialize(TransferStrategy strategy) {
		this.strategy = strategy;
		strategy.Initialize();

		picked = true;
		IngameCamera.Instance.ToNormalCamera(NormalCamera.Mode.FingerPoint, true);
		StartCoroutine(WaitForReady());
		rotateButton.gameObject.SetActive(strategy.IsRotatable);
		putbackButton.gameObject.SetActive(strategy.IsPutbackable);
		// Called directly so the controls are placed before the first frame runs.
		Update();
	}
		
	protected virtual void Update() {
		var ingameScreenPos	= IngameCamera.Instance.Camera.WorldToScreenPoint(strategy.TargetPosition);
		var uiWorldPos		= UICamera.mainCamera.ScreenToWorldPoint(ingameScreenPos);
		uiWorldPos.z		= 0f;
		transform.position	= uiWorldPos;
	}

	private IEnumerator WaitForReady() {
		// The ready state is polled once per frame until it becomes true.
		if(!strategy.IsReady) {
			okButton.isEnabled = false;
			while (!strategy.IsReady) {
				yield return null;
			}
		}
		okButton.isEnabled = true;
	}

	public virtual void OnMoveEnd() {
		strategy.OnOK(this);
		Close();
	}

	public virtual void OnMoveCancel() {
		strategy.OnCancel(this);
		Close();
	}
		
	public virtual void OnAngleChange() {
		strategy.OnChangeAngle(this);
	}

	public virtual void OnPutBack() {
		strategy.OnPutback(this);
		Close();
	}
		
	public void OnDrag(DragGesture gesture) {
		switch (gesture.Phase) {
		case ContinuousGesturePhase.Started:
			OnDragStart(gesture);
			break;
		case ContinuousGesturePhase.Updated:
			OnDragUpdate(gesture);
			break;
		case ContinuousGesturePhase.Ended:
			OnDragEnd(gesture);
			break;
		}
	}

	public override bool OnEscapeKeyPress(bool animation) {
		// The back key is ignored while disabled or animating; otherwise it acts like cancel.
		if (disableBackButton) return false;
		if (IsAnimating) return false;
		OnMoveCancel();
		return true;
	}

	protected virtual void OnDragStart(DragGesture gesture) {
		// Only a drag that starts on the target picks it up; other drags leave picked false, so
		// their updates are ignored.
		if (gesture.Selection == strategy.Target.gameObject) {
			picked = true;
			IngameCamera.Instance.ToNormalCamera(NormalCamera.Mode.FingerPoint, true);
		}
	}

	protected virtual void OnDragUpdate(DragGesture gesture) {
		if (picked) {
			FingerGestures.Finger finger		= gesture.Fingers[0];
			Vector3 point						= IngameCamera.Instance.Camera.ScreenToWorldPoint(finger.Position);
			strategy.OnDragUpdated(point);
		}
	}

	protected virtual void OnDragEnd(DragGesture gesture) {
		// Every drag end drops the pick and returns the camera to wide drag mode.
		IngameCamera.Instance.ToNormalCamera(NormalCamera.Mode.WideDrag, true);
		picked = false;
	}
}
