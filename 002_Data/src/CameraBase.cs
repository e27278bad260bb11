/*
 * Shared base for the in-game camera behaviours. Each frame, Update asks the subclass for an ideal
 * position, records which edges of the move area's indent band that position reaches, clamps it to
 * the bounds, applies it, and then updates the zoom. Zoom and drag state are static, so they carry
 * over when IngameCamera switches between subclasses that share one Camera. Zoom is an amount
 * subtracted from the orthographic size captured at construction, clamped to -150..200. Subclasses
 * decide how drags and pinches feed the ideal position and whether movement snaps or eases.
 */
using UnityEngine;

[System.Serializable]
public abstract class CameraBase
{
	protected const float epsilon = 0.01f;
	protected const float moveSmoothSpeed = 8f;
	protected const float moveVelocityLimit = 3000f;
	protected const float minZoomAmount = -150f;
	protected const float maxZoomAmount = 200f;
	protected const float zoomSpeed = 150f;
	protected const float zoomSmoothSpeed = 3f;

	protected Camera camera;
	protected Transform cachedTransform;
	protected float defaultOrthoSize;
	/// <summary>
	/// Edge flags from the most recent UpdatePosition; like the zoom state, they are static.
	/// </summary>
	private static TouchMoveArea touchMoveArea;
	protected static bool inDrag;
	protected static DragGesture dragGesture;

	private static float idealZoomAmount;
	private static float zoomAmount;

	protected float IdealZoomAmount {
		get { return idealZoomAmount; }
		set { idealZoomAmount = Mathf.Clamp(value, minZoomAmount, maxZoomAmount); }
	}
	protected float ZoomAmount {
		get { return zoomAmount; }
		set {
			// Setting the zoom also resizes the camera, and the 0.1 floor keeps the size positive.
			// For example, a default size of 300 with a zoom of 200 gives a size of 100.
			zoomAmount = Mathf.Clamp(value, minZoomAmount, maxZoomAmount);
			camera.orthographicSize = Mathf.Max(defaultOrthoSize - zoomAmount, 0.1f);
		}
	}

	public float Size { get { return camera.orthographicSize; } }
	protected Vector2 ViewSize { get { return CameraUtil.ViewSize(camera); } }
	/// <summary>
	/// A lower zoom amount means a larger size, so the minimum zoom gives MaxSize: with a default
	/// of 300, MaxSize is 450 and MinSize is 100.
	/// </summary>
	public float MaxSize { get { return defaultOrthoSize - minZoomAmount; } }
	public float MinSize { get { return defaultOrthoSize - maxZoomAmount; } }

	public CameraBase(Camera camera)
	{
		this.camera = camera;
		cachedTransform = camera.transform;
		defaultOrthoSize = camera.orthographicSize;
	}

	public virtual void Leave() {}

	public virtual void OnFingerDown(FingerDownEvent e) {}
	public virtual void OnFingerUp(FingerUpEvent e) {}
	public virtual void OnFingerDrag(DragGesture gesture)
	{
		if(gesture.State == GestureRecognitionState.Started)
		{
			inDrag = true;
		}
		if(gesture.State == GestureRecognitionState.Ended)
		{
			inDrag = false;
		}
		// The gesture is kept only between Started and Ended. Other states leave inDrag unchanged,
		// so an update that arrives while not dragging stores null.
		dragGesture = !inDrag ? null : gesture;
	}
	public virtual void OnFingerPinch(PinchGesture gesture) {}

	public void Update()
	{
		UpdatePosition();
		UpdateZoom();
	}

	private void UpdatePosition()
	{
		// Ideal position
		Vector3 idealPos = UpdateIdealPosition();
		// Edges are checked on the unclamped position, so a request past the bounds still flags
		// the edge it pushes against.
		touchMoveArea = CheckTouchMoveArea(idealPos);

		// Constrain to bounds
		idealPos = ConstrainToMoveArea(idealPos);

		// Move to Ideal position
		ApplyPosition(idealPos);

		// Clear touchMoveArea
		if(IsTouchingMoveArea()
        && Vector3.Distance(cachedTransform.position, idealPos) > moveSmoothSpeed)
		{
			// The flags are dropped while the camera is still more than 8 world units from the
			// clamped target. A snapping camera ends at distance 0, so it keeps them.
			touchMoveArea = TouchMoveArea.None;
		}
	}

	/// <summary>
	/// Clear drag state and prevent dragging
	/// </summary>
	protected void ClearDrag()
	{
		inDrag = false;
		dragGesture = null;
	}

	/// <summary>
	/// Check isn't same finger with dragging one
	/// </summary>
	/// <returns><c>true</c>, if different from drag finger was checked, <c>false</c> otherwise.</returns>
	protected bool IsDifferentFromDragFinger(FingerGestures.Finger finger)
	{
		// With no drag in progress, no finger counts as different.
		if(dragGesture == null)
		{
			return false;
		}
		if(dragGesture.Fingers.Count < 1)
		{
			return false;
		}
		if(dragGesture.Fingers[0].Index == finger.Index)
		{
			return false;
		}
		return true;
	}

	[System.FlagsAttribute]
	public enum TouchMoveArea
	{
		None   = 0,
		Top    = 1 << 0,
		Bottom = 1 << 1,
		Left   = 1 << 2,
		Right  = 1 << 3,
		/// <summary>
		/// ~0 &lt;&lt; 4 clears the low four bits, and its complement keeps only those bits, so Any
		/// equals Top|Bottom|Left|Right (15).
		/// </summary>
		Any  = ~(~0 << 4)
	}
	
	public abstract Vector3 UpdateIdealPosition();
	/// <summary>
	/// FarmRoot.MoveArea으로 뷰포트가 벗어나지 않게 constrain 한다.
	/// </summary>
	protected virtual Vector3 ConstrainToMoveArea(Vector3 idealPos)
	{
		return CameraUtil.AdjustInBounds(
			idealPos,
			ViewSize,
			SingletonBehaviour<FarmRoot>.Instance.MoveArea.bounds
		);
	}

	/// <summary>
	/// 이동 가능 경계와 현재 위치를 대조하여 뷰포트가 indent 영역에 들어갔는지 확인한다.
	/// </summary>
	protected virtual TouchMoveArea CheckTouchMoveArea(Vector3 pos)
	{
		return CheckTouchArea(pos, SingletonBehaviour<FarmRoot>.Instance.MoveArea.bounds);
	}

	protected TouchMoveArea CheckTouchArea(Vector3 pos, Bounds bounds)
	{
		Vector3 viewSize = ViewSize;
		// Shrinks the bounds by the view size on every side. A position outside the shrunk box is
		// flagged on each side it crosses; for example, being past min x and past max y gives
		// Left|Top.
		Vector3 indentMin = bounds.min + viewSize;
		Vector3 indentMax = bounds.max - viewSize;

		TouchMoveArea check = TouchMoveArea.None;
		if(pos.x < indentMin.x)
		{
			check |= TouchMoveArea.Left;
		}
		if(pos.x > indentMax.x)
		{
			check |= TouchMoveArea.Right;
		}
		if(pos.y < indentMin.y)
		{
			check |= TouchMoveArea.Bottom;
		}
		if(pos.y > indentMax.y)
		{
			check |= TouchMoveArea.Top;
		}
		return check;
	}

	/// <summary>
	/// 뷰포트가 이동 가능 경계의 indent 영역에 들어갔는지 검사한다.
	/// </summary>
	public bool IsTouchingMoveArea(TouchMoveArea direction = TouchMoveArea.Any)
	{
		// Any overlap with the requested directions counts, so the default Any is true if any edge
		// is flagged.
		return (touchMoveArea & direction) != 0;
	}

	/// <summary>
	/// 뷰포트가 이동 가능 경계의 indent 영역 안에 있는지 검사한다.
	/// </summary>
	protected bool ContainsMoveArea(Vector3 pos)
	{
		// Evaluates the given position without touching the stored flags.
		return CheckTouchMoveArea(pos) == TouchMoveArea.None;
	}

	/// <summary>
	/// No lanczos
	/// </summary>
	public virtual void ApplyPosition(Vector3 idealPos)
	{
		cachedTransform.position = idealPos;
	}
	
	protected void ApplyPositionSmooth(Vector3 idealPos)
	{
		// Each frame closes deltaTime*8 of the remaining gap, which is about 13% at 60 fps. Frames
		// longer than 1/8 s clamp the Lerp factor to 1, so the camera snaps.
		Vector3 pos = Vector3.Lerp(cachedTransform.position, idealPos, Time.deltaTime * moveSmoothSpeed);

		// Speed is measured in the XY plane only. Above 3000 units per second the step is scaled
		// down to exactly that limit; for example, 6000 halves it.
		float velocity = Vector2.Distance(pos, cachedTransform.position) / Time.deltaTime;
		if(velocity > moveVelocityLimit)
		{
			pos = Vector3.Lerp(cachedTransform.position, pos, moveVelocityLimit / velocity);
		}

		cachedTransform.position = pos;
	}
	
	/// <summary>
	/// No lanczos
	/// </summary>
	protected virtual void UpdateZoom() {}
}
