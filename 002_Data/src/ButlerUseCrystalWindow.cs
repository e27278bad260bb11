/*
 * Butler dialog asking the player to spend crystals: either a fixed amount, or an amount computed
 * live from a RemainingCounter. The factories build the base window, attach the butler avatar
 * under NGUIAvatar and record the cost. With a counter, Update recomputes the cost every frame and
 * closes the window once the counter completes. OK locks the buttons and asks GameController to
 * consume the crystals. On success, onUseCrystal receives a callback that applies the purchase,
 * unlocks the buttons and closes the window.
 */
using System;
using UnityEngine;

/// <summary>
/// 執事のダイアログでのダイアログ
/// </summary>
public class ButlerUseCrystalWindow : ConfirmWindow {
	[SerializeField]
	GameObject NGUIAvatar;

	[SerializeField]
	UILabel crystalAmounLabel;

	private RemainingCounter counter;

	private int needCrystal;

	/// <summary>
	/// Used instead of onOK, which OnOKButtonClicked here logs an error about and does not invoke.
	/// The listener gets a callback taking an amount and a position.
	/// </summary>
	public Action<Action<int, Vector3>> onUseCrystal;
	
	public static ButlerUseCrystalWindow GenerateYesNo(RemainingCounter counter, string message) {
		var confirm = ConfirmWindow.GenerateYesNo<ButlerUseCrystalWindow>(message);
		AvatarManager.Avatars.GenerateNGUIControl(DummyAvatarModelFactory.Butler(), confirm.NGUIAvatar);
		confirm.Initialize(counter);
		return confirm;
	}

	public static ButlerUseCrystalWindow GenerateYesNo(int needCrystal, string message) {
		var confirm = ConfirmWindow.GenerateYesNo<ButlerUseCrystalWindow>(message);
		AvatarManager.Avatars.GenerateNGUIControl(DummyAvatarModelFactory.Butler(), confirm.NGUIAvatar);
		confirm.Initialize(needCrystal);
		return confirm;
	}

	public static ButlerUseCrystalWindow Generate(RemainingCounter counter, string message, string okString, string cancelString = null) {
		var confirm = ConfirmWindow.Generate<ButlerUseCrystalWindow>(message, okString, cancelString);
		AvatarManager.Avatars.GenerateNGUIControl(DummyAvatarModelFactory.Butler(), confirm.NGUIAvatar);
		confirm.Initialize(counter);
		return confirm;
	}

	public static ButlerUseCrystalWindow GenerateDialog(int needCrystal, string message, string okString, string cancelString = null) {
		var confirmWindow = ConfirmWindow.Generate<ButlerUseCrystalWindow>(message, okString, cancelString);
		AvatarManager.Avatars.GenerateNGUIControl(DummyAvatarModelFactory.Butler(), confirmWindow.NGUIAvatar);
		confirmWindow.Initialize(needCrystal);
		return confirmWindow;
	}

	private void Initialize(RemainingCounter counter) {
		this.counter = counter;
		Initialize(counter.CalculateAmountOfCrystal());
	}

	private void Initialize(int needCrystal) {
		this.needCrystal = needCrystal;
		crystalAmounLabel.text = needCrystal.ToString();
	}

	public override void OnOKButtonClicked() {
		if (onOK != null) {
			Debug.LogError("Invalid onOK delegate. Instead use onUseCrystal.");
		}
		
		LockButtons();

		// Recomputed at click time so the amount charged matches the counter now, not the value
		// from the last frame.
		if (counter != null) {		
			needCrystal = counter.CalculateAmountOfCrystal();
		}
		
		SingletonBehaviour<GameController>.Instance.TryConsumeCrystal(needCrystal, (applyMethod) => {
			if (onUseCrystal != null) {
				// ダイアログのカウンタが動いていればストップさせる
				if (counter != null) {
					RemainingTimeExecuter.StopTimer(counter);
				}
				Action<int, Vector3> okOnClick = (amount, pos) => {
					applyMethod(amount, pos);
				
					UnlockButtons();
					Close();
				};
				// Disabling the component stops Update, so the label and the auto-close freeze
				// while the listener decides. The buttons stay locked until the callback or
				// CancelUseCrystal runs.
				enabled = false;
				onUseCrystal(okOnClick);
			}
		}, () => {
			UnlockButtons();
		});
	}

	/// <summary>
	/// Disables Update before closing, so a completed counter cannot call Close again during the
	/// close.
	/// </summary>
	public override void Close(bool animation) {
		enabled = false;
		base.Close(animation);
	}

	public void CancelUseCrystal () {
		UnlockButtons ();
	}

	void Update() {
		if (counter != null) {
			needCrystal = counter.CalculateAmountOfCrystal();
			crystalAmounLabel.text = needCrystal.ToString();
			if (counter.IsCompleted()) {
				Close();
			}
		}
	}

}
