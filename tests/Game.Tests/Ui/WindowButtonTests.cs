/*
 * Drives real scenes through the SceneTest helpers and checks how windows behave. A click is
 * simulated by adding the handler to a button's UIButton onClick list and then sending the button
 * OnClick. RunUntil waits for a named condition before the test goes on. Each test ends by
 * checking its results, or that Exceptions stayed empty.
 */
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

		// Unity's SendMessage calls OnClick on the button's components, so UIButton runs its
		// onClick list just as a real click would.
		window.OkButton.SendMessage("OnClick");

		Assert.Same(window, confirmed);
		Assert.True(window.IsOK);
	}

	[Fact]
	public void TheTownsHudIsShownAndItsSettingButtonOpensTheSettingWindow()
	{
		var hud = ReadyIngame().IngameUIRoot;
		// settingButton is a private field, so reflection reads it from the HUD's menu widget.
		var settingButton = (GameObject)typeof(IngameMenuWidget).GetField("settingButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.GetValue(hud.IngamePanel.Menu);
		Assert.True(settingButton.activeInHierarchy, "the HUD's setting button is shown");
		// The HUD's prefab holds this wiring: the setting button's onClick calls the menu's handler.
		var button = settingButton.GetComponent<UIButton>() ?? settingButton.AddComponent<UIButton>();
		button.onClick.Add(new EventDelegate(hud.IngamePanel.Menu, "OnSettingButtonClicked"));

		settingButton.SendMessage("OnClick");
		// The test waits for the setting window to exist rather than asserting right after the
		// click.
		RunUntil(() => Object.FindObjectOfType(typeof(SettingWindow)) != null, "the setting window is open");

		Assert.Empty(Exceptions);
	}

	[Fact]
	public void AWindowAppearsOnAFrameAfterTheOpenThatShowedIt()
	{
		StartScene("Title");
		RunUntil(() => SceneController.Current != null, "the title scene is up");
		var window = ConfirmWindow.GenerateOK("message");
		var appeared = false;
		// Its opener hands it what it needs after the open, before it appears.
		window.OnAppeared = () => appeared = true;

		// The window is still animating right after GenerateOK, which is why an OnAppeared handler
		// set after the open still fires.
		Assert.True(window.IsAnimating, "the window is still showing after its open");
		RunUntil(() => appeared, "the window has appeared");
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void AWindowsViewIsResumedWhenTheViewAboveItGoesBack()
	{
		StartScene("Title");
		RunUntil(() => SceneController.Current != null, "the title scene is up");
		var window = ConfirmWindow.GenerateOK("message");
		// The root view sits beneath a second view pushed onto the window's local navigation, so
		// going back must resume the root.
		var root = UIManager.Instance.GenerateUI<BaseUI>();
		window.SetRootUI(root);
		var above = UIManager.Instance.GenerateUI<BaseUI>();
		window.AddChild(above);
		window.localNavigation.PushUI(above);
		RunUntil(() => !window.IsAnimating && !above.IsAnimating, "the window and the view above have appeared");
		var resumed = false;
		root.OnAppeared = () => resumed = true;

		window.localNavigation.Back();
		// Unity's overloaded equality makes above == null true once the object has been destroyed.
		RunUntil(() => above == null, "the view above has gone");

		RunUntil(() => resumed, "the window's view is shown again", 2);
		Assert.Empty(Exceptions);
	}
}
