/*
 * Plays one facing's parade animations by swapping the animator's controller rather than by
 * switching states. For each clip it builds an override of the animator's controller in which
 * every clip slot is replaced by that clip. Playing a clip means installing its override and
 * restarting the "idle" state. Setup copies the six clip lists. Initialize requires at least one
 * stop idle clip, builds the overrides and plays stop idle 0. A play requested while the
 * animator's object is inactive is stored until SetActive, and Dispose detaches the controller.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ParadeAvatarAnimationSet
{
	[SerializeField]
	private Animator animator;
	[ReadOnly]
	[SerializeField]
	private List<AnimationClip> stopIdleClips;
	[ReadOnly]
	[SerializeField]
	private List<AnimationClip> stopHateClips;
	[ReadOnly]
	[SerializeField]
	private List<AnimationClip> stopHappyClips;
	[ReadOnly]
	[SerializeField]
	private List<AnimationClip> moveIdleClips = new List<AnimationClip>();		// 使用するアニメーションないとここでnullになってしまう
	[ReadOnly]
	[SerializeField]
	private List<AnimationClip> moveHateClips = new List<AnimationClip>();
	[ReadOnly]
	[SerializeField]
	private List<AnimationClip> moveHappyClips = new List<AnimationClip>();

	/// <summary>
	/// Clip requested while the object was inactive. Only the newest request is kept, and SetActive
	/// plays it and clears it.
	/// </summary>
	private AnimationClip pendingPlayClip;
	private float pendingStartNormalizeTime;
	/// <summary>
	/// One override controller per distinct clip, filled once by InitializeOverrider and used as a
	/// lookup by Play.
	/// </summary>
	private Dictionary<AnimationClip, AnimatorOverrideController> overriderDict = new Dictionary<AnimationClip, AnimatorOverrideController>();

	public int CountStopIdle {
		get { return this.stopIdleClips.Count; }
	}
	public int CountStopHate {
		get { return this.stopHateClips.Count; }
	}
	public int CountStopHappy {
		get { return this.stopHappyClips.Count; }
	}
	public int CountMoveIdle {
		get { return this.moveIdleClips.Count; }
	}
	public int CountMoveHate {
		get { return this.moveHateClips.Count; }
	}
	public int CountMoveHappy {
		get { return this.moveHappyClips.Count; }
	}
	public bool IsEnabled {
		get { return this.animator.gameObject.activeInHierarchy; }
	}
	/// <summary>
	/// The integer part of the normalized time on layer 0 counts completed loops. For example, 1.3
	/// becomes 1, so the result turns true once the first pass ends.
	/// </summary>
	public bool IsPlayOneLoop {
		get { return ((int)animator.GetCurrentAnimatorStateInfo(0).normalizedTime) > 0; }
	}

	private float pendingSpeed = 1f;

	/// <summary>
	/// Copies the settings' lists, so later changes to either side do not reach the other. A null
	/// list in the settings makes the List constructor throw.
	/// </summary>
	public void Setup(ParadeAvatarAnimationSettings.AnimationSet animSet)
	{
		stopIdleClips = new List<AnimationClip>(animSet.stopIdleClips);
		stopHateClips = new List<AnimationClip>(animSet.stopHateClips);
		stopHappyClips = new List<AnimationClip>(animSet.stopHappyClips);
		moveIdleClips = new List<AnimationClip>(animSet.moveIdleClips);
		moveHateClips = new List<AnimationClip>(animSet.moveHateClips);
		moveHappyClips = new List<AnimationClip>(animSet.moveHappyClips);
	}

	public void Initialize()
	{
		// Initialize plays stop idle 0 just below, so at least one stop idle clip is required.
		if (this.CountStopIdle <= 0) {
			throw new System.Exception("Error[ParadeAnimation]: stop_idleクリップは必ず1つ以上設定してください");
		}
		this.InitializeOverrider();
		this.PlayStopIdle(0, 0f, 1f);
	}

	private void InitializeOverrider()
	{
		// Null entries are skipped. A clip may appear only once across all six lists, because
		// Dictionary.Add throws on a repeated key.
		List<AnimationClip> clips = new List<AnimationClip>();
		clips.AddRange(this.stopIdleClips);
		clips.AddRange(this.stopHateClips);
		clips.AddRange(this.stopHappyClips);
		clips.AddRange(this.moveIdleClips);
		clips.AddRange(this.moveHateClips);
		clips.AddRange(this.moveHappyClips);

		foreach (AnimationClip clip in clips) {
			if (clip == null) {
				continue;
			}
			this.overriderDict.Add(clip, CreateOverrider(clip));
		}
	}

	private AnimatorOverrideController CreateOverrider(AnimationClip clip)
	{
		// Initialize builds every override before its first Play, so the base here is the
		// animator's own controller and not an earlier override.
		var overrider = new AnimatorOverrideController();
		overrider.runtimeAnimatorController = this.animator.runtimeAnimatorController;
		// Every pair's override clip is set to the same clip. The edited array is then assigned
		// back through the clips property so that the overrides take effect.
		AnimationClipPair[] overrideClips = overrider.clips;
		foreach (AnimationClipPair pair in overrideClips) {
			pair.overrideClip = clip;
		}
		overrider.clips = overrideClips;

		return overrider;
	}

	/// <summary>
	/// The object is shown first so that Play can reach the animator. Any stored clip, start time
	/// and speed are then applied and reset to their defaults.
	/// </summary>
	public void SetActive(bool active)
	{
		this.animator.gameObject.SetActive(active);
		if (this.pendingPlayClip != null) {
			this.Play(this.pendingPlayClip, this.pendingStartNormalizeTime, this.pendingSpeed);
			this.pendingPlayClip = null;
			this.pendingStartNormalizeTime = 0f;
			this.pendingSpeed = 1f;
		}
	}

	public void PlayStopIdle(int index, float startNormalizeTime, float speed)
	{
		// An index past the end of the list leaves the current clip playing. For example,
		// variation 1 with only one stop idle clip does nothing. The other five Play methods use
		// the same check.
		if (index >= this.CountStopIdle) {
			return;
		}
		this.Play(this.stopIdleClips[index], startNormalizeTime, speed);
	}

	public void PlayStopHate(int index, float startNormalizeTime, float speed)
	{
		if (index >= this.CountStopHate) {
			return;
		}
		this.Play(this.stopHateClips[index], startNormalizeTime, speed);
	}

	public void PlayStopHappy(int index, float startNormalizeTime, float speed)
	{
		if (index >= this.CountStopHappy) {
			return;
		}
		this.Play(this.stopHappyClips[index], startNormalizeTime, speed);
	}

	public void PlayMoveIdle(int index, float startNormalizeTime, float speed)
	{
		if (index >= this.CountMoveIdle) {
			return;
		}
		this.Play(this.moveIdleClips[index], startNormalizeTime, speed);
	}

	public void PlayMoveHate(int index, float startNormalizeTime, float speed)
	{
		if (index >= this.CountMoveHate) {
			return;
		}
		this.Play(this.moveHateClips[index], startNormalizeTime, speed);
	}

	public void PlayMoveHappy(int index, float startNormalizeTime, float speed)
	{
		if (index >= this.CountMoveHappy) {
			return;
		}
		this.Play(this.moveHappyClips[index], startNormalizeTime, speed);
	}

	private void Play(AnimationClip clip, float startNormalizeTime, float speed)
	{
		if (clip == null || !overriderDict.ContainsKey(clip)) {
			// アニメーションのないオブジェクトの場合、nullが登録されている。
			return;
		}

		// IsEnabled uses activeInHierarchy, so an inactive parent also delays the play.
		if (IsEnabled) {
			// 動作中なら即時再生する
			this.animator.runtimeAnimatorController = overriderDict[clip];
			// Every override maps all of its clips to the chosen one, so restarting the state
			// named "idle" plays that clip. Layer -1 tells the Animator to search all layers for
			// the state.
			this.animator.Play("idle", -1, startNormalizeTime);
			this.animator.speed = speed;
		}
		else {
			// 非動作中のオブジェクトに対しては再生できないので、次回アクティブ時に再生する
			pendingPlayClip = clip;
			pendingStartNormalizeTime = startNormalizeTime;
			pendingSpeed = speed;
		}
	}

	public void Dispose()
	{
		this.animator.runtimeAnimatorController = null;		// override clipがリークするので明示的に開放する
	}
}
