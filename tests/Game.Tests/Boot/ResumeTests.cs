using System;
using Xunit;

/// <summary>Job 10, resume check: coming back from the background asks for the environment and reloads the town when the game clock is off.</summary>
public class ResumeTests
{
	[Fact(Skip = "Waits for the Ingame scene to load: its prefabs (FacilityManager's shop mock-ups, the facilities' assets with their FacilityBase, the avatar base prefab, AtlasManager, the obstacle SpawnPool, TerritoryController's tile data) are not built yet")]
	public void AResumeWithTheClockOffReloadsTheTown()
	{
		Town.Start();
		var town = IngameController.Instance;

		UnityEngine.Engine.Pause(true);
		GameTime.BaseTime = GameTime.BaseTime + TimeSpan.FromHours(1);
		UnityEngine.Engine.Pause(false);
		GameHarness.RunUntil(() => IngameController.Instance != town && Town.IsNormal, 20000);

		Assert.Equal(2, Town.Requests.FindAll(r => r == "POST /api/user/modernize").Count);
	}
}
