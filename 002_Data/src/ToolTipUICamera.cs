/*
 * Camera behaviour used while a tooltip is shown. It does not move with drags but still reports
 * moving single-finger drags through OnDrag, and it allows pinch zoom. It eases the view so the
 * tooltip's rectangle, projected to screen through the UI camera, stays on screen, and it does not
 * apply move-area bounds.
 */
using UnityEngine;

[System.Serializable]
public class ToolTipUICamera : CameraBase
{
	private ToolTipUI toolTip;

	public ToolTipUICamera(Camera camera) : base(camera) {}

	public void Enter(ToolTipUI toolTip)
	{
		// Entering drops any drag carried over from another behaviour.
		ClearDrag();
		this.toolTip = toolTip;
	}

	public override void OnFingerPinch(PinchGesture gesture)
	{
  		float centimeter = FingerGesturesExtensions.Centimeters(gesture.Delta);

		IdealZoomAmount += zoomSpeed * centimeter;
	}

	public override Vector3 UpdateIdealPosition()
	{
		if(dragGesture != null)
		{
			if(dragGesture.Fingers.Count != 1)
			{
				// Multi-finger check
				dragGesture = null; // Disable dragging
			}
			else if(dragGesture.DeltaMove.SqrMagnitude() > 0.0f)
			{
				// If moved (not click)
				if(SingletonBehaviour<IngameCamera>.Instance.OnDrag != null)
				{
					SingletonBehaviour<IngameCamera>.Instance.OnDrag();
				}
			}
		}
		if(toolTip != null)
		{
			// The screen offset from ConstrainToBounds is added directly to the current position.
			return ConstrainToBounds(cachedTransform.position);
		}
		else
		{
			return cachedTransform.position;
		}
	}

	public override void ApplyPosition (Vector3 idealPos)
	{
		ApplyPositionSmooth (idealPos);
	}

	protected override void UpdateZoom ()
	{
		ZoomAmount = Mathf.Lerp (
				ZoomAmount,
				IdealZoomAmount,
				Time.deltaTime * zoomSmoothSpeed
			);
	}

	private Vector3 ConstrainToBounds(Vector3 pos)
	{
		Camera uiCam = UICamera.currentCamera;
		
		Bounds border = toolTip.GetBounds();
		Vector3 min = toolTip.transform.TransformPoint(border.min);
		Vector3 max = toolTip.transform.TransformPoint(border.max);

		min = uiCam.WorldToScreenPoint(min);
		max = uiCam.WorldToScreenPoint(max);
		
		// Computed as min minus max, so its components can be negative; only their magnitude is
		// compared below.
		Vector3 toolTipSize = min - max;
		
		float screenWidth = Screen.width;
		float screenHeight = Screen.height;
		
		Vector3 targetPos = camera.WorldToScreenPoint(pos);
		Vector3 focusPos = Vector3.zero;
		
		// A tooltip at least as wide as the screen is centred: the offset moves the camera's
		// screen point onto the tooltip's centre. Otherwise a spilling edge is pulled back in; for
		// example, min.x of -40 gives an offset of -40.
		if(Mathf.Abs(toolTipSize.x) >= screenWidth)
		{
			float targetCenter = max.x + 0.5f * toolTipSize.x;
			focusPos.x = targetCenter - targetPos.x;
		}
		else
		{
			if(min.x < 0.0f)
			{
				focusPos.x = min.x;
			}
			// Checked after the left edge, so when both tests pass the right edge wins.
			if(max.x > screenWidth)
			{
				focusPos.x = max.x - screenWidth;
			}
		}
		
		if(Mathf.Abs(toolTipSize.y) >= screenHeight)
		{
			float targetCenter = max.y + 0.5f * toolTipSize.y;
			focusPos.y = targetCenter - targetPos.y;
		}		
		else
		{
			if(min.y < 0.0)
			{
				focusPos.y = min.y;
			}
			if(max.y > screenHeight)
			{
				focusPos.y = max.y - screenHeight;
			}
		}

		return pos + focusPos;
	}

	protected override Vector3 ConstrainToMoveArea(Vector3 idealPos)
	{
		return idealPos; // Don't check bounds
	}
}
