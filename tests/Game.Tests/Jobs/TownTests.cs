using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Town and production jobs (19 to 26), each from its entry in the town: a facility tapped or the HUD's handler
/// called, through the windows it opens, to the request sent and what the user gets.
/// </summary>
public class TownTests : SceneTest, System.IDisposable
{
	// The requests the game sent (HTTPLogger's "=> Patch http://host/api/facilities/3/expand" as "PATCH /api/facilities/3/expand").
	readonly List<string> sent = new List<string>();

	public TownTests()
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
			lock (sent)
				sent.Add(request.Groups[1].Value.ToUpperInvariant() + " " + request.Groups[2].Value);
	}

	bool Sent(string request)
	{
		lock (sent)
			return sent.Contains(request);
	}

	static T Tap<T>(int facilityId) where T : FacilityBase
	{
		var facility = (T)SingletonBehaviour<FacilityManager>.Instance.Find(f => f.Model.id == facilityId);
		facility.OnTap(true);
		return facility;
	}

	static T Window<T>() where T : Object
	{
		return (T)Object.FindObjectOfType(typeof(T));
	}

	// Runs frames until the window is open, closing the tips that a first visit shows on the way.
	static T Opened<T>() where T : BaseUI
	{
		RunUntil(() =>
		{
			foreach (var tip in Object.FindObjectsOfType<SupplementTutorialWindow>().Where(w => w.IsOpen && !w.IsAnimating))
				tip.OnCloseButtonClicked();
			return Window<T>() != null && Window<T>().IsOpen;
		}, typeof(T).Name + " is open");
		return Window<T>();
	}

	[Fact]
	public void TheSiloIsExpandedWithAPlankBoughtWithCrystalsAndTheBarnOpens()
	{
		ReadyIngame();
		Tap<InventoryFacility>(3);
		Opened<SiloView>().ExpandCapacity();
		var extension = Opened<InventoryExtensionWindow>();
		// The silo's first expansion takes a nail, which the user has, and a plank, which he buys with 5 crystals.
		var plank = extension.GetComponentsInChildren<ExtensionInventoryItem>().Single(i => i.name == "0011");
		plank.GetComponentInChildren<UseDiamondButton>().OnUseCrystal();
		Opened<UseDiamondWindow>().OnOKButtonClicked();
		RunUntil(() => Game.User.Crystal == 25, "the plank is paid for");
		Assert.True(Sent("POST /api/items/vend"));
		Assert.Equal(1, Game.User.Items.FindByMstID(11).amount);

		extension.onExpandButton();
		Opened<ConfirmWindow>().OnOKButtonClicked();
		var silo = Game.User.Facilities.Silo;
		RunUntil(() => silo.Capacity == 75, "the silo is expanded");
		Assert.True(Sent("PATCH /api/facilities/3/expand"));
		Assert.Equal(0, Game.User.Items.FindByMstID(11).amount);

		Tap<InventoryFacility>(2);
		Opened<BarnView>();
		Assert.Empty(Exceptions);
	}
}
