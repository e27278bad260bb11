using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 27-32: order board, own kiosk, a neighbour's kiosk, shopping cart, costume harbor, crystals and their history.</summary>
public class ShopsTests : SceneTest
{
	// The open window of that class, once it has appeared.
	static T Shown<T>() where T : BaseUI
	{
		T shown = null;
		RunUntil(() => (shown = Object.FindObjectsOfType<T>().FirstOrDefault(w => w.IsOpen && !w.IsAnimating)) != null, typeof(T).Name + " is shown");
		return shown;
	}

	// The facility of that class in the town, tapped; the tips of its first tap closed.
	static void Tap<T>() where T : FacilityBase
	{
		SingletonBehaviour<FacilityManager>.Instance.Find(f => f is T).OnTap(true);
		foreach (var tip in Object.FindObjectsOfType<SupplementTutorialWindow>().Where(w => w.IsOpen))
			tip.OnCloseButtonClicked();
	}

	// The requests that went out while the action ran, as the log shows them.
	static List<string> Requests(System.Action action)
	{
		var requests = new List<string>();
		Application.LogCallback logged = (message, trace, type) =>
		{
			if (message.StartsWith("=> "))
				requests.Add(message.Substring(3).Replace("http://localhost:3000", ""));
		};
		Application.logMessageReceived += logged;
		try {
			action();
		} finally {
			Application.logMessageReceived -= logged;
		}
		return requests;
	}

	[Fact]
	public void HarborTradesAPatternForItemsAndOneForCrystals()
	{
		ReadyIngame();
		var crystal = Game.User.Crystal;
		var wheat = Game.User.Items.FindByMstID(1).amount;
		Tap<HarborFacility>();
		var window = Shown<HarborWindow>();
		HarborItem[] items = null;
		RunUntil(() => (items = window.GetComponentsInChildren<HarborItem>()).Length == 2, "the ship's patterns are listed");

		// The sailor pattern for 4 wheat and 2 corn; the straw hat pattern for 15 crystals, after a confirmation.
		var requests = Requests(() =>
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
		Assert.Empty(Exceptions);
	}

	// The title scene brings the game controller and the UI manager that the views and the purchase use.
	static void StartTitleScene()
	{
		Player.SceneBuilder.Start("Title");
		GameHarness.RunUntil(() => SceneController.Current != null && SceneController.Current is TitleController);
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

		// Basket 1 is empty: of the barn's goods only the bread sells (its nail, axe and tonic do not); the user lists both
		// breads (one more than the 1 offered) at 12 each (10 and 2 more).
		var requests = Requests(() =>
		{
			baskets[1].OnTap();
			var select = Shown<KioskItemSelectWindow>();
			var barn = select.GetComponentsInChildren<KioskInventoryItem>();
			Assert.Equal(4, barn.Single().ItemModel.mstItemId);
			barn.Single().KioskSelectItem();
			var details = select.GetComponentInChildren<KioskItemSelectDetails>();
			details.OnTapPlusAmountButton(0);
			details.OnTapPlusMoneyButton(0);
			details.OnTapPlusMoneyButton(0);
			select.SellButton(true);
			Shown<ConfirmWindow>().OnOKButtonClicked();
			RunUntil(() => baskets[1].Kiosk.IsExhibit, "the bread is listed");
			// Basket 2 was sold to Beatrice: its earnings are collected.
			baskets[2].OnTap();
			RunUntil(() => !baskets[2].Kiosk.IsSold, "the earnings are collected");
		});

		Assert.Equal(new[] { "Post /api/kiosks?basket_number=1&mst_item_id=4&mst_costume_id=0&mst_costume_color_id=0&amount=2&price=24&friend_only=0",
			"Patch /api/kiosks/2/collect" }, requests);
		Assert.Equal(0, Game.User.Items.FindByMstID(4).amount);
		Assert.Equal(money + 24, Game.User.Money);

		// The history lists Beatrice's purchase.
		view.OpneKioskHistory();
		var history = Shown<KioskHistoryView>();
		RunUntil(() => history.GetComponentsInChildren<KioskHistoryItem>().Length == 1, "the history shows the purchase");
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void OrderBoardShipsAnOrderAndTakesTheNextOne()
	{
		GameHarness.LoadGame();
		var orders = GameHarness.Await(OrderModel.Bundle(Game.User));
		var order = orders.First(o => o.Id == 1);
		Assert.True(order.IsPossible(Game.User.Items));

		var next = GameHarness.Await(order.Complete());

		Assert.Equal(11, next.Id);
		Assert.Equal(order.Number, next.Number);
		Assert.False(next.IsEnabled);
	}

	[Fact]
	public void NeighboursKioskSellsAProduct()
	{
		GameHarness.LoadGame();
		var kiosk = GameHarness.Await(NeighberKioskProductModel.NeigherKioskProducts(2));
		var product = kiosk.KioskProducts.First(p => p.IsExhibit && !p.IsSold);

		GameHarness.Await(product.Purchase(Game.User.Nickname));

		Assert.True(product.IsSold);
		Assert.Equal(Game.User.Nickname, product.purchasedUserName);
	}

	[Fact]
	public void ShoppingCartIsRentedAndSentShopping()
	{
		GameHarness.LoadGame();
		var cart = GameHarness.Await(Api.ShoppingCartApi.Index()).First(c => c.IsFreeCart);
		Assert.True(cart.IsRentableFree);
		GameHarness.Await(cart.FreeRental(new RentalCartCourse(cart, Game.Mst.ShoppingCart, 0)));
		var avatar = Game.User.Avatars.First();

		GameHarness.Await(cart.GoCart(avatar, 1, 2, null));

		Assert.True(cart.IsRented);
		Assert.True(cart.IsShopping);
		Assert.Equal(avatar.id, cart.avatarId);
	}

	[Fact]
	public void CrystalShopListsItsProductsAPurchaseLeftUnpaidCreditsNothingAndTheHistoryShows()
	{
		var town = ReadyIngame();
		var crystal = Game.User.Crystal;
		((UserStatusWidget)Object.FindObjectOfType(typeof(UserStatusWidget))).OnChargeButtonClicked();
		CrystalChargeContent[] products = null;
		RunUntil(() => (products = Object.FindObjectsOfType<CrystalChargeContent>()).Length == 2, "the crystal shop lists its two products");

		// The store's purchase flow ends unpaid (the billing stand-in): the game says so and credits nothing.
		var requests = Requests(() =>
		{
			products.Single(p => p.Product.productId == "com.example.game.crystal50").OnButtonClicked();
			Shown<ConfirmWindow>().OnOKButtonClicked();
		});
		Assert.Equal(new[] { "Get /api/game/ping" }, requests);
		Assert.Equal(crystal, Game.User.Crystal);
		Shown<CrystalChargeWindow>().OnCloseButtonClicked();

		// The purchase history from the settings: paid and free crystals (the string tables are not in the sources: this
		// entry stands for the game's own).
		Localization.dictionary["PurchaseHistoryView.CrystalAmount"] = new[] { "{0} crystals" };
		town.IngameUIRoot.IngamePanel.Menu.OnSettingButtonClicked();
		Shown<SettingView>().OnPurchaseHistoryButtonClicked();
		var history = Shown<PurchaseHistoryView>();
		var paid = history.transform.Find("purchaseCrystalLabel").GetComponent<UILabel>();
		var free = history.transform.Find("freeCrystalLabel").GetComponent<UILabel>();
		RunUntil(() => paid.text != "", "the history is shown");
		Localization.dictionary.Remove("PurchaseHistoryView.CrystalAmount");
		Assert.Equal("10 crystals", paid.text);
		Assert.Equal("20 crystals", free.text);
		Assert.Empty(Exceptions);
	}
}
