/*
 * Full-screen wait panel with a spinner, an optional cancel button and, by default, a 30-second
 * countdown that cancels the wait when it runs out. The countdown subscription lives in a
 * CompositeDisposable that InvalidateTimeout clears and Close disposes. Turning EnableTimeout off
 * stops the countdown and hides its label. Cancelling by button or by timeout closes the panel
 * before onCancel runs.
 */
using System;
using UnityEngine;
using UniRx;

public class LocationWaitPanel : WindowUI
{

	[SerializeField]
	GameObject loadingIconPos;
	[SerializeField]
	UILabel remainTimeLabel;
	[SerializeField]
	UIButton cancelButton;

	const float timeout = 30;

	private bool didClose;

	public bool EnableCancel
	{
		set { cancelButton.gameObject.SetActive(value); }
	}

	private bool enableTimeout = true;
	/// <summary>
	/// Acts only on a real change: enabling starts a full new countdown, and disabling drops the
	/// current one.
	/// </summary>
	public bool EnableTimeout { 
		set
		{
			if (enableTimeout != value)
			{
				enableTimeout = value;

				if (this.enableTimeout)
				{
					ValidateTimeout();
				}
				else
				{
					InvalidateTimeout();
				}
			}
		}
	}

	#region Initialize

	public override void Open(bool animation = true)
	{
		base.Open(false); // NOTE: 退室前ソケットイベントは FadeIn が終わる前に飛んでくる可能性がある
		this.OnAppeared = delegate {
			// NOTE: 退室前ソケットイベントが飛んできた場合は OnAppeared される前に Close される
			if (this.didClose)
			{
				base.Close();
			}
		};

		LoadingIcon.InstantiateTo(loadingIconPos, true, LoadingIcon.Type.Gray);
		ValidateTimeout();
	}

	#endregion

	#region Dispose

	public override void Close(bool animation = true)
	{
		this.didClose = true;
		// Stops the countdown before closing, so its completion cannot cancel a panel that is
		// already closed.
		disposables.Dispose();
		base.Close(animation);
	}

	#endregion

	#region Timeout

	CompositeDisposable disposables = new CompositeDisposable();

	void ValidateTimeout()
	{
		remainTimeLabel.gameObject.SetActive(true);
		// Example: opened at time t, the label ticks every 0.9 s until t + 30 s; then TakeWhile
		// ends the stream and the completion handler cancels the wait.
		var timeoutAt = GameTime.Now + TimeSpan.FromSeconds(timeout);
		remainTimeLabel.text = RemainTimeText(timeoutAt);

		Observable
			.Interval(TimeSpan.FromSeconds(0.9f))
			.TakeWhile(_ => GameTime.Now < timeoutAt)
			.Subscribe(_ =>
			{
				remainTimeLabel.text = RemainTimeText(timeoutAt);
			}, () =>
			{
				OnCancelButton();
			})
			.AddTo(disposables);

	}

	void InvalidateTimeout()
	{
		disposables.Clear();
		remainTimeLabel.gameObject.SetActive(false);
	}

	string RemainTimeText(GameTime timeoutAt)
	{
		// The remaining span's seconds value is formatted as time text.
		return GameTimeHelper.GetHHMMSSTimeText((timeoutAt - GameTime.Now).Seconds, false);
	}

	#endregion

	#region Button Events

	public Action onCancel;

	/// <summary>
	/// Clears the countdown first so a timeout cannot follow a button press, closes through
	/// base.Close without this class's override, then calls onCancel if it is set.
	/// </summary>
	public void OnCancelButton()
	{
		disposables.Clear();
		base.Close();
		if (onCancel != null)
		{
			onCancel();
		}
	}

	#endregion

}
