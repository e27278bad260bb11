/*
 * A ring selection window with a 30-second countdown. The remaining seconds show in
 * remainTimeLabel, and when time runs out the window cancels itself through the same path as the
 * cancel button.
 */
using System;
using UniRx;
using UnityEngine;

public class LocationAvatarSelectRingWindow : SelectRingWindowBase
{
	private const float timeout = 30f;

	[SerializeField]
	private UILabel remainTimeLabel;

	public Action onCancel;

	public override void Initialize(int crystal)
	{
		base.Initialize(crystal);
		GameTime timeoutAt = GameTime.Now + TimeSpan.FromSeconds(30.0);
		remainTimeLabel.text = RemainTimeText(timeoutAt);
		// Ticks just under once a second so the label updates about every second. TakeWhile
		// completes the stream once the deadline passes, and that completion runs OnCancelButton.
		// AddTo ties the subscription to this component's lifetime.
		Observable.Interval(TimeSpan.FromSeconds(0.89999997615814209)).TakeWhile((long _) => GameTime.Now < timeoutAt).Subscribe(delegate(long _)
		{
			remainTimeLabel.text = RemainTimeText(timeoutAt);
		}, delegate()
		{
			OnCancelButton();
		}).AddTo(this);
	}

	private string RemainTimeText(GameTime timeoutAt)
	{
		// Only the seconds component of the span is used, which is enough for a window that never
		// exceeds 30 seconds.
		return GameTimeHelper.GetHHMMSSTimeText((timeoutAt - GameTime.Now).Seconds, false);
	}

	public void OnCancelButton()
	{
		if (onCancel != null)
		{
			onCancel();
		}
		Close();
	}
}
