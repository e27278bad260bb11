// Stand-in for NGUI's UITweener: the base of the tweens; each frame it moves its factor towards the end over its duration and runs onFinished when it gets there.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;

	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor = 0f;
	bool mForward = true;

	/// <summary>
	/// How far the tween has gone, from 0 (from) to 1 (to).
	/// </summary>
	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	/// <summary>
	/// Plays on towards the end from where the tween stands.
	/// </summary>
	public void PlayForward()
	{
		mForward = true;
		enabled = true;
	}

	/// <summary>
	/// Plays back towards the start from where the tween stands.
	/// </summary>
	public void PlayReverse()
	{
		mForward = false;
		enabled = true;
	}

	public void SetOnFinished(EventDelegate del)
	{
		onFinished.Clear();
		onFinished.Add(del);
	}

	void Update()
	{
		float delta = duration > 0f ? Time.deltaTime / duration : 1f;
		mFactor += mForward ? delta : -delta;

		bool finished = mForward ? mFactor >= 1f : mFactor <= 0f;
		mFactor = Mathf.Clamp01(mFactor);
		OnUpdate(mFactor, finished);
		if (finished) Finish();
	}

	void Finish()
	{
		enabled = false;
		EventDelegate.Execute(onFinished);
	}

	/// <summary>
	/// Applies the tween at the factor.
	/// </summary>
	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>
	/// Gets (or adds) the tween of the type on the object and sets it to play forward from the start over the duration.
	/// A tween of no duration is at its end at once.
	/// </summary>
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		var comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mForward = true;
		comp.enabled = true;
		return comp;
	}

	/// <summary>
	/// Ends a tween begun with no duration: it takes its end value and stops.
	/// </summary>
	protected void FinishAtOnce()
	{
		mFactor = 1f;
		OnUpdate(1f, true);
		Finish();
	}
}
