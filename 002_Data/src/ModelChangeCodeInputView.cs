/*
 * Screen where the user enters a change code and a pass code to link this account to the device.
 * The decide button rejects blank input, asks for confirmation, and only then calls Link, which
 * locks the UI, sends both codes and unlocks on either result. Success cancels all local
 * notifications and sends the game back to the title screen. ModelChangeData holds static code
 * strings that CodeCheckView displays.
 */
using System;
using UnityEngine;
using UniRx;

public class ModelChangeCodeInputView : BaseUI
{
	[SerializeField] UIInput changeCodeInput;
	[SerializeField] UIInput passCodeInput;

	public override void Open (bool animation)
	{
		base.Open(animation);
	}

	public void OnDecideButton ()
	{
		// Whitespace-only input counts as empty: "   " trims to length 0.
		bool isChangeCodeEmpty = (changeCodeInput.value == string.Empty || changeCodeInput.value.Trim().Length == 0);
		bool isPassCodeEmpty = (passCodeInput.value == string.Empty || passCodeInput.value.Trim().Length == 0);

		if(isChangeCodeEmpty || isPassCodeEmpty)
		{
			// 未入力
			string text = Localization.Get ("ModelChangeCodeInputView.NoInput");
			var comfirm = ConfirmWindow.GenerateOK(text);
			// The OK handler does nothing; the dialog only informs.
			comfirm.onOK = c => {};
			return;
		}
		
		string message = Localization.Get("ModelChangeCodeInputView.ModelChangeCheck");
		string okText = Localization.Get("ModelChangeCodeInputView.ModelChangeCheck.OK");
		string cancelText = Localization.Get("ModelChangeCodeInputView.ModelChangeCheck.Cancel");
		var confirm = ColorMessageConfirmWindow.Generate (message, okText, cancelText);
		// Linking starts only after the user confirms in the colored message dialog.
		confirm.onOK = c => this.Link(confirm);
	}


	void Link(ColorMessageConfirmWindow confirm)
	{
		// Every path through LinkDevice's two callbacks unlocks the UI again.
		SingletonBehaviour<UIManager>.Instance.Lock (UIManager.LockType.Normal);
		string passCode = passCodeInput.value;
		Api.GameApi.LinkDevice(changeCodeInput.value, passCode,
		() => {
			SingletonBehaviour<UIManager>.Instance.Unlock ();
			// Local notifications are cleared before the return to the title screen.
			LocalNotificationManager.CancelAllNotification ();
			string message = Localization.Get("ModelChangeCodeInputView.ModelChange.Complete");
			var complete = ConfirmWindow.GenerateOK(message);
			complete.onOK = c => {
				SceneController.Current.ReturnToTitle();
			};
		},
		(message) => {
			SingletonBehaviour<UIManager>.Instance.Unlock ();
			// Failure shows the message supplied by the API and leaves the user on this screen to
			// retry.
			ConfirmWindow.GenerateOK(message);
		});
	}
    }

    /// <summary>
    /// Static fields on the nested struct hold one shared pair of codes, independent of any
    /// instance.
    /// </summary>
    public class ModelChangeData
    {
        public struct LinkingData
        {
            public static string changeCode;
            public static string passCode;
        }
    }
