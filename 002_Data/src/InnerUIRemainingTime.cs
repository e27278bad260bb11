/*
 * Shows a countdown, a progress slider and a crystal cost for a RemainingCounter, redrawn each
 * frame by Update once Initialize has stored the counter. OnShortenButton opens a crystal window
 * using the texts set by either Initialize overload. Confirming it leads to OnExecuteShortenTime,
 * which either reports completion or hands the cost to OnCrystalUsed and then shortens the
 * counter.
 */
using System;
using UnityEngine;

public class InnerUIRemainingTime : MonoBehaviour
{
	private RemainingCounter counter;
	
	[SerializeField]
	private UILabel remainTimeLabel;
	
	[SerializeField]
	private UISlider remainTimeSlider;
	
	[SerializeField]
	private UILabel amountLabel;

	public Action<int, Action<int, Vector3>> OnCrystalUsed;
	
	private string commentText = string.Empty;
	private string okText = string.Empty;
	private string cancelText = string.Empty;
	
	/// <summary>
	/// Uses the shared localized shorten texts; the other overload takes all three texts from the
	/// caller.
	/// </summary>
	public void Initialize (RemainingCounter counter)
	{
		this.counter = counter;
		commentText = Localization.Get("UseDiamondWindow.Shorten.CommonMessage");
		okText = Localization.Get("UseDiamondWindow.Shorten.CommonOK");
		cancelText = Localization.Get("UseDiamondWindow.Shorten.CommonCancel");
		
		AppplyView ();
	}
	
	public void Initialize (RemainingCounter counter, string commentText, string okText, string cancelText)
	{
		this.counter = counter;
		this.commentText = commentText;
		this.okText = okText;
		this.cancelText = cancelText;
		
		AppplyView ();
	}
	
	private void Update ()
	{
		AppplyView ();
	}
	
	public void AppplyView ()
	{
		// Before Initialize there is no counter, so nothing is drawn.
		if (counter == null) {
			return;
		}
		remainTimeLabel.text = GameTimeHelper.GetTimeText(counter.RemainSeconds, false, false);
		remainTimeSlider.value = counter.ProgressRate ();
		
		int needCrystal = counter.CalculateAmountOfCrystal();
		amountLabel.text = needCrystal.ToString();
	}
	
	public void OnShortenButton ()
	{
		var window = UseDiamondWindow.Generate (commentText, counter, okText, cancelText, string.Empty);
		
		window.onUseCrystal = applyMethod => {
			// The crystal cost is read again at confirmation time, not when the window opens.
			OnExecuteShortenTime (window, counter.CalculateAmountOfCrystal(), applyMethod);
		};
	}
	
	public void OnExecuteShortenTime (UseDiamondWindow window,
	                                  int needCrystal,
	                                  Action<int, Vector3> applyMethod)
	{
		if (counter == null) {
			return;
		}
		
		// When the counter is done or the cost is zero or less, the crystal use is cancelled and
		// OnCrystalUsed is not called.
		if (counter.IsCompleted () || counter.CalculateAmountOfCrystal() <= 0) {
			ConfirmWindow.GenerateOK (Localization.Get ("RemainingTime.Shorten.CompletedMessage"), null);
			window.CancelUseCrystal();
			return;
		} else {
			if (OnCrystalUsed != null) {
				OnCrystalUsed(needCrystal, applyMethod);
			}
			counter.ExecuteShortenTime();
		}
	}
}
