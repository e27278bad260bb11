/*
 * Ship that enters the harbor, idles and leaves, driven by ExecuteAction, which waits one frame,
 * sets the action state, plays the matching clip on the transition animator and sets Move for the
 * moving states. The state also picks which of the forward and back objects is shown and whether
 * the component is enabled, so Update refreshes draw orders only while entering or leaving.
 * OnEntered and OnLeft end the moves and pass them to the registered callbacks, which outside code
 * can set but not read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;

public class Ship : FieldObject
{
    private const string AnimatorParamMove = "Move";
    public enum ActionStateType
    {
        Entering, Idle, Leaving,
    }

	/** Animator */
	[SerializeField] Animator animator;
	/** ActionType変更時に設定するアニメーション名 */
    private static readonly Dictionary<ActionStateType, string> SHIP_ANIMATION_NAME = new Dictionary<ActionStateType, string>() {
        {ActionStateType.Entering, "Enter"},
        {ActionStateType.Idle, "Idle"},
        {ActionStateType.Leaving, "Leave"},
	};
	// 出港する・戻る時に動かすTransform．
	[SerializeField] Animator transitionAnimator;
    /// <summary>
    /// Serialized so a start state can be set in the inspector, but Awake hides both objects until
    /// ChangeActionState runs.
    /// </summary>
    [SerializeField] ActionStateType actionState;
    /** ActionStateによってactiveフラグを設定するGameObject */
	[SerializeField] GameObject forward;
	[SerializeField] GameObject back;

    public ActionStateType ActionState
    {
        get
        {
            return this.actionState;
        }
    }

	/** タップしたときのコールバック */
	public System.Action<bool> OnTapListener { private get; set; }

	/** 港から消えたときのコールバック */
	public System.Action OnShipLeft { private get; set; }

    /** 港に入れたときのコールバック */
    public System.Action OnShipEntered { private get; set; }

	public override void Awake() {
		base.Awake();
		forward.SetActive(false);
		back.SetActive(false);
	}

    public void ExecuteAction(ActionStateType type) {
        StartCoroutine(ExecuteActionRoutine(type));
	}
    private IEnumerator ExecuteActionRoutine(ActionStateType type) {
        // 1フレーム待機してからActionStateTypeを変更しアニメーションを再生
        yield return null;
        ChangeActionState(type);

        // IdleはAnimationなしにしようと思ったがアニメーション以外にも各種挙動をつけるなら
        // 変更が必要になってくるのでアニメーションはそのままとしてMoveだけ消す
        if (SHIP_ANIMATION_NAME[type] != null) {
            transitionAnimator.enabled = true;
            transitionAnimator.Play(SHIP_ANIMATION_NAME[type]);
        }
        // Move is true for Entering and Leaving and false for Idle.
        var move = type == ActionStateType.Entering || type == ActionStateType.Leaving;
        animator.SetBool(AnimatorParamMove, move);
	}
    public void ChangeActionState(ActionStateType type) {
        actionState = type;
        // Idle and Entering both show the forward object; only Leaving shows the back one.
        if (actionState == ActionStateType.Idle) {
            forward.SetActive(true);
            back.SetActive(false);
        }
        else if (actionState == ActionStateType.Entering) {
            forward.SetActive(true);
            back.SetActive(false);
        }
        else if (actionState == ActionStateType.Leaving) {
            forward.SetActive(false);
            back.SetActive(true);
        }
        // Enabled only while moving, so Update stops calling UpdateOrders once idle.
        enabled = actionState != ActionStateType.Idle;
        if (actionState == ActionStateType.Idle) {
            // Because Update no longer runs when idle, one final order refresh is scheduled after
            // 0.1 seconds.
            Invoke("UpdateOrders", 0.1f);
        }
    }

    public override void OnTap(bool isHome) {
        base.OnTap(isHome);
        if (!isHome) {
            return;
        }

		// Taps reach the listener only at home and only while idle.
		if (OnTapListener != null && ActionState == ActionStateType.Idle) {
            OnTapListener(isHome);
		}
	}

	void Update() {
		UpdateOrders();
	}

    public void OnLeft() {
        // Deactivating the object also stops any coroutine still running on it.
        gameObject.SetActive(false);
        if (OnShipLeft != null) {
            OnShipLeft();
        }
    }

    public void OnEntered() {
        if (OnShipEntered != null) {
            OnShipEntered();
        }
    }
}
