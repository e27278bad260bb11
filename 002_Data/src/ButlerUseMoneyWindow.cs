/*
 * Butler dialog that shows an amount of money next to the butler avatar. The amount is only
 * displayed; OK and Cancel use the base ConfirmWindow handling with onOK and onCancel.
 */
using UnityEngine;

public class ButlerUseMoneyWindow  : ConfirmWindow {
	[SerializeField] GameObject NGUIAvatar;
	[SerializeField] UILabel moneyAmountLabel;

	public static ButlerUseMoneyWindow GenerateYesNo(int money, string message) {
		var confirm = ConfirmWindow.GenerateYesNo<ButlerUseMoneyWindow>(message);
		AvatarManager.Avatars.GenerateNGUIControl(DummyAvatarModelFactory.Butler(), confirm.NGUIAvatar);
		confirm.moneyAmountLabel.text = money.ToString();
		return confirm;
	}

	public static ButlerUseMoneyWindow Generate(int money, string message, string okString, string cancelString = null) {
		var confirm = ConfirmWindow.Generate<ButlerUseMoneyWindow>(message, okString, cancelString);
		AvatarManager.Avatars.GenerateNGUIControl(DummyAvatarModelFactory.Butler(), confirm.NGUIAvatar);
		confirm.moneyAmountLabel.text = money.ToString();
		return confirm;
	}

	/// <summary>
	/// Disables the component before the base close, as ButlerUseCrystalWindow does.
	/// </summary>
	public override void Close(bool animation) {
		enabled = false;
		base.Close(animation);
	}
}
