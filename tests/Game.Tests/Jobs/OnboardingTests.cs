/*
 * Drives the title scene through the test harness. One test caches a bundle, clears the caches
 * from the title settings and checks it is gone. It then feeds a two-finger gesture to the input
 * provider until the environment switch window shows. The other test serves a 403 for the access
 * check and waits for its failure callback. Shows checks the first found instance of a type is
 * active.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Title jobs: title settings (device transfer: SettingsTests; the new player's scenes: TutorialSceneTests).</summary>
public class OnboardingTests : SceneTest
{
	[Fact]
	public void TitleSettingsClearTheCachesAndTheAdminGestureOpensTheEnvironmentSwitch()
	{
		StartScene("Title");
		RunUntil(() => SceneController.Current is TitleController && SceneController.Current.Loaded, "the title scene is loaded");
		// A bundle that an earlier session cached (from the asset host that the environment names).
		GameHarness.Await(Game.UpdateAppEnvironment());
		var loader = SingletonBehaviour<AssetBundleLoader>.Instance;
		// Initialize hands back a progress that is polled; the bundle is cached only once it is
		// done.
		var progress = loader.Initialize();
		RunUntil(() => progress.IsDone, "the bundles' manifest is in");
		loader.UpdateCache("icons/item");
		RunUntil(() => loader.IsCacheExists("icons/item"), "the bundle is cached");

		((TitleController)SceneController.Current).OnTitleSettingButton();
		RunUntil(() => Shows<TitleSettingView>(), "the title settings are shown");
		((TitleSettingView)Object.FindObjectOfType(typeof(TitleSettingView))).OnCacheClearButton();
		((AttentionConfirmWindow)Object.FindObjectOfType(typeof(AttentionConfirmWindow))).OnOKButtonClicked();
		// AttentionConfirmWindow is itself a ConfirmWindow, so the result window is told apart by
		// type; the clearing gets a limit of 30.
		RunUntil(() => Object.FindObjectsOfType<ConfirmWindow>().Any(w => !(w is AttentionConfirmWindow)), "the caches are cleared", 30);
		Assert.False(loader.IsCacheExists("icons/item"));

		// The admin gesture: one finger up right then down right, another down left then up left, both let go.
		var input = FingerGestures.Instance.InputProvider;
		// Each step sets finger 0 to its first pair and finger 1 to its second for two frames:
		// finger 0 goes (0,0), (100,100), (200,-100); finger 1 goes (500,500), (400,400),
		// (300,600).
		foreach (var step in new[] { new[] { 0, 0, 500, 500 }, new[] { 100, 100, 400, 400 }, new[] { 200, -100, 300, 600 } })
		{
			input.SetInputState(0, true, new Vector2(step[0], step[1]));
			input.SetInputState(1, true, new Vector2(step[2], step[3]));
			Engine.RunFrames(2);
		}
		// Both fingers released, which ends the gesture.
		input.SetInputState(0, false, Vector2.zero);
		input.SetInputState(1, false, Vector2.zero);
		RunUntil(() => Shows<TitleEnvSwitchWindow>(), "the access is checked and the environment switch shown");
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void AnAccessCheckThatTheServerRefusesFails()
	{
		StartScene("Title");
		RunUntil(() => SceneController.Current is TitleController && SceneController.Current.Loaded, "the title scene is loaded");

		System.Exception failed = null;
		// The served status 403 is what the check must refuse; the Fail callback records its
		// exception.
		using (new ServedAnswer("api/game/check_access.status.json", "403"))
		{
			Game.CheckAccess().Fail(e => failed = e);
			RunUntil(() => failed != null, "the refused access check fails");
		}
		Assert.Empty(Exceptions);
	}

	static bool Shows<T>() where T : Component
	{
		// FindObjectOfType returns a single instance, so a hidden one found first makes this
		// false.
		var ui = (T)Object.FindObjectOfType(typeof(T));
		return ui != null && ui.gameObject.activeInHierarchy;
	}
}
