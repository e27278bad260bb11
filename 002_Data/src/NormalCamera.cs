/*
 * Player-controlled camera with five modes. Drag modes move by the finger's drag delta, with
 * inertia that decays after the finger lifts. Finger-point modes push the view toward whichever
 * screen edge the finger is near, and Fixed ignores movement, pinch and bounds. WideDrag and the
 * finger-point modes clamp to the farm's wide move area, while Drag uses the normal one. During a
 * finger-point drag, a count of extra fingers stops that drag from steering until they lift.
 */
using UnityEngine;

[System.Serializable]
public class NormalCamera : CameraBase
{
	private const float inertiaDamp = 5;
	public enum Mode
	{
		Drag,
		WideDrag,
		FingerPoint,
		WideFingerPoint,
		Fixed,
	}

	/// <summary>
	/// Number of extra fingers down during a finger-point drag; it never goes below zero.
	/// </summary>
	protected int otherTouchCounter;

	private Mode mode;
	private Vector3 lastVelocity;

	public NormalCamera(Camera camera) : base(camera) {}

	public void Enter(Mode cameraMode, bool clearDrag)
	{
		// The drag is cleared only when switching into a different drag mode. Re-entering the same
		// mode, or entering any non-drag mode, keeps an ongoing drag.
		if(clearDrag && cameraMode != mode && IsDragMode(cameraMode))
		{
			ClearDrag();
		}
		mode = cameraMode;
		ClearIdealPosition();
	}

	public void Enter(Mode mode, Vector3 jumpPos, float jumpZoom, bool clearDrag)
	{
		Enter(mode, clearDrag);
		// z is forced to 0 before the camera snaps there, and both zoom values are set so that no
		// zoom easing follows.
		jumpPos.z = 0;
		cachedTransform.position = jumpPos;
		IdealZoomAmount = jumpZoom;
		ZoomAmount = jumpZoom;
	}

	public override void OnFingerDown(FingerDownEvent e)
	{
		bool stopIdealPosition = false;
		bool clearDrag = false;
		// A second finger during a drag stops inertia: finger-point modes count it and keep the
		// drag, while other modes end the drag. A touch with no drag in progress clears both
		// inertia and drag state.
		if(inDrag)
		{
			// dragging
			if(IsDifferentFromDragFinger(e.Finger))
			{
				stopIdealPosition = true;
				if(IsFingerPointMode(mode))
				{
					otherTouchCounter += 1;
				}
				else
				{
					clearDrag = true;
				}
			}
		}
		else
		{
			// just touch
			stopIdealPosition = true;
			clearDrag = true;
		}
		if(stopIdealPosition)
		{
			ClearIdealPosition();
		}
		if(clearDrag)
		{
			ClearDrag();
		}
   	}

	public override void OnFingerUp(FingerUpEvent e)
	{
		if(inDrag && IsFingerPointMode(mode) && IsDifferentFromDragFinger(e.Finger))
		{
			// Any other lift, including the drag finger itself, resets the counter.
			otherTouchCounter = Mathf.Max(otherTouchCounter - 1, 0);
		}
		else
		{
			otherTouchCounter = 0;
		}
	}

	public override void OnFingerDrag(DragGesture gesture)
	{
		// While extra fingers are down, the earlier gesture is restored after the base call.
		// inDrag still follows Started and Ended, but steering stays blocked.
		DragGesture currentDragGesture = dragGesture;
		base.OnFingerDrag(gesture);

		// If not end multi-touch at FingerPoint mode
		if(IsFingerPointMode(mode) && otherTouchCounter > 0)
		{
			// Restore dragGesture to block dragging
			dragGesture = currentDragGesture;
		}
	}

	public override void OnFingerPinch(PinchGesture gesture)
	{
		if(mode == Mode.Fixed)
		{
			return;
		}

  		// Pinch distance in centimetres drives zoom, so 1 cm adds 150 to the ideal zoom before
  		// clamping.
  		float centimeter = FingerGesturesExtensions.Centimeters(gesture.Delta);

		IdealZoomAmount += zoomSpeed * centimeter;
	}

	public override Vector3 UpdateIdealPosition()
	{
		if(mode == Mode.Fixed)
		{
			return cachedTransform.position;
		}

		Vector3 idealPos = cachedTransform.position;

		// Apply target.
		if(IsFingerPointMode(mode))
        {
			if(dragGesture != null
			&& dragGesture.Fingers != null
			&& dragGesture.Fingers.Count == 1
			&& otherTouchCounter <= 0)
			{
				idealPos = MoveToFinger();
			}
		}
		else
		{
			Vector3 velocity;
			// With no drag, the previous velocity shrinks by deltaTime*5 each frame, which gives
			// the inertia.
			if(dragGesture == null)
			{
				// No dragging
				velocity = Vector3.Lerp(
					lastVelocity,
					Vector3.zero,
					Time.deltaTime * inertiaDamp
				);
			}
			else if(dragGesture.Fingers == null || dragGesture.Fingers.Count != 1)
			{
				// Multi-finger
				dragGesture = null; // Disable dragging
				velocity = Vector3.zero;
			}
			else if(dragGesture.DeltaMove.SqrMagnitude() <= 0.0f)
			{
				// If not moved (click)
				velocity = Vector3.zero;
			}
			else
			{
				// Apply dragging delta
				if(SingletonBehaviour<IngameCamera>.Exist
				&& SingletonBehaviour<IngameCamera>.Instance.OnDrag != null)
				{
					SingletonBehaviour<IngameCamera>.Instance.OnDrag();
				}
				// Orthographic size is half the view height, so 2*Size/Screen.height converts
				// pixels to world units. For example, size 300 at 1080 px turns a 36 px drag into
				// 20 units; the result is subtracted so the content follows the finger.
				velocity = Size * 2.0f * dragGesture.DeltaMove / Screen.height;
			}

			idealPos -= velocity;
			lastVelocity = velocity;
		}

		return idealPos;
	}

	public override void ApplyPosition(Vector3 idealPos)
	{
		// Must satisfy
		// I. 드래그 모드
		// II. 드래그 상태
		// III. 이동 경계 안에 있음
		if(IsDragMode(mode) && dragGesture != null && ContainsMoveArea(cachedTransform.position))
		{
			// Snaps while actively dragging inside the move area so the view tracks the finger
			// exactly; in every other case it eases.
			base.ApplyPosition(idealPos);
		}
		else
		{
			ApplyPositionSmooth(idealPos);
		}
	}

	protected override void UpdateZoom()
	{
		ZoomAmount = Mathf.Lerp(
				ZoomAmount,
				IdealZoomAmount,
				Time.deltaTime * zoomSmoothSpeed
			);
	}

	private bool IsDragMode(Mode cameraMode)
	{
		return cameraMode == Mode.Drag
		    || cameraMode == Mode.WideDrag;
	}
	private bool IsFingerPointMode(Mode cameraMode)
	{
		return cameraMode == Mode.FingerPoint
		    || cameraMode == Mode.WideFingerPoint;
	}
	private new void ClearDrag()
	{
		base.ClearDrag();
		otherTouchCounter = 0;
	}

	private void ClearIdealPosition()
	{
		lastVelocity = Vector3.zero;
	}

	private Vector3 MoveToFinger()
	{
		float SlowAreaPortion = 0.4f;
		// FingerPoint keeps a dead zone of 30% of half-width and 50% of half-height around the
		// centre. WideFingerPoint uses 70% both ways and, once past its dead zone, starts at 0.4
		// speed.
		Vector2 indent = mode == Mode.FingerPoint ?
					new Vector2(0.3f, 0.5f) : new Vector2(0.7f, 0.7f);
		float standardZero = mode == Mode.FingerPoint ? 0.0f : SlowAreaPortion;
		float cameraMoveSpeed = 1 - standardZero;

		// Normalized position base at center cross point
		FingerGestures.Finger steeringFinger = dragGesture.Fingers[0];
		Vector2 screenCenter = 0.5f * new Vector2(Screen.width, Screen.height);
		Vector2 diffFromCenter = steeringFinger.Position - screenCenter;
		float xNorm = diffFromCenter.x / screenCenter.x;
		float yNorm = diffFromCenter.y / screenCenter.y;

		// Determine direction and remove sign.
		Vector2 signDir = new Vector2(Mathf.Sign(xNorm), Mathf.Sign(yNorm));
		xNorm = Mathf.Max(Mathf.Abs(xNorm) - indent.x, 0.0f);
		yNorm = Mathf.Max(Mathf.Abs(yNorm) - indent.y, 0.0f);

		// Apply standard zero for speed up in visible border of screen.
		if(xNorm > 0)
		{
			// Example in WideFingerPoint: a finger at 0.9 of half-width is 0.2 beyond the dead
			// zone, giving 0.2*0.6+0.4 = 0.52, so the ideal position lies 93.6 units ahead.
			xNorm = Mathf.Clamp01(xNorm * cameraMoveSpeed + standardZero);
		}
		if(yNorm > 0)
		{
			yNorm = Mathf.Clamp01(yNorm * cameraMoveSpeed + standardZero);
		}

		// Apply final value
		Vector3 amount = 180 * Vector2.Scale(signDir, new Vector2(xNorm, yNorm));
		return cachedTransform.position + (Vector3)amount;
	}

	protected override Vector3 ConstrainToMoveArea(Vector3 idealPos)
	{
		if(mode == Mode.WideDrag || IsFingerPointMode(mode))
		{
			return CameraUtil.AdjustInBounds(
				idealPos,
				ViewSize,
				SingletonBehaviour<FarmRoot>.Instance.WideMoveArea.bounds
			);
		}
		else if(mode == Mode.Fixed)
		{
			// Fixed mode is never clamped.
			return idealPos;
		}
		
		return base.ConstrainToMoveArea(idealPos);
	}
	protected override TouchMoveArea CheckTouchMoveArea(Vector3 pos)
	{
		if(mode == Mode.WideDrag || IsFingerPointMode(mode))
		{
			return CheckTouchArea(pos, SingletonBehaviour<FarmRoot>.Instance.WideMoveArea.bounds);
		}

		return base.CheckTouchMoveArea(pos);
	}
}
