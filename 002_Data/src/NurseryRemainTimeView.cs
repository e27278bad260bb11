/*
 * Tooltip over a nursery child that shows its return progress and crystal cost, redrawn every
 * frame from child.Counter. A tap opens a confirmation window if the counter has completed, or a
 * crystal window if it has not. Both paths end in ExecuteForceReturn, which passes the cost and
 * apply method to onCallback and then shortens the counter. Closing the tooltip also closes
 * whichever window it opened.
 */
using System;
using UnityEngine;

public class NurseryRemainTimeView : ToolTipUI
{

	[SerializeField]
	private UILabel remainLockLabel;

	[SerializeField]
	private UISlider remainTimeSlider;
	
	[SerializeField]
	private UILabel amountLabel;

	private NurseryChild child;
	public Action<int, Action<int, Vector3>> onCallback;
	private UseDiamondWindow useDiamondWindow;
	private ConfirmWindow confirmWindow;

	public void Initialize (NurseryChild nurseryChild, Action<int, Action<int, Vector3>> callback)
	{
		child = nurseryChild;
		onCallback = callback;

		// Anchored to the child's transform at the offset the child itself supplies.
		base.Initialize (
			target: child.transform,
			offset: child.ToolTipPosition()
		);
	}

	public override void Close (bool animation)
	{
		base.Close (animation);

		if (useDiamondWindow != null) {
			useDiamondWindow.Close();
		}

		if (confirmWindow != null) {
			confirmWindow.Close();
		}
	}

	protected override void Update ()
	{
		base.Update ();

		AppplyView ();
	}
	
	private void AppplyView ()
	{
		// The counter is read from the child on every frame rather than cached here.
		RemainingCounter counter = child.Counter;
		if (counter == null) {
			return;
		}
		remainTimeSlider.value = counter.ProgressRate ();
		
		int needCrystal = counter.CalculateAmountOfCrystal();
		amountLabel.text = needCrystal.ToString();
	}

	private void OpenUseDiamondWindow()
	{
		useDiamondWindow = UseDiamondWindow.GenerateYesNo (Localization.Format ("NurseryRemainTimeView.Return.UseCrystal", child.Avatar.name), child.Counter, string.Empty);
		
		useDiamondWindow.onUseCrystal = applyMethod => {
			ExecuteForceReturn (child.Counter.CalculateAmountOfCrystal (), applyMethod);
		};
	}

	private void OpenConfirmWindow()
	{
		confirmWindow = ConfirmWindow.GenerateYesNo (Localization.Format ("NurseryRemainTimeView.Return", child.Avatar.name), null);
		confirmWindow.onOK = d => {
			// A completed counter needs no crystals, so zero and no apply method are passed on.
			ExecuteForceReturn (0, null);
		};
	}

	private void ExecuteForceReturn (int needCrystal,
	                                 Action<int, Vector3> applyMethod)
	{
		if (child.Counter == null) {
			return;
		}

		if (onCallback != null) {
			onCallback (needCrystal, applyMethod);
		}

		child.Counter.ExecuteShortenTime ();
	}

	// スキップ可能なので、スキップ画面を開きます。
	// スキップ可能でないときは、確認画面へ飛ばす。
	public void OnButtonTap()
	{
		// While either window reference is set, further taps are ignored, so only one window opens
		// at a time.
		if (useDiamondWindow != null || confirmWindow != null) {
			return;
		}

		if (child.Counter.IsCompleted ()) {
			OpenConfirmWindow ();
		} else {
			OpenUseDiamondWindow ();
		}
	}
}
