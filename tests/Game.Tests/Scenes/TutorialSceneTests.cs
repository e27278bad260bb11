using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs of a new player, each from its entry: the terms, the prologue, the family head, the town's tutorial. The
/// server stand-in serves the player's state as the real server holds it at that point (ServedUser).
/// </summary>
public class TutorialSceneTests : SceneTest, System.IDisposable
{
	// The requests the game sent, as "PATCH /api/user/agree_to_terms" (HTTPLogger's "=> Patch http://host/…").
	readonly List<string> sent = new List<string>();

	public TutorialSceneTests()
	{
		Application.logMessageReceived += Record;
	}

	void System.IDisposable.Dispose()
	{
		Application.logMessageReceived -= Record;
		Dispose();
	}

	void Record(string message, string stackTrace, LogType type)
	{
		var request = Regex.Match(message, @"^=> (\w+) \w+://[^/]+(/[^?\s]*)");
		if (request.Success)
			sent.Add(request.Groups[1].Value.ToUpperInvariant() + " " + request.Groups[2].Value);
	}

	static T Shown<T>() where T : Component
	{
		var ui = (T)Object.FindObjectOfType(typeof(T));
		return ui != null && ui.gameObject.activeInHierarchy ? ui : null;
	}

	static T Field<T>(object owner, string name)
	{
		return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);
	}

	[Fact]
	public void TheTermsAreShownAgreedToAndTheTownFollows()
	{
		using (var user = new ServedUser(u => u["agreedToTerms"] = false))
		{
			StartScene("Title");
			RunUntil(() => SceneController.Current is TitleController && SceneController.Current.Loaded, "the title scene is loaded");
			((TitleController)SceneController.Current).OnStartButtonClicked();
			// Out of the tutorial, the player is told first that the terms have changed.
			RunUntil(() => Shown<ConfirmWindow>() != null, "the terms notice is shown", 60);
			Shown<ConfirmWindow>().OnOKButtonClicked();

			// The terms' text, from the official site (here the server stand-in); then they can be agreed to.
			var terms = File.ReadAllText(Path.Combine(GameHarness.ServerData, "policies", "TermsOfService.txt"));
			RunUntil(() => Shown<TOSWindow>() != null && Field<UILabel>(Shown<TOSWindow>(), "text").text == terms, "the terms are shown", 30);
			RunUntil(() => Field<UIButton>(Shown<TOSWindow>(), "okButton").isEnabled, "the terms can be agreed to");
			Shown<TOSWindow>().OnAgreeButton();
			RunUntil(() => sent.Contains("PATCH /api/user/agree_to_terms"), "the agreement is sent");
		}
		// The server now holds the terms agreed to: the town loads.
		RunUntil(() => SceneController.Current is IngameController && SceneController.Current.Loaded, "the town is loaded", 60);
		Assert.True(Game.User.AgreedToTerms);
		Assert.Empty(Exceptions);
	}
}
