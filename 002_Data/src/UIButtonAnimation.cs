/*
 * Drives an Animator from NGUI button events: press state feeds the "pressing" bool, and clicks
 * fire the "click" trigger.
 */
using UnityEngine;

/// <summary>
/// ボタンアニメーションコンポーネント.
/// </summary>
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(UIButton))]
public class UIButtonAnimation : MonoBehaviour {

	private const string pressFlag = "pressing";
	private const string clickTrigger = "click";

	private Animator animator;

	protected virtual void Awake(){
		animator = GetComponent<Animator>();
	}

	// AndroidやiPhoneで離された時に反応する
	public void OnClick(){
		// Inactive objects skip the trigger so it does not stay queued until they reappear.
		if(!gameObject.activeSelf){
			return;
		}

		animator.SetTrigger(clickTrigger);
	}

	// OnPressではPC上で離された時に反応しない問題があるので、以下の対応
	void OnPress(bool isPressed){
		animator.SetBool(pressFlag, isPressed);
	}

	void OnApplicationPause(bool pauseStatus) {
		// On resume, the press flag is cleared because the release may have been missed while
		// paused.
		if (!pauseStatus) {
			animator.SetBool(pressFlag, false);
		}
	}
}
