using UnityEngine;
using System.Collections;

[System.Serializable]
public class FollowCamera : CameraBase
{
	private Transform target;
	private Vector3 offset = Vector3.zero;
	private Vector3 focusStartPos;
	private float focusStartZoom;
	private Vector3 idealPos;
	private bool isAiming;
	private Coroutine waitForArriveRoutine;
	private System.Action arriveCallback;

	public bool IsAiming { get { return isAiming; } }

	public FollowCamera(Camera camera) : base(camera)
	{
		idealPos = cachedTransform.position;
		isAiming = false;
	}

	public void Enter(Target target, System.Action callback)
	{
		FocusTo(target.transform, target.offset, IdealZoomAmount, callback);
	}

	public void Enter(Target target, float idealZoom, System.Action callback)
	{
		FocusTo(target.transform, target.offset, idealZoom, callback);
	}

	public override Vector3 UpdateIdealPosition()
	{
		if(target != null)
		{
			return target.position + offset;
		}

		return cachedTransform.position;
	}

	public override void ApplyPosition(Vector3 idealPos)
	{
		this.idealPos = idealPos;
		ApplyPositionSmooth(idealPos);
	}

	protected override void UpdateZoom()
	{
		if(!isAiming)
		{
			// Reject zoom update
			// Because it zooms own time.
			return; 
		}

		// idealPos is the value saved by ApplyPosition in the same frame, which Update runs before
		// UpdateZoom.
		float idealDistance = (idealPos - focusStartPos).magnitude;
		if(idealDistance > 0.1f)
		{
			// Distance base zoom

			// * Do not using "ApplyPositionSmooth" because can't match how far absolutely.
			float currentOffset = (cachedTransform.position - focusStartPos).magnitude;

			// Because of adding reduceSpeed, ZoomAmount not set to IdealZoomAmount.
			float diffDistance = Mathf.Clamp01(
				currentOffset / idealDistance
			);

			// Zoom tracks travel fraction: halfway from start to target gives the midpoint between
			// start zoom and ideal zoom.
			ZoomAmount = Mathf.Lerp(
				focusStartZoom,
				IdealZoomAmount,
				diffDistance
			);
		}
		else
		{
			// odd case: same idealPos

			// This case also work Lerp zoom.
			ZoomAmount = Mathf.Lerp(
				ZoomAmount,
				IdealZoomAmount,
				Time.deltaTime * zoomSmoothSpeed
			);
		}
	}

	private void FocusTo(Transform target, Vector3 offset, float idealZoom, System.Action callback = null)
	{
		this.target = target;
		this.offset = offset;
		// Start position and zoom are captured before the ideal zoom changes so the distance-based
		// blend starts from the current view.
		focusStartPos = cachedTransform.position;
		focusStartZoom = ZoomAmount;
		IdealZoomAmount = idealZoom;

		if(waitForArriveRoutine != null)
		{
			SingletonBehaviour<IngameCamera>.Instance.StopCoroutine(waitForArriveRoutine);
			// The stopped wait's callback runs once the new focus arrives, so its caller still goes on.
			callback = arriveCallback + callback;
		}
		arriveCallback = callback;
		waitForArriveRoutine = SingletonBehaviour<IngameCamera>.Instance.StartCoroutine(WaitForArrive(callback));
	}

	private IEnumerator WaitForArrive(System.Action callback)
	{
		// The target position is sampled once, so arrival is measured against where the target was
		// when focusing began, even if it moves.
		Vector3 targetPosition = target.position + offset;
		float firstDistance = Vector2.Distance(cachedTransform.position, targetPosition);
		// isAiming is set inside the coroutine, which may begin one frame later; until then
		// UpdateZoom leaves the zoom alone.
		isAiming = true;

		float maxTime = 5.0f;
		while(true)
		{
			// Escape infinte loop
			maxTime -= Time.deltaTime;
			// The wait gives up after five seconds, and the callback still runs.
			if(maxTime < 0)
			{
				break;
			}

			// Check arrive
			if(Vector2.Distance(cachedTransform.position, targetPosition) < epsilon)
			{
				break;
			}

			/** Check arrive close but ApplyPositionSmooth keeping distance with Lerp
			 *
			 * How extract from empirically checked value: 
			 * Lerp has a "1.0 - easing" value remaining on the current state when fired.
			 * usually moveSmoothSpeed is 8f.
			 * so 1 / 8 = 0.125 means remaining distance about 12% on when fired.
			 * 
			 * =======T============= Start
			 *     \->e         e^n Remaining portion per frame
			 *         \->e^2
			 *          E^3.............................>
			 *          r = 1 - ease = e
			 *
			 * e^n is very small value and hard to compute in code.
			 * so soften as about 7% level.
			 * 
			 * * about 12% is too large in this case.
			 */
			if(Vector2.Distance(cachedTransform.position, targetPosition) / firstDistance < 0.07f)
			{
				break;
			}

			yield return null;
		}

		isAiming = false;
		arriveCallback = null;
		if(callback != null)
		{
			callback();
		}
	}

	public class Target
	{
		public Transform transform;
		public Vector3 offset;

		public Target(Transform transform)
		{
			this.transform = transform;
			offset = Vector3.zero;
		}
		public Target(Transform transform, Vector3 offset)
		{
			this.transform = transform;
			this.offset = offset;
		}

		/// <summary>
		/// Lets a bare Transform be passed wherever a Target is expected, with zero offset.
		/// </summary>
		public static implicit operator Target(Transform transform)
		{
			return new Target(transform);
		}
	}
}
