/*
 * Trade ship rename window. OnNameChangeSubmit validates the input, sends the name through
 * ChangeName, and reports the outcome in a confirm window. A successful name becomes the input's
 * default and goes out through the observable only after that window's OK.
 */
using System;
using UnityEngine;
using UniRx;
using UniPromise;

public class TradeShipChangeNameWindow : WindowUI {
	[SerializeField]
	private InputCharacterLimiter limiter;
	[SerializeField]
	private UIInput nameInput;

	Subject<string> onNameChange = new Subject<string>();

	bool IsInvalidNameLength {
		get {
			//文字が0か文字が空白だけで構成されているかのチェック
			return nameInput.value.Length <= 0 || !nameInput.value.Trim().Length.IsPositive();
		}
	}

	bool IsLimitOverLength {
		get {
			// Counts raw characters, including leading and trailing spaces.
			return nameInput.value.Length > limiter.CharacterLimit;
		}
	}

	bool IsSameName {
		get {
			return nameInput.defaultText == nameInput.value;
		}
	}

	public IObservable<string> OnNameChangeObserverble() {
		return onNameChange.AsObservable();
	}

	void Start() {
		SetupLabel(Game.User.TradeShip.Name);
	}

	public void OnNameChangeSubmit() {
		nameInput.RemoveFocus();

		// Checked first, so an unchanged name returns silently before any length check runs.
		if(IsSameName) {
			//入力前の名前と後の名前が一緒なら早々にリターン
			return;
		} else if(IsInvalidNameLength) {
			OnConflict(Localization.Get("TradeShip.Status.Name.Empty"));
			return;
		} else if(IsLimitOverLength) {
			OnConflict(Localization.Format("InputCharacterLimiter.Message", limiter.CharacterLimit));
			return;
		} else {
			TradeManager.ShipController.ChangeName(nameInput.value)
				.Done(tradeShip => OnSuccess(tradeShip.Name))
				.Conflict(message => OnConflict(message))
				.AddTo(this);
		}
	}

	void SetupLabel(string name) {
		// defaultText holds the last accepted name, which is what IsSameName compares against.
		nameInput.defaultText = name;
		nameInput.value = name;
	}

	void OnSuccess(string newName) {
		ShowConfirmWindow(
			Localization.Get("TradeShip.Status.Name.Confirm.Success"),
			Localization.Get("TradeShip.Status.Name.Confirm.Close"),
			() => {
				SetupLabel(newName);
				onNameChange.OnNext(newName);
			}
		);
	}

	void OnConflict(string message) {
		ShowConfirmWindow(
			message,
			Localization.Get("TradeShip.Status.Name.Confirm.Close"),
			() => {
				// Restores the input to the name the model holds, discarding the rejected text.
				SetupLabel(Game.User.TradeShip.Name);
			}
		);
	}

	void ShowConfirmWindow(string message, string okString, System.Action onOK) {
		// The UI stays locked from here until the confirm window's OK runs onOK and unlocks it.
		LockUI();

		ConfirmWindow window = ConfirmWindow.Generate(
			message,
			Localization.Get("TradeShip.Status.Name.Confirm.Close"),
			null,
			null
		);

		window.onOK = w => {
			onOK();

			UnlockUI();
		};
	}
}
