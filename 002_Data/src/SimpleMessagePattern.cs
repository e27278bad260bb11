/*
 * Holds one message layout. Initialize sets the text and stores a finish callback, BeginAnime
 * starts the label and background colour tweens, and OnFinishAnime invokes the callback when the
 * animation ends.
 */
using UnityEngine;
using System;

public class SimpleMessagePattern : MonoBehaviour {
	[SerializeField] UILabel label;
	[SerializeField] TweenColor labelTween;
	[SerializeField] TweenColor bgTween;

	Action onFinish;

	public void Initialize(string message, Action onFinish) {
		label.text = message;
		this.onFinish = onFinish;
	}

	public void BeginAnime() {
		labelTween.enabled = true;
		bgTween.enabled = true;
	}

	// アニメーション終了時にコール
	public void OnFinishAnime() {
		if (onFinish != null) {
			onFinish();
		}
	}
}
