using System;
using UnityEngine;
using Xunit;

/// <summary>Job 10, resume check: coming back from the background asks for the environment and reloads the town when the game clock is off.</summary>
public class ResumeTests : SceneTest
{
	[Fact]
	public void AResumeWithTheClockOffReloadsTheTown()
	{
		var town = ReadyIngame();
		var user = Game.User;

		// In the background the game clock goes an hour ahead of the server's (SuspendTimeChecker allows 15 s).
		Engine.Pause(true);
		GameTime.BaseTime = GameTime.BaseTime + TimeSpan.FromHours(1);
		Engine.Pause(false);

		RunUntil(() => IngameController.Instance != null && IngameController.Instance != town && IngameController.Instance.Loaded,
			"the town is loaded anew", 60);
		Assert.NotSame(user, Game.User);
		Assert.Empty(Exceptions);
	}
}
