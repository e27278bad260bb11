/*
 * Shows one message using the chosen pattern child. After four seconds of Update time it tells
 * that pattern to start its fade tweens. When the pattern reports the tweens finished, onFinish
 * runs and then the UI closes itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// メッセージが表示されます
/// </summary>
public class SimpleMessage : BaseUI {
	public enum Pattern {
		Default,		// デフォルトパターン
		BringFriend,	// 友人強制ログイン
		Trade,			// 交易
		Count,
	}

	const float waitSeconds = 4f;

	[SerializeField] TweenPosition tweenPos;

	[SerializeField] List<SimpleMessagePattern> patterns;

	SimpleMessagePattern messagePattern;

	float countDown = waitSeconds;

	public void Initialize(string message, Pattern pattern, Action onFinish) {
		// The patterns list must hold one entry per Pattern value, indexed by enum value; a
		// mismatch is only logged before indexing goes ahead.
		if (patterns.Count != (int)Pattern.Count) {
			Debug.LogError("SimpleMessage: prefab broken.");
		}
		for (int i = 0; i < patterns.Count; i++) {
			patterns[i].gameObject.SetActive(i == (int)pattern);
		}
		messagePattern = patterns[(int)pattern];

		messagePattern.Initialize(message, () => {
			if (onFinish != null) {
				onFinish();
			}
			Close();
		});
		tweenPos.enabled = true;
	}

	private void Update() {
		if (countDown <= 0f) {
			return;
		}

		countDown -= Time.deltaTime;
		// Pinning countDown to zero makes the early return above fire, so BeginAnime runs exactly
		// once.
		if (countDown <= 0f) {
			messagePattern.BeginAnime();
			countDown = 0f;
		}
	}
}
