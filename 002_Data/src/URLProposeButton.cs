/*
 * Shows a balloon while the button is held. Pointer down sets pushed, and a per-frame observable
 * on the button shows the balloon while pushed is true. Pointer up or exit clears the flag and
 * hides the balloon, and AddTo ends the subscription when this object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class URLProposeButton : MonoBehaviour {
	[SerializeField]
	Button button;
	[SerializeField]
	GameObject balloon;

	bool pushed;

	// Use this for initialization
	void Start () {
		balloon.SetActive( false );
		// Runs every frame while pushed, activating the balloon again each time.
		button.UpdateAsObservable().Where( _ => pushed ).Subscribe( _ => {
			balloon.SetActive( true );
		}).AddTo(this);
	}

	public void OnPointerDown() {
		pushed = true;
	}
	
	public void OnPointerUp() {
		pushed = false;
		balloon.SetActive( false );
	}

	public void OnPointerExit() {
		pushed = false;
		balloon.SetActive( false );
	}
}
