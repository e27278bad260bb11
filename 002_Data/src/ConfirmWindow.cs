/*
 * Base confirm dialog: a message, an OK button and an optional cancel button. Every factory
 * funnels into Generate<T>, which presents a prefab named after T unless a prefab name is given,
 * then fills the labels; subclasses reuse these protected generics to get their own prefab. OK may
 * first ask for a yes/no re-confirmation. The window closes before onOK or onCancel runs, and IsOK
 * afterwards tells whether OK ended it.
 */
using System;

public class ConfirmWindow : WindowUI {
	[UnityEngine.SerializeField]
	protected UILabel descriptionLabel;
	public UILabel DescriptionLabel {
		get { return descriptionLabel; }
	}
	
	[UnityEngine.SerializeField]
	protected UnityEngine.GameObject okButton;
	public UnityEngine.GameObject OkButton {
		get { return okButton; }
	}

	[UnityEngine.SerializeField]
	protected UnityEngine.GameObject cancelButton;

	[UnityEngine.SerializeField] 
	protected UILabel okButtonLabel;

	[UnityEngine.SerializeField] 
	protected UILabel cancelButtonLabel;

	/// <summary>
	/// When this is non-null, OK opens a second yes/no window with this message. Only that window's
	/// OK completes this one; declining leaves this window open.
	/// </summary>
	public string ReConfirmMessage { get; set; }

	public Action<ConfirmWindow> onOK;
	public Action<ConfirmWindow> onCancel;

	protected bool isOK = false;

	public bool IsOK {
		get { return isOK; }
	}

	public static ConfirmWindow GenerateOK(string message, string prefabName = null) {
		return GenerateOK<ConfirmWindow>(message, prefabName);
	}
	
	public static ConfirmWindow GenerateOKCancel(string message, string prefabName = null) {
		return GenerateOKCancel<ConfirmWindow>(message, prefabName);
	}
	
	public static ConfirmWindow GenerateYesNo(string message, string prefabName = null) {
		return GenerateYesNo<ConfirmWindow>(message, prefabName);
	}
	
	public static ConfirmWindow Generate(string message, string okString, string cancelString = null, string prefabName = null) {
		return Generate<ConfirmWindow>(message, okString, cancelString, prefabName);
	}

	/// <summary>
	/// OK-only: the null cancel string hides the cancel button.
	/// </summary>
	protected static T GenerateOK<T>(string message, string prefabName = null) where T : ConfirmWindow {
		var okString = Localization.Get("Common.ConfirmWindow.Default.OK");
		return Generate<T>(message, okString, null, prefabName);
	}
	
	protected static T GenerateOKCancel<T>(string message, string prefabName = null) where T : ConfirmWindow {
		var okString = Localization.Get("Common.ConfirmWindow.Default.OK");
		var cancelString = Localization.Get("Common.ConfirmWindow.Default.Cancel");
		return Generate<T>(message, okString, cancelString, prefabName);
	}
	
	protected static T GenerateYesNo<T>(string message, string prefabName = null) where T : ConfirmWindow {
		var yesString = Localization.Get("Common.ConfirmWindow.Default.Yes");
		var noString = Localization.Get("Common.ConfirmWindow.Default.No");
		return Generate<T>(message, yesString, noString, prefabName);
	}
	
	protected static T Generate<T>(string message, string okString, string cancelString = null, string prefabName = null) where T : ConfirmWindow {
		var window = Instanciate<T>(prefabName);
		window.UpdateView(message, okString, cancelString);
		return window;
	}

	protected static T Instanciate<T>(string prefabName = null) where T : ConfirmWindow {
		// Example: Instanciate<AvatarConfirmWindow>() with no name presents the prefab called
		// AvatarConfirmWindow.
		if (string.IsNullOrEmpty(prefabName)) {
			prefabName = typeof(T).Name;
		}
		return SingletonBehaviour<UIManager>.Instance.PresentUI<T>(prefabName);
	}

	protected virtual void UpdateView(string message, string okString = null, string cancelString = null) {
		if (descriptionLabel != null) {
			descriptionLabel.text = message;
		}
		// A null or empty OK string keeps the prefab's OK text; a null or empty cancel string
		// hides the cancel button.
		if (!string.IsNullOrEmpty(okString)) {
			okButtonLabel.text = okString;
		}
		if (!string.IsNullOrEmpty(cancelString)) {
			cancelButtonLabel.text = cancelString;			
		} else {
			cancelButton.gameObject.SetActive(false);
		}
	}

	public virtual void OnOKButtonClicked() {
		if (ReConfirmMessage != null) {
			ConfirmWindow yesnoConfirm = ConfirmWindow.GenerateYesNo(ReConfirmMessage);
			yesnoConfirm.onOK = (_) => OnOK();
		} else {
			OnOK();
		}
	}

	/// <summary>
	/// isOK is set before Close, so anything reacting to the close already sees the OK result; onOK
	/// runs after closing.
	/// </summary>
	private void OnOK() {
		isOK = true;
		Close();

		if (onOK != null) {
			onOK(this);
		}
	}

	public virtual void OnCancelButtonClicked() {
		Close();
		
		if (onCancel != null) {
			onCancel(this);
		}
	}
}
