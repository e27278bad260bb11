/*
 * Drives the visuals of one trade ship. A root animator plays the departure and come-back
 * sequences. Front and back animators, with SwitchAnimator showing one of them, play the idle,
 * move and stop poses. InitializeUI or InitializeField sets up the drawer and resets to the front
 * animator with the normal icon. BindModel then keeps the damage icon in step with the model's
 * durability until UnbindModel or destruction. Root sequences run as one tracked coroutine, so
 * starting a new sequence stops the previous one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Object = UnityEngine.Object;

public class TradeShipBehaviour : MonoBehaviour {
	private const string AnimatorParamBoolPose = "move";
	private const string AnimatorParamBoolStop = "stop";
	private const string AnimatorParamTriggerDeparture = "departure";
	private const string AnimatorParamTriggerComeBack = "comeback";
	private const string AnimatorStateDeparture = "Departure";
	private const string AnimatorStateComeBack = "ComeBack";
	// ReSharper disable once InconsistentNaming
	private const string AnimatorStateIdle = "Idle";

	[SerializeField] private Transform pivotCenter;
	public Transform PivotCenter { get { return this.pivotCenter; } }
	[SerializeField] private MapShipDrawer drawer;

	/// <summary>
	/// Holds three icon variants for one facing. After any Switch call exactly one non-null slot is
	/// active, and null slots are skipped.
	/// </summary>
	[Serializable]
	private class ShipIconGroup {
		public GameObject normal;
		public GameObject broken;
		public GameObject veryBroken;
	}

	[SerializeField] private ShipIconGroup frontIconGroup;
	[SerializeField] private ShipIconGroup backIconGroup;

	[SerializeField] private Animator frontAnimator;
	[SerializeField] private Animator backAnimator;
	[SerializeField] private Animator rootAnimator;
	/// <summary>
	/// Returns false when the root animator is missing, inactive in the hierarchy or disabled,
	/// because its state cannot be queried then. Otherwise it is true only while layer 0 is in the
	/// ComeBack state.
	/// </summary>
	public bool IsComingBack {
		get {
			if (this.rootAnimator == null) {
				return false;
			}
			if (!this.rootAnimator.gameObject.activeInHierarchy) {
				return false;
			}
			if (!this.rootAnimator.enabled) {
				return false;
			}

			return this.rootAnimator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer." + AnimatorStateComeBack);
		}
	}

	/// <summary>
	/// Holds the running root sequence so the next Play call can stop it.
	/// </summary>
	private UnityEngine.Coroutine rootCoroutine;

	[SerializeField] private float colliderRadius = 0.5f;
	public float ColliderRadius { get { return this.colliderRadius; } }
	public void InitializeUI(bool isWorldMap = false) {
		this.drawer.Initialize(true, isWorldMap);
		this.SwitchNormal();
		this.SwitchAnimator(true);
	}

	public void InitializeField() {
		this.drawer.Initialize(false, false);
		this.SwitchNormal();
		this.SwitchAnimator(true);
	}

	private readonly CompositeDisposable disposables = new CompositeDisposable();

	/// <summary>
	/// ObserveEveryValueChanged pushes the current durability at once and then each change it sees
	/// on a frame. The icon is therefore correct right after binding. The subscription is held in
	/// disposables.
	/// </summary>
	public void BindModel(TradeShipModel tradeShip)
		=> tradeShip.ObserveEveryValueChanged(_ => _.CurrentDurability)
			.Subscribe(_ => this.UpdateIcon(tradeShip))
			.AddTo(this.disposables);

	/// <summary>
	/// Clear disposes the bindings and keeps the container usable, so a later BindModel stays
	/// alive.
	/// </summary>
	public void UnbindModel() {
		this.disposables.Clear();
	}

	public int UIDepth {
		get { return this.drawer.UIDepth; } set { this.drawer.UIDepth = value; }
	}

	/// <summary>
	/// Picks the icon from the durability ratio. For example, 30 of 100 gives 0.3, which is below
	/// 0.4, so the icon is very broken. 60 of 100 gives 0.6, so it is broken. 80 of 100 gives
	/// exactly 0.8, which is not below 0.8, so it is normal.
	/// </summary>
	private void UpdateIcon(TradeShipModel tradeShip) {
		float cd = tradeShip.CurrentDurability;
		float md = tradeShip.MaxDurability;
		float rate = cd/md;

		if (rate < 0.4f) {
			this.SwitchVeryBroken();
		}
		else if (rate < 0.8f) {
			this.SwitchBroken();
		}
		else {
			this.SwitchNormal();
		}
	}

	public void SwitchNormal() {
		this.SafetySetActive(this.frontIconGroup.normal, true);
		this.SafetySetActive(this.frontIconGroup.broken, false);
		this.SafetySetActive(this.frontIconGroup.veryBroken, false);

		this.SafetySetActive(this.backIconGroup.normal, true);
		this.SafetySetActive(this.backIconGroup.broken, false);
		this.SafetySetActive(this.backIconGroup.veryBroken, false);
	}

	public void SwitchBroken() {
		this.SafetySetActive(this.frontIconGroup.normal, false);
		this.SafetySetActive(this.frontIconGroup.broken, true);
		this.SafetySetActive(this.frontIconGroup.veryBroken, false);

		this.SafetySetActive(this.backIconGroup.normal, false);
		this.SafetySetActive(this.backIconGroup.broken, true);
		this.SafetySetActive(this.backIconGroup.veryBroken, false);
	}

	public void SwitchVeryBroken() {
		this.SafetySetActive(this.frontIconGroup.normal, false);
		this.SafetySetActive(this.frontIconGroup.broken, false);
		this.SafetySetActive(this.frontIconGroup.veryBroken, true);

		this.SafetySetActive(this.backIconGroup.normal, false);
		this.SafetySetActive(this.backIconGroup.broken, false);
		this.SafetySetActive(this.backIconGroup.veryBroken, true);
	}

	/// <summary>
	/// Skips null slots, and skips SetActive when the object already has the wanted state.
	/// </summary>
	private void SafetySetActive(GameObject gameObj, bool active) {
		if (gameObj == null) {
			return;
		}
		if (gameObj.activeSelf == active) {
			return;
		}
		gameObj.SetActive(active);
	}

	public void AdjustPivotCenterToOrigin() {
		this.frontAnimator.transform.localPosition = Vector3.zero;
		this.backAnimator.transform.localPosition = Vector3.zero;
		this.PivotCenter.localPosition = Vector3.zero;
	}

	/// <summary>
	/// The hidden animator is both deactivated and disabled, so the pose methods, which check
	/// activeInHierarchy, leave it alone.
	/// </summary>
	public void SwitchAnimator(bool isFront) {
		if (isFront) {
			this.frontAnimator.gameObject.SetActive(true);
			this.frontAnimator.enabled = true;
			this.backAnimator.gameObject.SetActive(false);
			this.backAnimator.enabled = false;
		}
		else {
			this.frontAnimator.gameObject.SetActive(false);
			this.frontAnimator.enabled = false;
			this.backAnimator.gameObject.SetActive(true);
			this.backAnimator.enabled = true;
		}
	}

	/// <summary>
	/// Only animators on active objects are touched. Each one is re-enabled before its pose bool is
	/// set, because SwitchAnimator may have disabled it.
	/// </summary>
	public void PlayIdleAnimation() {
		if (this.frontAnimator.gameObject.activeInHierarchy) {
			this.frontAnimator.enabled = true;
			this.frontAnimator.SetBool(AnimatorParamBoolPose, false);
		}

		if (this.backAnimator.gameObject.activeInHierarchy) {
			this.backAnimator.enabled = true;
			this.backAnimator.SetBool(AnimatorParamBoolPose, false);
		}
	}

	public void PlayMoveAnimation() {
		if (this.frontAnimator.gameObject.activeInHierarchy) {
			this.frontAnimator.enabled = true;
			this.frontAnimator.SetBool(AnimatorParamBoolPose, true);
		}

		if (this.backAnimator.gameObject.activeInHierarchy) {
			this.backAnimator.enabled = true;
			this.backAnimator.SetBool(AnimatorParamBoolPose, true);
		}
	}

	public void PlayStopAnimation() {
		if (this.frontAnimator.gameObject.activeInHierarchy) {
			this.frontAnimator.enabled = true;
			this.frontAnimator.SetBool(AnimatorParamBoolStop, true);
		}

		if (this.backAnimator.gameObject.activeInHierarchy) {
			this.backAnimator.enabled = true;
			this.backAnimator.SetBool(AnimatorParamBoolStop, true);
		}
	}

	/// <summary>
	/// Does nothing while the root animator's object is inactive. Otherwise it stops any running
	/// root sequence before starting the new one, so two sequences never drive the animators
	/// together.
	/// </summary>
	public void PlayDepartureAnimation(bool immediate) {
		if (this.rootAnimator.gameObject.activeInHierarchy) {
			if (this.rootCoroutine != null) {
				this.StopCoroutine(this.rootCoroutine);
			}

			this.rootCoroutine = this.StartCoroutine(this.ExecuteRootAnimation(departure: true, immediate: immediate, onExit: null));
		}
	}

	/// <summary>
	/// Works like departure, plus onExit, which runs once the ship settles into idle. When the root
	/// object is inactive nothing starts, and onExit never runs.
	/// </summary>
	public void PlayComeBackAnimation(bool immediate, Action onExit = null) {
		if (this.rootAnimator.gameObject.activeInHierarchy) {
			if (this.rootCoroutine != null) {
				this.StopCoroutine(this.rootCoroutine);
			}

			this.rootCoroutine = this.StartCoroutine(this.ExecuteRootAnimation(departure: false, immediate: immediate, onExit: onExit));
		}
	}

	IEnumerator ExecuteRootAnimation(bool departure, bool immediate, Action onExit) {
		// ▼▲でActiveを切り替えて、深度ソートしているので、一回だけ戻す
		this.frontAnimator.gameObject.SetActive(false);
		this.backAnimator.gameObject.SetActive(false);

		yield return null;

		// あらためてActiveにして、アニメーションさせる
		this.frontAnimator.gameObject.SetActive(true);
		this.backAnimator.gameObject.SetActive(true);
		this.rootAnimator.enabled = true;

		// An immediate departure jumps to the end of Departure, and an immediate come-back jumps
		// to the end of Idle. After one frame the ship idles and onExit runs inside this
		// coroutine.
		if (immediate) {
			string stateName = departure ? AnimatorStateDeparture : AnimatorStateIdle;
			AnimationUtil.SkipToLastKeyFrame(this.rootAnimator, stateName: stateName);
			yield return null; // なんか動かないので一旦yieldしてごまかしてみる
			this.PlayIdleAnimation();
			if (onExit != null) {
				onExit();
			}
		}
		else {
			// Otherwise the idle state's behaviour calls back when that state is entered. The ship
			// idles, onExit runs, and the hook clears itself so later returns to idle do not run
			// onExit again.
			var behaviour = this.rootAnimator.GetBehaviour<TradeShipRootIdle>();
			behaviour.onEnter = (_, __, ___) => {
				this.PlayIdleAnimation();
				if (onExit != null) {
					onExit();
				}
				behaviour.onEnter = null;
			};

			// The trigger starts the root transition; one frame later the poses switch to move for
			// the trip.
			string triggerName = departure ? AnimatorParamTriggerDeparture : AnimatorParamTriggerComeBack;
			this.rootAnimator.SetTrigger(triggerName);
			yield return null; // なんか動かないので一旦yieldしてごまかしてみる
			this.PlayMoveAnimation();
		}
	}

	/// <summary>
	/// Drops the durability subscription so UpdateIcon is no longer called on a destroyed object.
	/// </summary>
	void OnDestroy() => this.UnbindModel();
}
