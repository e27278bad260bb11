/*
 * Holds a front and a back animation set and shows whichever one matches the avatar's facing.
 * Setup copies the clip lists from the settings and shows the front set. Initialize then builds
 * each set's controllers and starts stop idle 0. Play turns an animation name into a clip category
 * and sends the same index, start time and speed to both sets. The hidden set therefore stays in
 * step, because it stores the clip and plays it once it is shown. OnDestroy detaches both sets'
 * controllers.
 */
using UnityEngine;

public class ParadeAvatarAnimationControl : MonoBehaviour
{
	[SerializeField]
	private ParadeAvatarAnimationSet front;
	[SerializeField]
	private ParadeAvatarAnimationSet back;
	
	/// <summary>
	/// This field starts false, so the first assignment of true, made in Setup, switches both
	/// objects. Assigning the value it already has only stores it and leaves the objects alone.
	/// </summary>
	private bool isFront;

	public bool IsFront {
		get { return this.isFront; }
		set {
			if (this.isFront != value) {
				this.front.SetActive(value);
				this.back.SetActive(!value);
			}
			this.isFront = value;
		}
	}

	/// <summary>
	/// True only when every active set has finished at least one loop of its current state.
	/// Inactive sets are skipped, and if both are inactive the result is true.
	/// </summary>
	public bool IsPlayOneLoop {
		get {
			bool result = true;
			if (this.front.IsEnabled) {
				result = result && this.front.IsPlayOneLoop;
			}
			if (this.back.IsEnabled) {
				result = result && this.back.IsPlayOneLoop;
			}
			return result;
		}
	}

	public void Setup(ParadeAvatarAnimationSettings animSettings)
	{
		this.front.Setup(animSettings.front);
		this.back.Setup(animSettings.back);
		this.IsFront = true;
	}

	public void Initialize()
	{
		this.front.Initialize();
		this.back.Initialize();
	}

	/// <summary>
	/// Names other than the six listed here do nothing. The start time and speed reach the animator
	/// only once the set's object is active.
	/// </summary>
	public void Play(string animName,
					 int index,
					 float startNormalizeTime = float.NegativeInfinity,
					 float speed = 1f)
	{
		if (animName == "Idle") {
			PlayStopIdle(index, startNormalizeTime, speed);
		}
		else if (animName == "Hate") {
			PlayStopHate(index, startNormalizeTime, speed);
		}
		else if (animName == "Happy") {
			PlayStopHappy(index, startNormalizeTime, speed);
		}
		else if (animName == "MoveIdle") {
			PlayMoveIdle(index, startNormalizeTime, speed);
		}
		else if (animName == "MoveHate") {
			this.PlayMoveHate(index, startNormalizeTime, speed);
		}
		else if (animName == "MoveHappy") {
			this.PlayMoveHappy(index, startNormalizeTime, speed);
		}
	}

	/// <summary>
	/// Each helper sends the call to both sets. A set whose list is too short for the index keeps
	/// playing its current clip.
	/// </summary>
	private void PlayStopIdle(int index, float startNormalizeTime, float speed)
	{
		this.front.PlayStopIdle(index, startNormalizeTime, speed);
		this.back.PlayStopIdle(index, startNormalizeTime, speed);
	}

	private void PlayStopHate(int index, float startNormalizeTime, float speed)
	{
		this.front.PlayStopHate(index, startNormalizeTime, speed);
		this.back.PlayStopHate(index, startNormalizeTime, speed);
	}

	private void PlayStopHappy(int index, float startNormalizeTime, float speed)
	{
		this.front.PlayStopHappy(index, startNormalizeTime, speed);
		this.back.PlayStopHappy(index, startNormalizeTime, speed);
	}

	private void PlayMoveIdle(int index, float startNormalizeTime, float speed)
	{
		this.front.PlayMoveIdle(index, startNormalizeTime, speed);
		this.back.PlayMoveIdle(index, startNormalizeTime, speed);
	}

	private void PlayMoveHate(int index, float startNormalizeTime, float speed)
	{
		this.front.PlayMoveHate(index, startNormalizeTime, speed);
		this.back.PlayMoveHate(index, startNormalizeTime, speed);
	}

	private void PlayMoveHappy(int index, float startNormalizeTime, float speed)
	{
		this.front.PlayMoveHappy(index, startNormalizeTime, speed);
		this.back.PlayMoveHappy(index, startNormalizeTime, speed);
	}

	/// <summary>
	/// Clears the controller on each set's animator when this component is destroyed.
	/// </summary>
	void OnDestroy()
	{
		this.front.Dispose();
		this.back.Dispose();
	}
}
