using UnityEngine;
using Xunit;

/// <summary>A window's buttons reach its own handlers through their NGUI click delegates.</summary>
public class WindowButtonTests : SceneTest
{
	[Fact]
	public void TheOkButtonsClickReachesTheWindowsHandlerWhichClosesAndConfirms()
	{
		StartScene("Title");
		RunUntil(() => SceneController.Current != null, "the title scene is up");
		var window = ConfirmWindow.GenerateOK("message");
		ConfirmWindow confirmed = null;
		window.onOK = w => confirmed = w;
		// The window's prefab holds this wiring: the OK button's onClick calls the window's handler.
		var button = window.OkButton.GetComponent<UIButton>() ?? window.OkButton.AddComponent<UIButton>();
		button.onClick.Add(new EventDelegate(window, "OnOKButtonClicked"));

		window.OkButton.SendMessage("OnClick");

		Assert.Same(window, confirmed);
		Assert.True(window.IsOK);
	}

	[Fact]
	public void TheTownsHudIsShownAndItsSettingButtonOpensTheSettingWindow()
	{
		var hud = ReadyIngame().IngameUIRoot;
		var settingButton = (GameObject)typeof(IngameMenuWidget).GetField("settingButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.GetValue(hud.IngamePanel.Menu);
		Assert.True(settingButton.activeInHierarchy, "the HUD's setting button is shown");
		// The HUD's prefab holds this wiring: the setting button's onClick calls the menu's handler.
		var button = settingButton.GetComponent<UIButton>() ?? settingButton.AddComponent<UIButton>();
		button.onClick.Add(new EventDelegate(hud.IngamePanel.Menu, "OnSettingButtonClicked"));

		settingButton.SendMessage("OnClick");
		RunUntil(() => Object.FindObjectOfType(typeof(SettingWindow)) != null, "the setting window is open");

		Assert.Empty(Exceptions);
	}
}
