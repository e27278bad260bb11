/*
 * Drives a filter's animation with a coroutine that moves time from 0 to 1 over a period measured
 * in real seconds. AnimeRate feeds that time through a curve, and subclasses pass the result to
 * their shaders. Initialize sets the direction and the completion callback, then starts the run.
 * In reverse mode the duration comes from reverseAnimeSecond and the rate is mirrored.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class AnimeFilterBase : FilterBase {

	[SerializeField]
	float animeSecond = 3f;
	[SerializeField]
	float reverseAnimeSecond = 3f;

	[SerializeField]
	AnimationCurve animeCurve;

	[SerializeField]
	[ReadOnly]
	float time = 1f;

	bool anime;
	/// <summary>
	/// Each assignment stops any running coroutine first, so setting true restarts the animation
	/// from zero. Setting false halts it without calling onRenderFinished.
	/// </summary>
	public bool Anime {
		get {
			return anime;
		}
		set {
			anime = value;
			if (coroutine != null) {
				StopCoroutine(coroutine);
			}
			if (anime) {
				coroutine = StartCoroutine(AnimeRountine());
			}
		}
	}

	public float AnimeSecond {
		get {
			return reverse ? reverseAnimeSecond : animeSecond;
		}
	}

	/// <summary>
	/// In reverse mode a curve value of 0.2 gives a rate of 0.8, so the effect runs backwards along
	/// the same curve.
	/// </summary>
	protected float AnimeRate {
		get {
			var r = animeCurve.Evaluate(time);
			return reverse ? 1f - r : r;
		}
	}

	Coroutine coroutine;

	bool reverse;

	protected Action onRenderFinished;

	public void Initialize(Action onRenderFinished = null, bool reverse = false) {
		this.onRenderFinished = onRenderFinished;
		this.reverse = reverse;
		Anime = true;
	}

	/// <summary>
	/// Uses real time, so the animation ignores Time.timeScale. With a 3 second duration, 1.5
	/// seconds after the start time is 0.5. Any duration under 0.001 skips straight to the end
	/// state.
	/// </summary>
	IEnumerator AnimeRountine() {
		var startTime = Time.realtimeSinceStartup;
		if (AnimeSecond >= 0.001f) {
			time = 0f;
			while (time < 1f) {
				var rate = (Time.realtimeSinceStartup - startTime) / AnimeSecond;
				time = Mathf.Clamp(rate, 0f, 1f);
				yield return null;
			}
		}
		time = 1f;
		anime = false;
		if (onRenderFinished != null) {
			onRenderFinished();
		}
	}
}
