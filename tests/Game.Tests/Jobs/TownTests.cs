using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Town and production jobs (19 to 26), each from its entry in the town: a facility tapped or the HUD's handler
/// called, through the windows it opens, to the request sent and what the user gets.
/// </summary>
public class TownTests : SceneTest
{
	// Whether a request of that method and path ("Patch /api/facilities/3/expand") has gone out.
	bool Sent(string request)
	{
		return RequestPaths.Contains(request);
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
			CloseTips();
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
		Assert.True(Sent("Post /api/items/vend"));
		Assert.Equal(1, Game.User.Items.FindByMstID(11).amount);

		extension.onExpandButton();
		Opened<ConfirmWindow>().OnOKButtonClicked();
		var silo = Game.User.Facilities.Silo;
		RunUntil(() => silo.Capacity == 75, "the silo is expanded");
		Assert.True(Sent("Patch /api/facilities/3/expand"));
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
		Assert.True(Sent("Post /api/layouts/expand"));

		// Spring is copied onto it.
		item(1).OnOwnedContentClicked();
		window.OnCopyButtonClicked();
		item(2).OnCopyToButtonClicked();
		RunUntil(() => Sent("Patch /api/layouts/copy") && !IngameController.Layout.Layouts[1].IsDummy, "the layout is copied");

		// A blank name is refused without a request; "Summer" is sent.
		item(2).OnOwnedContentClicked();
		var name = item(2).GetComponentInChildren<UIInput>(true);
		name.value = "  ";
		item(2).OnSubmit();
		Opened<ConfirmWindow>().OnOKButtonClicked();
		Assert.False(Sent("Patch /api/layouts/change_name"));
		name.value = "Summer";
		item(2).OnSubmit();
		RunUntil(() => IngameController.Layout.Layouts[1].Name == "Summer", "the layout is renamed");
		Assert.True(Sent("Patch /api/layouts/change_name"));

		// Used: activated, and the town loads anew.
		var user = Game.User;
		window.OnUseButtonClicked();
		RunUntil(() => Sent("Patch /api/layouts/activate") && IngameController.Instance != null && IngameController.Instance.Loaded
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
	public void CornIsSownFeedGroundAHenFedAndWheatReaped()
	{
		ReadyIngame();
		// The empty field: Arthur, picked first, sows corn, the second of its two seeds.
		var field = Tap<PlowFieldFacility>(12);
		Opened<AvatarSelectWindow>().OnDecideButton();
		var seeds = Opened<ItemChooseDialog>().GetComponentsInChildren<ItemChooseContent>();
		Assert.Equal(new[] { 1, 2 }, seeds.Select(s => s.Recipe.Id));
		Drag(seeds[1], field.gameObject);
		RunUntil(() => Sent("Post /api/slots/utilize"), "the corn is sown");
		Assert.Equal(2, field.FacilitySlot.SlotModel.mstItemRecipeId);
		Assert.Equal(5, Game.User.Items.FindByMstID(2).amount);

		// The feed mill: Arthur, picked first, grinds chicken feed from a corn, dropped on a free place of its bench.
		var mill = Tap<ManufacturerFacility>(9002);
		Opened<AvatarSelectWindow>().OnDecideButton();
		var produce = Opened<ProduceItemChooseView>();
		var feed = produce.GetComponentsInChildren<ProduceItemContent>().Single();
		feed.SendMessage("OnPress", true);
		feed.SendMessage("OnDragStart");
		feed.StopDragging(produce.GetComponentsInChildren<ProduceStock>().First(s => s.slot.IsWaiting).gameObject);
		Assert.Equal(4, Game.User.Items.FindByMstID(2).amount);
		// Its work is cut short with crystals.
		RunUntil(() => produce.GetComponentInChildren<RemainingTime>() != null, "the grinding's time left is shown");
		produce.GetComponentInChildren<RemainingTime>().OnShortenButton();
		Opened<UseDiamondWindow>().OnOKButtonClicked();
		RunUntil(() => Sent("Patch /api/slots/900201/chop_time") && mill.GetComponentsInChildren<FacilityProduct>().Any(), "the grinding is cut short");

		// The poultry farm's hungry hens: one is fed.
		var poultry = Tap<StockFarmFacility>(9003);
		Opened<AvatarSelectWindow>().OnDecideButton();
		Drag(Opened<ItemChooseDialog>().GetComponentsInChildren<ItemChooseContent>().Single(), poultry.GetComponentsInChildren<StockSlot>().First().gameObject);
		RunUntil(() => Game.User.Items.FindByMstID(5).amount == 1 && SlotRequestQueue.RequestCount == 0, "the hen is fed");

		// The ripe wheat field: the sickle is dragged onto it, and two wheat are reaped.
		var wheat = Game.User.Items.FindByMstID(1).amount;
		var ripe = Tap<PlowFieldFacility>(11);
		Drag(Opened<SickleDialog>().GetComponentInChildren<CollectContent>(), ripe.gameObject);
		RunUntil(() => Sent("Delete /api/slots/collect") && SlotRequestQueue.RequestCount == 0, "the wheat is reaped");
		Assert.Equal(wheat + 2, Game.User.Items.FindByMstID(1).amount);

		// The feed mill tapped: its three chicken feed are collected.
		mill.OnTap(true);
		RunUntil(() => Game.User.Items.FindByMstID(5).amount == 4 && SlotRequestQueue.RequestCount == 0, "the chicken feed is collected");
		RunUntilIconsLanded();
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void ATreeIsFelledWithTheAxeAWeedPulledAndLandOpened()
	{
		ReadyIngame();
		// The broadleaf tree: the axe (of two) is dragged onto it.
		var tree = Object.FindObjectsOfType<ObstacleObject>().Single(o => o.name.StartsWith("BroadleafTree"));
		tree.OnTap(true);
		Drag(Opened<DestructionDialog>().GetComponentInChildren<CollectContent>(), tree.gameObject);
		RunUntil(() => Sent("Delete /api/obstacles/remove"), "the tree is felled");
		RunUntilIconsLanded();
		Assert.Equal(1, Game.User.Items.FindByMstID(20).amount);

		// The weed that has grown: pulled with the other axe.
		var weed = Object.FindObjectsOfType<WeedObject>().Single();
		weed.OnTap(true);
		Drag(Opened<DestructionDialog>().GetComponentInChildren<CollectContent>(), weed.gameObject);
		RunUntil(() => Sent("Delete /api/weeds/7001/remove"), "the weed is pulled");
		Assert.Equal(0, Game.User.Items.FindByMstID(20).amount);

		// The untapped block of land: it takes no items, so a yes opens it.
		Object.FindObjectsOfType<UntappedLandBlock>().Single().OnTap(true);
		Opened<TappedLandWindow>().OnTappedLandButton();
		Opened<ConfirmWindow>().OnOKButtonClicked();
		RunUntil(() => Sent("Post /api/lands"), "the land is opened");
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void CedricExploresTheMountainAndIsCalledBack()
	{
		ReadyIngame();
		// The mountain: Cedric is picked in place of the first in the list, and sent.
		var mountain = Tap<ExplorationFacility>(8001);
		var select = Opened<ExplorerSelectWindow>();
		var first = select.GetComponentsInChildren<AvatarSelectItem>().Single(i => i.IsSelect);
		first.OnTap();
		select.GetComponentsInChildren<AvatarSelectItem>().Single(i => i.avatar != null && i.avatar.id == 3).OnTap();
		select.OnDecideButtonTap();
		Opened<ExplorationWindow>().OnOKButtonClicked();
		RunUntil(() => Sent("Post /api/facilities/8001/explorers") && mountain.Model.explorers.Single().id == 1, "Cedric sets off");

		// Tapped again while he explores: he is called back with crystals.
		mountain.OnTap(true);
		RunUntil(() => Object.FindObjectsOfType<RemainingTime>().Any(), "the time left is shown");
		Object.FindObjectsOfType<RemainingTime>().Single().OnShortenButton();
		Opened<UseDiamondWindow>().OnOKButtonClicked();
		RunUntil(() => Sent("Patch /api/facilities/8001/explorers/force_return") && mountain.GetComponentsInChildren<FacilityProduct>().Any(), "Cedric is called back");

		// Back home: a tap collects his find, two of item 130.
		var found = Game.User.Items.FindByMstID(130);
		var had = found == null ? 0 : found.amount;
		mountain.OnTap(true);
		RunUntil(() => Sent("Patch /api/facilities/8001/explorers/1/collect"), "his find is collected");
		Assert.Equal(had + 2, Game.User.Items.FindByMstID(130).amount);
		RunUntilIconsLanded();

		Assert.Empty(Exceptions);
	}

	[Fact]
	public void ArthurAndBeatriceBuildTheFeedMillWhichIsFinishedWithCrystals()
	{
		ReadyIngame();
		// The feed mill waits for builders: Beatrice joins Arthur, picked first.
		var construction = Tap<ConstructionFacility>(9001);
		var select = Opened<AvatarSelectWindow>();
		select.GetComponentsInChildren<AvatarSelectItem>().Single(i => i.avatar != null && i.avatar.id == 2).OnTap();
		select.OnDecideButton();
		RunUntil(() => Sent("Post /api/facilities/9001/builders"), "the builders start");
		Assert.Equal(new[] { 1, 2 }, construction.Model.builders.Select(b => b.avatarId).OrderBy(id => id));

		// Tapped while they build: the work is cut short with crystals.
		construction.OnTap(true);
		Opened<ConstructingView>().OnShortenButtonTap();
		Opened<UseDiamondWindow>().OnOKButtonClicked();
		RunUntil(() => Sent("Post /api/facilities/9001/builders/reduce") && construction.Model.IsBuildEnded && !construction.Model.IsConnectingCompleteBuilders, "the work is cut short");

		// Tapped once built: the feed mill is opened.
		construction.OnTap(true);
		RunUntil(() => Sent("Patch /api/facilities/9001/activate")
			&& SingletonBehaviour<FacilityManager>.Instance.FindAll<ManufacturerFacility>().Any(f => f.Model.id == 9001), "the feed mill is opened");
		Assert.Empty(Exceptions);
	}

	// A shop icon dragged out to the right, onto the town.
	static void DragOut(ShopItemIcon icon)
	{
		icon.SendMessage("OnPress", true);
		icon.SendMessage("OnDragStart");
		icon.SendMessage("OnDrag", new Vector2(40, 0));
	}

	[Fact]
	public void AFieldIsBoughtFromTheShopAndPlaced()
	{
		var town = ReadyIngame();
		var money = Game.User.Money;
		// The field's icon (10 coins) is dragged out of the shop onto the town, and the move window's OK places it.
		System.Func<Shop, ShopItemIcon> fieldIcon = shop =>
			shop.GetComponentsInChildren<ShopContent>().First(c => c.mstShop != null && c.mstShop.Id == 1).GetComponentInChildren<ShopItemIcon>();
		town.IngameUIRoot.IngamePanel.OnShopButtonClicked();
		DragOut(fieldIcon(Opened<Shop>()));
		Opened<TransferUI>().OnMoveEnd();
		RunUntil(() => Sent("Post /api/facilities"), "the field is bought");
		Assert.Equal(money - 10, Game.User.Money);
		Assert.Equal(4, Game.User.Facilities.Count(f => f.mstFacilityId == 111));

		// With 5 coins left, another field, dragged out of the shop that is open again and on beside the first (placed at
		// 30,42, 2 by 2), is refused: its 2 crystals are offered instead, and taken.
		Game.User.Money = 5;
		DragOut(fieldIcon(Opened<Shop>()));
		var transfer = Opened<TransferUI>();
		Object.FindObjectsOfType<FacilityShopMockup>().Single().Position = FarmRoot.Territory.Tiles.UVToWorld(new GridUV(30, 45));
		transfer.OnMoveEnd();
		Opened<UseDiamondWindow>().OnOKButtonClicked();
		RunUntil(() => Requests.Any(r => r.StartsWith("Post /api/facilities?") && r.Contains("pay_with=crystal")), "the field is bought with crystals");
		Assert.Equal(5, Game.User.Money);
		Assert.Equal(5, Game.User.Facilities.Count(f => f.mstFacilityId == 111));
		Assert.Equal(28, Game.User.Crystal);

		Assert.Empty(Exceptions);
	}

	// A finger held on the facility, as the town's concentration detector reports it: started, charging, then long
	// enough to move it; the finger then lifted.
	static void LongPress(FacilityBase facility)
	{
		var town = IngameController.Instance;
		foreach (var held in new[] { 0f, 0.1f, 1f })
		{
			var e = new FingerConcentrationEvent { Phase = held == 0f ? FingerConcentrationPhase.Started : FingerConcentrationPhase.Updated, StartTime = Time.time - held };
			typeof(FingerEvent).GetProperty("Finger").SetValue(e, FingerGestures.GetFinger(0));
			typeof(FingerEvent).GetProperty("Selection").SetValue(e, facility.gameObject);
			typeof(IngameController).GetMethod("OnFingerConcentration", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(town, new object[] { e });
		}
		typeof(IngameController).GetMethod("OnFingerUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(town, new object[] { new FingerUpEvent() });
	}

	[Fact]
	public void TheFlowerBedIsMovedByALongPressStoredAndSetAgain()
	{
		ReadyIngame();
		var bed = SingletonBehaviour<FacilityManager>.Instance.Find(f => f.Model.id == 14);
		LongPress(bed);
		Opened<TransferUI>().OnMoveEnd();
		RunUntil(() => Sent("Patch /api/facilities/14/move"), "the bed is moved");

		// Held again and put back: it is stored.
		var stood = bed.Position;
		LongPress(bed);
		Opened<TransferUI>().OnPutBack();
		RunUntil(() => Sent("Patch /api/facilities/14/unset") && IngameController.Instance.IsNormalState, "the bed is stored");

		// Dragged out of the shop again, the stored bed is set, not bought.
		var money = Game.User.Money;
		IngameController.Instance.IngameUIRoot.IngamePanel.OnShopButtonClicked();
		DragOut(Opened<Shop>().GetComponentsInChildren<ShopContent>().First(c => c.mstShop != null && c.mstShop.PurchasableId == 151).GetComponentInChildren<ShopItemIcon>());
		// The mock-up is dragged to where the bed stood.
		var transfer = Opened<TransferUI>();
		Object.FindObjectsOfType<FacilityShopMockup>().Single().Position = stood;
		transfer.OnMoveEnd();
		RunUntil(() => Sent("Patch /api/facilities/set") && Game.User.Facilities.Any(f => f.mstFacilityId == 151 && f.u != null), "the bed is set");
		Assert.Equal(money, Game.User.Money);

		Assert.Empty(Exceptions);
	}
}
