using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 8, 9 and 11: what the home town does once its data is in.</summary>
public class TownStartTests
{
	[Fact(Skip = "Waits for the Ingame scene to load: its prefabs (FacilityManager's shop mock-ups, the facilities' assets with their FacilityBase, the avatar base prefab, AtlasManager, the obstacle SpawnPool, TerritoryController's tile data) are not built yet")]
	public void TheAfterLoadFlowEndsAndPollingStarts()
	{
		Town.Start();
		GameHarness.RunUntil(() => Town.Requests.Contains("GET /api/polling"), 5000);

		Assert.Null(Object.FindObjectOfType(typeof(AfterLoadFlow)));
		Assert.True(Town.Requests.IndexOf("POST /api/user/modernize") < Town.Requests.IndexOf("GET /api/nursery"));
	}

	[Fact(Skip = "Waits for the Ingame scene to load: its prefabs (FacilityManager's shop mock-ups, the facilities' assets with their FacilityBase, the avatar base prefab, AtlasManager, the obstacle SpawnPool, TerritoryController's tile data) are not built yet")]
	public void BreadInTheOvenIsAnnouncedByALocalNotification()
	{
		var notices = new System.Collections.Generic.List<string>();
		Application.LogCallback listen = (message, trace, type) => { if (message.Contains("sendNotification")) notices.Add(message); };
		Application.logMessageReceived += listen;
		try {
			Town.Start();
		} finally {
			Application.logMessageReceived -= listen;
		}

		Assert.Contains(notices, n => n.Contains(", 9002, "));
	}
}
