using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 27-32: order board, own kiosk, a neighbour's kiosk, shopping cart, costume harbor, crystals and their history.</summary>
public class ShopsTests : SceneTest
{
	// The open window of that class, once it has appeared; the tips that a first visit shows before it are closed.
	static T Shown<T>() where T : BaseUI
	{
		T shown = null;
		RunUntil(() => CloseTips() && (shown = Object.FindObjectsOfType<T>().FirstOrDefault(w => w.IsOpen && !w.IsAnimating)) != null,
			typeof(T).Name + " is shown");
		return shown;
	}

	// The facility of that class in the town, tapped (at home or in a visited town, as the town's tap handler says).
	static void Tap<T>() where T : FacilityBase
	{
		SingletonBehaviour<FacilityManager>.Instance.Find(f => f is T).OnTap(SceneContext.IsHome);
	}

	// The truck drives off with its cargo; its animation (not here) ends with its event, ShipComplete.
	static void TruckDrivesOffAndComesBack()
	{
		var truck = (Truck)Object.FindObjectOfType(typeof(Truck));
		var drive = truck.GetComponentsInChildren<Animator>().Single(a => a.name == "trunkAnimator");
		RunUntil(() => drive.GetInteger("State") == (int)Truck.ActionStateType.Ship, "the truck drives off");
		truck.ShipComplete();
	}

	// The requests to paths under that one that went out while the action ran, once that many went out (the town's
	// polling goes on meanwhile).
	List<string> RequestsWhile(string path, int count, System.Action action)
	{
		var before = Requests.Count;
		System.Func<List<string>> requests = () => Requests.Skip(before).Where(r => r.Contains(" " + path)).ToList();
		action();
		RunUntil(() => requests().Count >= count, count + " requests to " + path);
		return requests();
	}

	[Fact]
	public void HarborTradesAPatternForItemsAndOneForCrystalsAndItsShipIsCalledBack()
	{
		ReadyIngame();
		var crystal = Game.User.Crystal;
		var wheat = Game.User.Items.FindByMstID(1).amount;
		Tap<HarborFacility>();
		var window = Shown<HarborWindow>();
		HarborItem[] items = null;
		RunUntil(() => (items = window.GetComponentsInChildren<HarborItem>()).Length == 2, "the ship's patterns are listed");

		// The sailor pattern for 4 wheat and 2 corn; the straw hat pattern for 15 crystals, after a confirmation.
		var requests = RequestsWhile("/api/harbor", 2, () =>
		{
			items[0].OnTap();
			window.OnPurchaseButton();
			RunUntil(() => Game.User.Items.FindByMstID(500).amount == 1, "the sailor pattern is traded");
			items[1].OnTap();
			window.OnPurchaseButton();
			Shown<CommonIconCrystalRequestConfirmWindow>().OnOKButtonClicked();
			RunUntil(() => Game.User.Items.FindByMstID(501).amount == 1, "the straw hat pattern is traded");
		});

		Assert.Equal(new[] { "Post /api/harbor/trade?costume_pattern_lineup_id=1", "Post /api/harbor/trade_by_crystal?costume_pattern_lineup_id=2" }, requests);
		Assert.Equal(wheat - 4, Game.User.Items.FindByMstID(1).amount);
		Assert.Equal(crystal - 15, Game.User.Crystal);

		// The window closed, the ship's eight hours' stay end on the game's clock and it sails (its animation, not here,
		// ends with its event, OnLeft). The harbor tapped while it is away shows the time to its return, cut short with
		// crystals: the ship is called back.
		window.OnCloseButtonClicked();
		var harbor = (HarborFacility)SingletonBehaviour<FacilityManager>.Instance.Find(f => f is HarborFacility);
		var ship = (Ship)typeof(HarborFacility).GetField("ship", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(harbor);
		GameTime.BaseTime = GameTime.Now.DateTimeOffset.AddHours(7.5);
		RunUntil(() => ship.ActionState == Ship.ActionStateType.Leaving, "the ship sails");
		ship.OnLeft();
		crystal = Game.User.Crystal;
		requests = RequestsWhile("/api/harbor/ship", 1, () =>
		{
			Tap<HarborFacility>();
			RemainingTime time = null;
			RunUntil(() => (time = Object.FindObjectsOfType<VoyagingView>().Select(v => v.RemainingTime).FirstOrDefault(t => t != null)) != null, "the time to its return is shown");
			time.OnShortenButton();
			Shown<UseDiamondWindow>().OnOKButtonClicked();
		});
		RunUntil(() => ship.gameObject.activeSelf && ship.ActionState == Ship.ActionStateType.Entering && Game.User.Crystal < crystal, "the ship is called back");
		Assert.Equal(new[] { "Patch /api/harbor/ship/force_enter" }, requests);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void OwnKioskListsBreadCollectsEarningsAndShowsItsHistory()
	{
		ReadyIngame();
		var money = Game.User.Money;
		Tap<KioskFacillity>();
		var view = Shown<KioskView>();
		KioskBasket[] baskets = null;
		RunUntil(() => (baskets = view.GetComponentsInChildren<KioskBasket>()).Length == 4, "the kiosk's four baskets are shown");

		// Basket 1 is empty: of the barn's goods the bread and the chicken feed sell (its nail, axe, tonic and coal do not);
		// the user lists both breads (one more than the 1 offered) at 12 each (10 and 2 more).
		var requests = RequestsWhile("/api/kiosks", 2, () =>
		{
			baskets[1].OnTap();
			var select = Shown<KioskItemSelectWindow>();
			var barn = select.GetComponentsInChildren<KioskInventoryItem>();
			Assert.Equal(new[] { 4, 5 }, barn.Select(i => i.ItemModel.mstItemId));
			barn.Single(i => i.ItemModel.mstItemId == 4).KioskSelectItem();
			var details = select.GetComponentInChildren<KioskItemSelectDetails>();
			details.OnTapPlusAmountButton(0);
			details.OnTapPlusMoneyButton(0);
			details.OnTapPlusMoneyButton(0);
			select.SellButton(true);
			Shown<ConfirmWindow>().OnOKButtonClicked();
			RunUntil(() => Game.User.Items.FindByMstID(4).amount == 0, "the bread is listed, out of the barn");
			// Basket 2 was sold to Beatrice: its earnings are collected.
			baskets[2].OnTap();
			RunUntil(() => !baskets[2].Kiosk.IsSold, "the earnings are collected");
		});

		Assert.Equal(new[] { "Post /api/kiosks?basket_number=1&mst_item_id=4&mst_costume_id=0&mst_costume_color_id=0&amount=2&price=24&friend_only=0",
			"Patch /api/kiosks/2/collect" }, requests);
		Assert.True(baskets[1].Kiosk.IsExhibit);
		Assert.Equal(money + 24, Game.User.Money);

		// The history lists Beatrice's purchase.
		view.OpneKioskHistory();
		var history = Shown<KioskHistoryView>();
		RunUntil(() => history.GetComponentsInChildren<KioskHistoryItem>().Length == 1, "the history shows the purchase");
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void KioskHistoryShowsTheIconOfGoodsNoLongerHeld()
	{
		ReadyIngame();
		// Beatrice bought item 2, of which the user holds none now: its row still shows the item's icon.
		Game.User.Items.Remove(Game.User.Items.FindByMstID(2));
		Tap<KioskFacillity>();
		Shown<KioskView>().OpneKioskHistory();
		var history = Shown<KioskHistoryView>();
		KioskHistoryItem row = null;
		RunUntil(() => (row = history.GetComponentInChildren<KioskHistoryItem>()) != null, "the history shows the purchase");
		var icon = row.GetComponentInChildren<InventoryItem>(true);
		Assert.NotNull(icon.Item);
		Assert.Equal(2, icon.Item.mstItemId);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void OrderBoardDeletesAnOrderAndDeliversAnotherAndThePrincessOrder()
	{
		// A duke (rank 11: the princess's orders are open to him; he has seen the university's tip of rank 3); his town's
		// start asks for her first order.
		using (new ServedUser(u =>
		{
			u["user"]["status"]["mstRankId"] = 11;
			u["user"]["status"]["rankPoint"] = 128000;
			u["user"]["supplementalTutorials"] = Newtonsoft.Json.Linq.JArray.FromObject(new[] { new { category = "University" } });
		}))
			ReadyIngame();
		var wheat = Game.User.Items.FindByMstID(1).amount;
		var money = Game.User.Money;
		Tap<OrderBoardFacility>();
		var board = Shown<OrderBoardWindow>();
		var orders = board.GetComponentsInChildren<OrderBoardItem>(true);
		Assert.Equal(12, orders.Length);

		var requests = RequestsWhile("/api/orders", 3, () =>
		{
			// Nothing picked: the truck and the dust box send nothing.
			board.OnTruck();
			board.OnDustBox();
			// The third order goes to the dust box, after a confirmation; a new one takes its place.
			var third = orders.Single(o => o.Order.Id == 3);
			board.OnSelectItem(third);
			board.OnDustBox();
			Shown<ConfirmWindow>().OnOKButtonClicked();
			RunUntil(() => third.Order.Id == 14, "the order is deleted");
			// The first order (3 wheat) goes on the truck.
			board.OnSelectItem(orders.Single(o => o.Order.Id == 1));
			board.OnTruck();
			RunUntil(() => board == null, "the order is delivered");
			// Back, the truck is tapped through the board, and the order's reward is received.
			TruckDrivesOffAndComesBack();
			Tap<OrderBoardFacility>();
			RunUntil(() => Game.User.Money == money + 60, "the reward is received");
		});
		Assert.Equal(new[] { "Delete /api/orders/3", "Patch /api/orders/1/complete", "Patch /api/orders/receive" }, requests);
		Assert.Equal(wheat - 3, Game.User.Items.FindByMstID(1).amount);

		// The princess wants a shirt (the user has one): her order is taken on after a confirmation, goes on the truck, and
		// the truck back, her reward is received.
		var rankPoint = Game.User.RankPoint;
		requests = RequestsWhile("/api/princess_order", 3, () =>
		{
			Tap<OrderBoardFacility>();
			board = Shown<OrderBoardWindow>();
			board.GetComponentInChildren<PrincessOrderBoardItem>().SendMessage("OnClick");
			Shown<ConfirmWindow>().OnOKButtonClicked();
			board.OnTruck();
			RunUntil(() => board == null, "her order is delivered");
			TruckDrivesOffAndComesBack();
			Tap<OrderBoardFacility>();
			RunUntil(() => Game.User.RankPoint == rankPoint + 5, "her reward is received");
		});
		Assert.Equal(new[] { "Patch /api/princess_order/activate", "Patch /api/princess_order/deliver", "Patch /api/princess_order/reward" }, requests);
		Assert.Equal(0, Game.User.Costumes.FindByMstCostume(Model.MstCostume.FindByID(1)).TotalAmount);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void BookmarkedAndVisitedTownsKioskSellsItsBread()
	{
		var town = ReadyIngame();
		// At home, the own kiosk's bookmarks: Beatrice's kiosk, bookmarked, sells two breads for 40 in its first basket.
		var money = Game.User.Money;
		var bread = Game.User.Items.FindByMstID(4).amount;
		Tap<KioskFacillity>();
		var own = Shown<KioskView>();
		var bookmarkButton = (UIButton)typeof(KioskView).GetField("bookmarkKioskButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(own);
		RunUntil(() => bookmarkButton.enabled, "the bookmarks are in");
		KioskBasket basket = null;
		var requests = RequestsWhile("/api/kiosks", 2, () =>
		{
			own.OpenBookmarkKiosk();
			RunUntil(() => (basket = Object.FindObjectsOfType<KioskSlideView>().SelectMany(v => v.GetComponentsInChildren<KioskBasket>())
				.FirstOrDefault(b => b.Kiosk != null && b.Kiosk.mstItemId == 4)) != null, "her kiosk's baskets are shown");
			basket.OnTap();
			RunUntil(() => basket.Kiosk.IsSold, "the bread is bought");
		});
		Assert.Equal(new[] { "Get /api/kiosks/neighbor_kiosk_products?owner_user_id=2",
			"Patch /api/kiosks/21/purchase?mst_item_id=4&mst_costume_id=0&mst_costume_color_id=0&amount=2&price=40" }, requests);
		Assert.Equal(bread + 2, Game.User.Items.FindByMstID(4).amount);
		Assert.Equal(money - 40, Game.User.Money);

		// Visiting her town, the same from her kiosk.
		town.VisitFriend(Game.User.Avatars.First(), 2);
		try {
			BuysInVisitedKiosk(town);
		} finally {
			// The visit is over: the next scene is the user's own town again.
			SceneContext.Reset();
		}
		Assert.Empty(Exceptions);
	}

	void BuysInVisitedKiosk(IngameController town)
	{
		RunUntil(() => IngameController.Instance != town && IngameController.Instance != null && IngameController.Instance.Loaded, "Beatrice's town is loaded", 60);
		Tap<KioskFacillity>();
		var view = Shown<KioskView>();
		KioskBasket[] baskets = null;
		RunUntil(() => (baskets = view.GetComponentsInChildren<KioskBasket>()).Length == 4, "her kiosk's baskets are shown");
		var money = Game.User.Money;
		var bread = Game.User.Items.FindByMstID(4).amount;

		// Basket 3 holds two breads for 40 (the server stand-in answers her kiosk's products with the one list it has).
		var requests = RequestsWhile("/api/kiosks", 1, () =>
		{
			baskets[3].OnTap();
			RunUntil(() => baskets[3].Kiosk.IsSold, "the bread is bought");
		});

		Assert.Equal(new[] { "Patch /api/kiosks/21/purchase?mst_item_id=4&mst_costume_id=0&mst_costume_color_id=0&amount=2&price=40" }, requests);
		Assert.Equal(bread + 2, Game.User.Items.FindByMstID(4).amount);
		Assert.Equal(money - 40, Game.User.Money);
	}

	[Fact]
	public void ShoppingCartIsRentedSentShoppingItsGoodsCollectedAndAVisitingShopperIsSoldTwoBreads()
	{
		// Beatrice comes to the town to buy two breads.
		using (new ServedAnswer("api/user/visitor_bundle.GET.json", @"{""visitors"": [], ""choppers"": [], ""shoppers"": [{""id"": 2,
			""nickname"": ""Beatrice"", ""generationNumber"": 1, ""mstRankId"": 1, ""cart"": {""id"": 7, ""mstProductId"": 4, ""mstCostumeColorId"": null, ""amount"": 2},
			""avatar"": {""id"": 601, ""userId"": 2, ""name"": ""Beatrice"", ""gender"": ""Female"", ""familyId"": 2, ""origin"": ""Local"", ""birthday"": ""{now-30d}"",
			""state"": ""Unassigned"", ""ability"": {""personality"": 10, ""intelligence"": 10, ""vitality"": 10, ""charm"": 10, ""favorite"": 10},
			""costume"": {""mstCostumeId"": 2, ""mstCostumeColorId"": 1}, ""skill"": {}, ""clarified"": true, ""isHead"": true,
			""trait"": [1, 11, 21, 31, 41, 51, 61, 1, 11, 11, 21, 31], ""work"": {""count"": 0}}}]}"))
			ReadyIngame();
		Tap<ShoppingCartFacility>();
		Shown<ShoppingCartWindow>();
		ShoppingCartItem[] carts = null;
		RunUntil(() => (carts = Object.FindObjectsOfType<ShoppingCartItem>()).Length == 4, "the four carts are listed");
		var free = carts.Single(c => c.cart.Model.IsFreeCart);

		var requests = RequestsWhile("/api/shopping_carts", 2, () =>
		{
			free.OnButtonTap();
			Shown<RentalCartWindow>().GetComponentsInChildren<RentalCartButton>()[0].OnButtonTap();
			// Once rented, the cart asks whom to send (the first is picked) and what to buy: a bread (all she can carry).
			Shown<AvatarSelectWindow>().OnDecideButton();
			var shop = Shown<ShoppingWindow>();
			shop.GetComponentsInChildren<ShoppingItem>().Single(i => i.Item.mstItemId == 4).SelectItem();
			shop.GetComponentInChildren<ShoppingItemDetailView>().OnTapPlusAmountButton(0);
			shop.GoShopping();
			RunUntil(() => free.cart.Model.IsShopping, "the shopper is out");
		});
		Assert.Equal(new[] { "Post /api/shopping_carts/free_rental", "Post /api/shopping_carts/go?cart_number=1&avatar_id=2&mst_product_id=4&amount=1" }, requests);

		// Her trip takes ten minutes of the game's clock: past them, she is back with the bread, which a tap on the cart
		// collects into the barn.
		var bread = Game.User.Items.FindByMstID(4).amount;
		requests = RequestsWhile("/api/shopping_carts", 2, () =>
		{
			GameTime.BaseTime = GameTime.Now.DateTimeOffset.AddMinutes(11);
			RunUntil(() => free.cart.HasFieldProduct, "she is back with the bread");
			Tap<ShoppingCartFacility>();
			RunUntil(() => Game.User.Items.FindByMstID(4).amount == bread + 1, "the bread is collected");
		});
		Assert.Equal(new[] { "Post /api/shopping_carts/complete?cart_number=1", "Post /api/shopping_carts/collect?cart_number=1" }, requests);

		// Beatrice, tapped, asks for her two breads at 8 each: the user sells them.
		var money = Game.User.Money;
		requests = RequestsWhile("/api/shopping_carts", 1, () =>
		{
			((VisitedShoppingAvatar)Object.FindObjectOfType(typeof(VisitedShoppingAvatar))).OnTap(true);
			Shown<ShoppingAvatarWindow>().OnButtonTap();
			RunUntil(() => Game.User.Money == money + 16, "the breads are sold");
		});
		Assert.Equal(new[] { "Post /api/shopping_carts/sell?id=7&amount=2&mst_product_id=4" }, requests);
		Assert.Equal(bread - 1, Game.User.Items.FindByMstID(4).amount);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void CrystalShopCreditsNothingForAPurchaseLeftUnpaidThenAPaidOnesCrystalsAndTheHistoryShows()
	{
		var town = ReadyIngame();
		var crystal = Game.User.Crystal;
		((UserStatusWidget)Object.FindObjectOfType(typeof(UserStatusWidget))).OnChargeButtonClicked();
		CrystalChargeContent[] products = null;
		RunUntil(() => (products = Object.FindObjectsOfType<CrystalChargeContent>()).Length == 2, "the crystal shop lists its two products");

		// The store's purchase flow ends unpaid (the billing stand-in): the game says so and credits nothing.
		var requests = RequestsWhile("/api/game", 1, () =>
		{
			products.Single(p => p.Product.productId == "com.example.game.crystal50").OnButtonClicked();
			Shown<ConfirmWindow>().OnOKButtonClicked();
		});
		Assert.Equal(new[] { "Get /api/game/ping" }, requests);
		Assert.Equal(crystal, Game.User.Crystal);

		// Paid for in the store (this test's own purchase): its receipt goes to the server, which credits 50 crystals and 5
		// more; the shop closes.
		GoogleIAB.SetPurchase(new GooglePurchase { productId = "com.example.game.crystal50", orderId = "GPA.0001", originalJson = "{}", signature = "signed" });
		requests = RequestsWhile("/in_app_purchase", 1, () => products.Single(p => p.Product.productId == "com.example.game.crystal50").OnButtonClicked());
		RunUntil(() => Game.User.Crystal == crystal + 55 && Object.FindObjectOfType(typeof(CrystalChargeWindow)) == null, "the crystals are credited");
		Assert.Equal(new[] { "Post /in_app_purchase/dispense.json?platform=google_play&receipt={}&signature=signed" }, requests);

		// The purchase history from the settings: paid and free crystals, in the localization table's format.
		town.IngameUIRoot.IngamePanel.Menu.OnSettingButtonClicked();
		Shown<SettingView>().OnPurchaseHistoryButtonClicked();
		var history = Shown<PurchaseHistoryView>();
		var paid = history.transform.Find("purchaseCrystalLabel").GetComponent<UILabel>();
		var free = history.transform.Find("freeCrystalLabel").GetComponent<UILabel>();
		RunUntil(() => paid.text != "", "the history is shown");
		Assert.Equal("10 crystals", paid.text);
		Assert.Equal("20 crystals", free.text);
		Assert.Empty(Exceptions);
	}
}
