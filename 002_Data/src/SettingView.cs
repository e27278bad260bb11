/*
 * Main settings screen: name change, user code copy, links to external pages after confirmation,
 * and entry points to other setting windows. Start fills the name and code fields and hides the
 * review-only objects in the Review environment. URLParamsUserCode builds the escaped user-code
 * query appended to the invitation and serial code URLs.
 */
using System.Text;
using UnityEngine;
using UniRx;

public class SettingView : BaseUI {
	[SerializeField] UIInput nameInput = null;
	[SerializeField] UILabel userCode = null;
	[SerializeField] UIGrid buttonGrid = null;
	// ストアレビュー対応で非表示
	[SerializeField] GameObject[] hideForReview;

	PurchaseHistoryView purchaseHistoryView;

	void Start () {
		nameInput.value = Game.User.Nickname;
		userCode.text = Game.User.UserCode;

		foreach (var go in hideForReview) {
			// The objects are hidden only in the Review environment.
			go.SetActive (!(AppConfig.Environment.Current == AppEnvironment.Option.Review));
		}

		// Repositions the button grid right away after visibility changes, then flags a further
		// reposition.
		buttonGrid.Reposition();
		buttonGrid.repositionNow = true;
	}

	public void OnNameChangeButtonClicked () {
		// Whitespace-only names are rejected the same as empty ones and the field reverts to the
		// current nickname.
		if (nameInput.value.Length > 0 && nameInput.value.Trim().Length > 0) {
			// Success and server conflict take separate handlers; each shows a dialog and sets the
			// field once it is dismissed.
			Game.User.ChangeNickname(nameInput.value)
				.WithLock(UIManager.LockType.Transparent)
				.Done (OnNameChangeSuccess)
				.Conflict(OnNameChangeFailed)
				.AddTo(this);
		} else {
			string title = Localization.Get("Setting.UserName.NoChange");
			string closeText = Localization.Get("Setting.UserName.Confirm.Close");
			var confirm = ConfirmWindow.Generate(title, closeText, null);
			confirm.onOK = c => {
				nameInput.value = Game.User.Nickname;
			};
		}
	}

	private void OnNameChangeSuccess (string newName) {
		// Keeps this view locked until the result dialog is dismissed, then shows the new name.
		this.LockUI();
		
		var title = Localization.Get ("Setting.UserName.Confirm.Success");
		var closeText = Localization.Get ("Setting.UserName.Confirm.Close");
		var confirm = ConfirmWindow.Generate(title, closeText, null);
		confirm.onOK = c => {
			nameInput.value = newName;
			this.UnlockUI();
		};
	}

	private void OnNameChangeFailed (string message) {
		this.LockUI();

		var confirm = ConfirmWindow.Generate(message, Localization.Get ("Setting.UserName.Confirm.Close"), null);
		confirm.onOK = c => {
			// On failure the field reverts to the stored nickname.
			nameInput.value = Game.User.Nickname;
			this.UnlockUI();
		};
	}

	public void OnCopyUserCodeButtonClicked () {
		UniPasteBoard.SetClipBoardString (Game.User.UserCode);
		ConfirmWindow.GenerateOK(Localization.Get("Setting.MyID.Copy"), null);
	}

	public void OnDnaButtonClicked () {
		IngameController.Instance.MoveDNAReference();
	}

	public void OnHomePageButtonClicked () {
		var text = Localization.Get ("Common.ComfirmWindow.OpenURL");
		var window = ConfirmWindow.GenerateOKCancel (text);
		window.onOK = _ => Application.OpenURL(OfficialSite.WhatsNewURL);
	}

	public void OnHelpButtonClicked () {
		var text = Localization.Get ("Common.ComfirmWindow.OpenURL");
		var window = ConfirmWindow.GenerateOKCancel (text);
		window.onOK = _ => Application.OpenURL(OfficialSite.HelpURL);
	}

	public void OnQuestionButtonClicked () {
        var text = Localization.Get ("Common.ComfirmWindow.OpenURL");
        var window = ConfirmWindow.GenerateOKCancel (text);
		window.onOK = _ => {
			ContactApi.GetCode ()
				.Done (code => {
					var list = new StringBuilder ();
					// Each value is URL-escaped so spaces and symbols in the nickname cannot break
					// the query string.
					list.Append (string.Format ("?user_code={0}", WWW.EscapeURL(Game.User.UserCode)));
					list.Append (string.Format ("&user_name={0}", WWW.EscapeURL(Game.User.Nickname)));
					list.Append (string.Format ("&contact_id={0}", WWW.EscapeURL(code)));
					Application.OpenURL (OfficialSite.ContactURL + list.ToString());
			})
			.AddTo(this);
		};
	}

	public void OnPurchaseHistoryButtonClicked () {
        // Once the field holds a view, later clicks return without creating or pushing another.
        if (this.purchaseHistoryView != null)
        {
            return;
        }
        this.purchaseHistoryView = SingletonBehaviour<UIManager>.Instance.GenerateUI<PurchaseHistoryView>("PurchaseHistoryView");

        // Initialize starts the crystal fetch before the view is added and pushed.
        this.purchaseHistoryView.Initialize();
        this.navigation.BaseUI.AddChild(this.purchaseHistoryView);
        this.navigation.PushUI(this.purchaseHistoryView);
	}
	
	public void OnModelChangeButtonClicked () {
		var window = SingletonBehaviour<UIManager>.Instance.PresentUI<ModelChangeWindow>("ModelChangeWindow");
		// Reading View builds the menu view on first access and sets it as the window's root.
		window.View.Initialize ();
	}

	public void OnInvitationButtonClicked () {
		var text = Localization.Get ("Common.ComfirmWindow.OpenURL");
		var window = ConfirmWindow.GenerateOKCancel (text);
		window.onOK = _ => Application.OpenURL(OfficialSite.InvitationURL + URLParamsUserCode());
	}

	public void OnSerialButtonClicked () {
		var text = Localization.Get ("Common.ComfirmWindow.OpenURL");
		var window = ConfirmWindow.GenerateOKCancel (text);
		window.onOK = _ => Application.OpenURL(OfficialSite.SerialCodeURL + URLParamsUserCode());
	}

	public void OnStaffRollButtonClicked () {
		string text = Localization.Get ("Setting.StaffRoll");
		string okText = Localization.Get ("Setting.UserName.Confirm.Close");
		ConfirmWindow.Generate(text, okText, null);
	}
	
	public void OnPrivacyPolicyButton () {
		var text = Localization.Get ("Common.ComfirmWindow.OpenURL");
		var window = ConfirmWindow.GenerateOKCancel (text);
		window.onOK = _ => Application.OpenURL(OfficialSite.PrivacyPolicyURL);
	}

	public void OnAcceptableUsePolicy () {
		var text = Localization.Get ("Common.ComfirmWindow.OpenURL");
		var window = ConfirmWindow.GenerateOKCancel (text);
		window.onOK = _ => Application.OpenURL(OfficialSite.AcceptableUsePolicyURL);
	}

	public void OnInviteInLine () {
		SettingModel.InvitationCode ()
			.WithLock (UIManager.LockType.Transparent)
			.Done (code => {
				var format = "http://line.me/R/msg/text/?{0}";
				var message = Localization.Format ("SettingView.Line.Invitation.Message");
				// The localized message is escaped and put into the share URL before it is opened.
				var url = string.Format (format, WWW.EscapeURL (message));

				Application.OpenURL (url);
		});
	}

	public void OnLoginBonusButtonClicked () 
	{
		var user = Game.User.loginBonus;
		var bonus = Game.Opr.normalLoginBonus;
		// 表示する対応しているイベント内容がいずれか無い場合、開かない
		if (user.normalLoginBonusHistories.Count <= 0 || bonus.rewards.Count <= 0) {
			return;
		}

		var window = SingletonBehaviour<UIManager>.Instance.PresentUI<CalendarWindow>();
		window.Initialize (false, false);
	}

	public void OnSoundSettingButtonClicked ()
	{
		SingletonBehaviour<UIManager>.Instance.PresentUI<SoundSettingWindow>();
	}

	public void OnNotificationButtonClicked () {
		var window = SingletonBehaviour<UIManager>.Instance.PresentUI<NotificationSettingWindow>();
		window.Initialize();
	}

	/// <summary>
	/// Returns only the query part, e.g. "?user_code=" plus the escaped code, for callers to append
	/// to a base URL.
	/// </summary>
	public static string URLParamsUserCode () {
		var list = new StringBuilder ();
		list.Append(string.Format ("?user_code={0}", WWW.EscapeURL(Game.User.UserCode)));

		return list.ToString ();
	}
}
