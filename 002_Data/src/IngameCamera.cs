/*
 * Singleton component that owns one each of the normal, tooltip and follow camera behaviours, all
 * over the same Camera. It routes finger events and the per-frame update to whichever behaviour is
 * current, and every switch calls Leave on the outgoing behaviour before Enter on the new one. The
 * camera is updated in LateUpdate, so within a frame it runs after the regular Update calls and
 * sees objects where they ended up.
 */
using UnityEngine;

public class IngameCamera : SingletonBehaviour<IngameCamera>
{
	[SerializeField]
	private ScreenEffect screenEffect;

	private Camera mainCamera;
	/// <summary>
	/// Fetched lazily so that the behaviours constructed in SingleAwake can read it.
	/// </summary>
	public Camera Camera {
		get {
			if(mainCamera == null)
			{
				mainCamera = GetComponent<Camera>();
			}
			return mainCamera;
		}
	}
	
	private NormalCamera normalCamera;
	private ToolTipUICamera toolTipUICamera;
	private FollowCamera followCamera;

	private CameraBase currentCamera;

	public bool IsAiming {
		// The follow behaviour can keep aiming after a switch away from it, so the current type is
		// checked as well.
		get { return currentCamera is FollowCamera && followCamera.IsAiming; }
	}
	public bool IsToolTipUICamera {
		get { return currentCamera is ToolTipUICamera; }
	}
	public float CurrentSize { get { return currentCamera.Size; } }
	public float MaxSize { get { return currentCamera.MaxSize; } }
	public float MinSize { get { return currentCamera.MinSize; } }
	public static ScreenEffect ScreenEffect { get { return SingletonBehaviour<IngameCamera>.Instance.screenEffect; } }

	/// <summary>
	/// NormalCamera and ToolTipUICamera invoke this on each frame in which a single-finger drag has
	/// moved.
	/// </summary>
	public System.Action OnDrag;

	public override void SingleAwake()
	{
		normalCamera = new NormalCamera(Camera);
		toolTipUICamera = new ToolTipUICamera(Camera);
		followCamera = new FollowCamera(Camera);

		// Assigned before ToNormalCamera, because that method calls Leave on the current
		// behaviour.
		currentCamera = normalCamera;
		ToNormalCamera(NormalCamera.Mode.Drag, true);
	}

	public void ToNormalCamera(NormalCamera.Mode mode = NormalCamera.Mode.Drag, bool clearDrag = true)
	{
		currentCamera.Leave();

		currentCamera = normalCamera;
		normalCamera.Enter(mode, clearDrag);
	}

	public void ToNormalCamera(NormalCamera.Mode mode, Vector3 jumpPos, float jumpZoom, bool clearDrag = true)
	{
		currentCamera.Leave();

		currentCamera = normalCamera;
		normalCamera.Enter(mode, jumpPos, jumpZoom, clearDrag);
	}

	public void ToToolTipUICamera(ToolTipUI toolTip)
	{
		currentCamera.Leave();

		currentCamera = toolTipUICamera;
		toolTipUICamera.Enter(toolTip);
	}

	public void ToFollowCamera(FollowCamera.Target target, System.Action callback = null)
	{
		currentCamera.Leave();

		currentCamera = followCamera;
		followCamera.Enter(target, callback);
	}
	public void ToFollowCamera(FollowCamera.Target target, float idealZoom, System.Action callback = null)
	{
		currentCamera.Leave();

		currentCamera = followCamera;
		followCamera.Enter(target, idealZoom, callback);
	}

	private void OnFingerDown(FingerDownEvent e)
	{
		currentCamera.OnFingerDown(e);
	}
	private void OnFingerUp(FingerUpEvent e)
	{
		currentCamera.OnFingerUp(e);
	}
	private void OnFingerDrag(DragGesture gesture)
	{
		currentCamera.OnFingerDrag(gesture);
	}
	private void OnFingerPinch(PinchGesture gesture)
	{
		currentCamera.OnFingerPinch(gesture);
	}

	private void LateUpdate()
	{
		currentCamera.Update();
	}

	public bool IsTouchingMoveArea(CameraBase.TouchMoveArea direction = CameraBase.TouchMoveArea.Any)
	{
		return currentCamera.IsTouchingMoveArea(direction);
	}
}
