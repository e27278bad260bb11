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

	// Runs frames until a window of that class is open, closing the tips that a first visit shows on the way.
	static T Opened<T>() where T : BaseUI
	{
		T window = null;
		RunUntil(() =>
		{
			foreach (var tip in Object.FindObjectsOfType<SupplementTutorialWindow>().Where(w => w.IsOpen && !w.IsAnimating))
				tip.OnCloseButtonClicked();
			window = Object.FindObjectsOfType<T>().FirstOrDefault(w => w.GetType() == typeof(T) && w.IsOpen && !w.IsAnimating);
			return window != null;
		}, typeof(T).Name + " is open");
		return window;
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

	[Fact]
	public void ASecondLayoutIsBoughtCopiedRenamedAndActivatedAndTheTownReloads()
	{
		var town = ReadyIngame();
		town.IngameUIRoot.IngamePanel.Menu.OnLayoutButtonClicked();
		var window = Opened<LayoutWindow>();
		System.Func<int, LayoutItem> item = n =>
			window.GetComponentsInChildren<LayoutItem>().Single(i => i.name.StartsWith(n.ToString("D4")));
		RunUntil(() => window.GetComponentsInChildren<LayoutItem>().Length == 2, "the layouts are listed");

		// The second slot costs 20 crystals (of 30).
		item(2).OnNotOwnContentClicked();
		Opened<UseDiamondWindow>().OnOKButtonClicked();
		Opened<AvatarConfirmWindow>().OnOKButtonClicked();
		RunUntil(() => Game.User.Crystal == 10, "the slot is paid for");
		Assert.True(Sent("POST /api/layouts/expand"));

		// Spring is copied onto it.
		item(1).OnOwnedContentClicked();
		window.OnCopyButtonClicked();
		item(2).OnCopyToButtonClicked();
		RunUntil(() => Sent("PATCH /api/layouts/copy") && !IngameController.Layout.Layouts[1].IsDummy, "the layout is copied");

		// A blank name is refused without a request; "Summer" is sent.
		item(2).OnOwnedContentClicked();
		var name = item(2).GetComponentInChildren<UIInput>(true);
		name.value = "  ";
		item(2).OnSubmit();
		Opened<ConfirmWindow>().OnOKButtonClicked();
		Assert.False(Sent("PATCH /api/layouts/change_name"));
		name.value = "Summer";
		item(2).OnSubmit();
		RunUntil(() => IngameController.Layout.Layouts[1].Name == "Summer", "the layout is renamed");
		Assert.True(Sent("PATCH /api/layouts/change_name"));

		// Used: activated, and the town loads anew.
		var user = Game.User;
		window.OnUseButtonClicked();
		RunUntil(() => Sent("PATCH /api/layouts/activate") && IngameController.Instance != null && IngameController.Instance.Loaded
			&& Game.User != user, "the town is loaded anew", 60);
		Assert.Empty(Exceptions);
	}

	// The drag that a finger makes: the item pressed and dragged, then moved over the thing in the town under it.
	static void Drag(UIDragDropItem item, GameObject over)
	{
		item.SendMessage("OnPress", true);
		item.SendMessage("OnDragStart");
		item.SendMessage("OnFingerGestureDrag", new DragGesture { State = GestureRecognitionState.InProgress, Selection = over, Fingers = { FingerGestures.GetFinger(0) } });
		item.SendMessage("OnPress", false);
	}

	[Fact]
	public void CornIsSownOnAFieldAndGrownWheatReaped()
	{
		ReadyIngame();
		// The empty field: Arthur, picked first, sows corn, the second of its two seeds.
		var field = Tap<PlowFieldFacility>(12);
		Opened<AvatarSelectWindow>().OnDecideButton();
		var seeds = Opened<ItemChooseDialog>().GetComponentsInChildren<ItemChooseContent>();
		Assert.Equal(new[] { 1, 2 }, seeds.Select(s => s.Recipe.Id));
		Drag(seeds[1], field.gameObject);
		RunUntil(() => Sent("POST /api/slots/utilize"), "the corn is sown");
		Assert.Equal(2, field.FacilitySlot.SlotModel.mstItemRecipeId);
		Assert.Equal(5, Game.User.Items.FindByMstID(2).amount);

		// The grown field: its wheat is reaped with the sickle.
		var grown = Tap<PlowFieldFacility>(11);
		var wheat = Game.User.Items.FindByMstID(1).amount;
		Drag(Opened<SickleDialog>().GetComponentInChildren<Sickle>(), grown.gameObject);
		RunUntil(() => Sent("DELETE /api/slots/collect"), "the wheat is reaped");
		Assert.Equal(wheat + 2, Game.User.Items.FindByMstID(1).amount);
		Assert.Empty(Exceptions);
	}
}
