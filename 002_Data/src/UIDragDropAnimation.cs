/*
 * Sets the Animator's "pressing" bool from NGUI press events on a drag-drop item.
 */
using UnityEngine;

/// <summary>
/// ドラッグドロップアニメーションコンポーネント.
/// </summary>
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(UIDragDropItem))]
public class UIDragDropAnimation : MonoBehaviour {

	private const string pressFlag = "pressing";

	private Animator animator;

	protected virtual void Awake(){
		animator = GetComponent<Animator>();
	}

	// OnPressではPC上で離された時に反応しない問題があるので、以下の対応
	void OnPress(bool isPressed){
		animator.SetBool(pressFlag, isPressed);
	}

	public void ForceReleaseAnimation(){
		// Lets other code clear the press state when no release event arrives.
		animator.SetBool(pressFlag, false);
	}
}
