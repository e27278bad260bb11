using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 17 and 68 from the HUD's setting button: device transfer; settings and profile.</summary>
public class SettingsTests : SceneTest
{
	// The open window of that class, once it has appeared.
	static T Shown<T>() where T : BaseUI
	{
		T shown = null;
		RunUntil(() => (shown = Object.FindObjectsOfType<T>().FirstOrDefault(w => w.IsOpen && !w.IsAnimating)) != null, typeof(T).Name + " is shown");
		return shown;
	}

	// The confirmation's OK, once it has appeared; it is gone after.
	static void Confirm()
	{
		var confirm = Shown<ConfirmWindow>();
		confirm.OnOKButtonClicked();
		RunUntil(() => confirm == null, "the confirmation is closed");
	}

	[Fact]
	public void DeviceTransferShowsTheCodesInTheTownAndTheTitleLinksWithThem()
	{
		// The old device: the settings' device transfer shows the codes that the server hands out.
		ReadyIngame().IngameUIRoot.IngamePanel.Menu.OnSettingButtonClicked();
		Shown<SettingView>().OnModelChangeButtonClicked();
		Shown<ModelChangeMenuView>().OnCordConfirmationButton();
		var codes = Shown<CodeCheckView>();
		var changeCode = codes.transform.Find("changeCodeLabel").GetComponent<UILabel>();
		RunUntil(() => changeCode.text == "LK4Q8ZP2", "the codes are shown");
		Assert.Equal("7351", codes.transform.Find("passCodeLabel").GetComponent<UILabel>().text);

		// The new device's title: its settings' device transfer takes the codes (a blank pass is refused without a request).
		StartScene("Title");
		RunUntil(() => SceneController.Current is TitleController && SceneController.Current.Loaded, "the title is loaded");
		var title = SceneController.Current;
		((TitleController)title).OnTitleSettingButton();
		Shown<TitleSettingView>().OnModelChangeButton();
		var input = Shown<ModelChangeCodeInputView>();
		input.transform.Find("changeCodeInput").GetComponent<UIInput>().value = "LK4Q8ZP2";
		var pass = input.transform.Find("passCodeInput").GetComponent<UIInput>();
		pass.value = " ";
		input.OnDecideButton();
		Assert.Equal("ModelChangeCodeInputView.NoInput", Shown<ConfirmWindow>().DescriptionLabel.text);
		Confirm();
		pass.value = "7351";
		input.OnDecideButton();
		var signIns = RequestPaths.Count(r => r == "Post /authenticator/sign_in");
		Shown<ColorMessageConfirmWindow>().OnOKButtonClicked();
		RunUntil(() => Object.FindObjectsOfType<ConfirmWindow>().Any(w => w.IsOpen && !w.IsAnimating && w.DescriptionLabel.text == "ModelChangeCodeInputView.ModelChange.Complete"),
			"the account is moved");
		Assert.True(RequestPaths.Count(r => r == "Post /authenticator/sign_in") > signIns);

		// Its OK goes back to the title, under the account moved here.
		Confirm();
		RunUntil(() => SceneController.Current != title && SceneController.Current is TitleController && SceneController.Current.Loaded, "back to the title");
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void NotificationHoursAndNicknameAreSavedAndTheContactFormAndTheLineInvitationOpen()
	{
		ReadyIngame().IngameUIRoot.IngamePanel.Menu.OnSettingButtonClicked();
		var setting = Shown<SettingView>();
		var log = new List<string>();
		Application.LogCallback logged = (message, trace, type) => log.Add(message);
		Application.logMessageReceived += logged;

		// The notification window: quiet hours on, from 22 o'clock (its drop-down list's item 22); two kinds of notice off.
		setting.OnNotificationButtonClicked();
		var window = Shown<NotificationSettingWindow>();
		// A frame passes before the user's first tap: its toggles start.
		Engine.Frame();
		var time = window.GetComponentInChildren<NotificationSettingTime>();
		time.OnSwitchSetting();
		time.OnFromLabelButton();
		Shown<DropDownList>().GetComponentsInChildren<DropDownListItem>()[22].OnSelect();
		var items = window.GetComponentsInChildren<NotificationSettingItem>();
		Assert.Equal(25, items.Length);
		items[0].SetCheckBoxEnable(false);
		items[3].SetCheckBoxEnable(false);
		// Closing asks first; its OK saves, and the window closes once the answer is in.
		window.OnCloseButtonClicked();
		Confirm();
		RunUntil(() => window == null, "the notification hours are saved");
		var saved = log.Single(m => m.StartsWith("=> Patch http://localhost:3000/api/user/notification?"));
		Assert.Contains("silent_flg=true&silent_start_hour=22&", saved);
		Assert.Contains("information=false&birth=true&facility_built=true&king_order=false", saved);
		Assert.Equal(22, Game.User.notification.SilentStartHour);

		// The nickname: a blank one is refused without a request, a new one saved.
		var input = setting.GetComponentInChildren<UIInput>();
		input.value = "  ";
		setting.OnNameChangeButtonClicked();
		Confirm();
		Assert.Equal(Game.User.Nickname, input.value);
		input.value = "Merlin";
		setting.OnNameChangeButtonClicked();
		RunUntil(() => Game.User.Nickname == "Merlin", "the nickname is saved");
		Confirm();

		// The contact form opens with the contact code that the server hands out.
		setting.OnQuestionButtonClicked();
		Confirm();
		RunUntil(() => log.Any(m => m.StartsWith("Application.OpenURL: ") && m.EndsWith("&user_name=Merlin&contact_id=C1024")), "the contact form opens");

		// The invitation by LINE: the user's invitation code fetched, LINE's message page opened.
		setting.OnInviteInLine();
		RunUntil(() => log.Any(m => m.StartsWith("Application.OpenURL: http://line.me/R/msg/text/?")), "the invitation opens in LINE");
		Assert.Contains("Get /api/setting/invitation_code", RequestPaths);
		Application.logMessageReceived -= logged;
		Assert.Empty(Exceptions);
	}
}
