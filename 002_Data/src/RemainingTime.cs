/*
 * Shows how much time a RemainingCounter has left as a text countdown, a progress slider and the
 * crystal cost to finish, and Update redraws all three every frame. Nothing is drawn until one of
 * the Initialize overloads supplies a counter. Either overload also fixes the three strings later
 * passed to the crystal window, taken from localization or from the caller. The shorten button
 * opens one UseDiamondWindow. When that window reports a crystal use, OnExecuteShortenTime
 * rechecks the counter, hands the cost and the window's apply callback to OnCrystalUsed, then asks
 * the counter to shorten its time.
 */
using System;
using UnityEngine;

public class RemainingTime : BaseUI {
	protected RemainingCounter counter;

	[SerializeField]
	UILabel remainTimeLabel;

	[SerializeField]
	UISlider remainTimeSlider;

	[SerializeField]
	UILabel amountLabel;

	/// <summary>
	/// Receives the crystal cost and the apply callback given by the crystal window, forwarded
	/// unchanged.
	/// </summary>
	public Action<int, Action<int, Vector3>> OnCrystalUsed;
	/// <summary>
	/// Holds the open crystal window; while it is set, the shorten button opens no other.
	/// </summary>
	UseDiamondWindow useDiamondWindow;

	string commentText = string.Empty;
	string okText = string.Empty;
	string cancelText = string.Empty;

	public void Initialize(RemainingCounter counter)
	{
		this.counter = counter;

		commentText = Localization.Get("UseDiamondWindow.Shorten.CommonMessage");
		okText = Localization.Get("UseDiamondWindow.Shorten.CommonOK");
		cancelText = Localization.Get("UseDiamondWindow.Shorten.CommonCancel");

		AppplyView();
	}

	public void Initialize(RemainingCounter counter, string commentText, string okText, string cancelText)
	{
		this.counter = counter;
		this.commentText = commentText;
		this.okText = okText;
		this.cancelText = cancelText;

		AppplyView();
	}

	void Update()
	{
		AppplyView();
	}

	protected virtual void AppplyView()
	{
		if (counter == null)
		{
			return;
		}

		remainTimeLabel.text = GameTimeHelper.GetTimeText(counter.RemainSeconds, false, false);
		remainTimeSlider.value = counter.ProgressRate();

		// Recomputed every frame so the displayed cost follows the shrinking time.
		var amount = counter.CalculateAmountOfCrystal();
		amountLabel.text = amount.ToString();
	}

	public void OnShortenButton()
	{
		if (useDiamondWindow != null)
		{
			return;
		}
		useDiamondWindow = UseDiamondWindow.Generate(
			commentText
			, counter
			, okText
			, cancelText
			, string.Empty
		);

		// The cost is read when the window reports the use, not when it opened, so it matches the
		// time left at that moment.
		useDiamondWindow.onUseCrystal = (applyMethod) =>
		{
			OnExecuteShortenTime(counter.CalculateAmountOfCrystal(), applyMethod);
		};
	}

	void OnExecuteShortenTime(int needCrystal, Action<int, Vector3> applyMethod)
	{
		if (counter == null)
		{
			return;
		}

		// A counter that has finished, or costs nothing to finish, gets a message instead: the
		// window's crystal use is cancelled, OnCrystalUsed is not called and the counter is left
		// as is.
		if (counter.IsCompleted() || counter.CalculateAmountOfCrystal() <= 0)
		{
			ConfirmWindow.GenerateOK(Localization.Get("RemainingTime.Shorten.CompletedMessage"));
			useDiamondWindow.CancelUseCrystal();
			return;
		}

		// The handler runs before ExecuteShortenTime, and the counter is shortened even when no
		// handler is set.
		if (OnCrystalUsed != null)
		{
			OnCrystalUsed(needCrystal, applyMethod);
		}

		counter.ExecuteShortenTime();
	}

	public void CloseDiamondWindow()
	{
		// Cancels the pending crystal use before closing the window; does nothing if the button
		// was never pressed.
		if (useDiamondWindow != null)
		{
			useDiamondWindow.CancelUseCrystal();
			useDiamondWindow.Close();
		}
	}
}
