using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 27-32: order board, own kiosk, a neighbour's kiosk, shopping cart, costume harbor, crystals and their history.</summary>
public class ShopsTests
{
	// The title scene brings the game controller and the UI manager that the views and the purchase use.
	static void StartTitleScene()
	{
		Player.SceneBuilder.Start("Title");
		GameHarness.RunUntil(() => SceneController.Current != null && SceneController.Current is TitleController);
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
	public void OwnKioskListsGoodsFromTheBarn()
	{
		GameHarness.LoadGame();
		var products = GameHarness.Await(KioskProductModel.Index(Game.User.Id));
		var basket = new GameObject("KioskBasket").AddComponent<KioskBasket>();
		basket.Initialize(products.First(p => !p.IsExhibit), true);
		basket.Kiosk.mstItemId = 1;
		basket.Kiosk.amount = 5;
		basket.Kiosk.price = 30;

		var listed = GameHarness.Await(basket.Kiosk.Exhibition(false));
		basket.Exhibition(listed);

		Assert.True(basket.Kiosk.IsExhibit);
		Assert.False(basket.Kiosk.IsNpcSold);
		Assert.Equal(7, Game.User.Items.FindByMstID(1).amount);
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
	public void HarborTradesACostumePattern()
	{
		GameHarness.LoadGame();
		var facility = Game.User.Facilities.First(f => f.MstFacility.Category == Model.FacilityCategory.Harbor);
		var harbor = GameHarness.Await(new Model.HarborModel(facility, Game.Evt.costumePatternLineup).Update());
		var lineup = harbor.Lineups.First(l => !l.soldout);
		Assert.True(lineup.IsTradable(Game.User.Crystal, Game.User.Items));

		var operationalAt = GameHarness.Await(harbor.Trade(lineup));

		Assert.True(lineup.soldout);
		Assert.Equal(operationalAt, harbor.OperationalAt);
	}

	[Fact]
	public void PurchaseHistoryShowsPaidAndFreeCrystals()
	{
		GameHarness.LoadGame();
		StartTitleScene();
		// The string tables are not in the sources: this entry stands for the game's own.
		Localization.dictionary["PurchaseHistoryView.CrystalAmount"] = new[] { "{0} crystals" };
		SingletonBehaviour<UIManager>.Instance.PresentUI<SettingWindow>("SettingWindow");
		GameHarness.RunUntil(() => Object.FindObjectsOfType<SettingView>().Length == 1);

		Object.FindObjectsOfType<SettingView>().Single().OnPurchaseHistoryButtonClicked();
		var history = Object.FindObjectsOfType<PurchaseHistoryView>().Single();
		var paid = history.transform.Find("purchaseCrystalLabel").GetComponent<UILabel>();
		var free = history.transform.Find("freeCrystalLabel").GetComponent<UILabel>();
		GameHarness.RunUntil(() => paid.text != "");
		Localization.dictionary.Remove("PurchaseHistoryView.CrystalAmount");

		Assert.Equal("10 crystals", paid.text);
		Assert.Equal("20 crystals", free.text);
	}

	[Fact]
	public void YoungBuyersAgeCheckBringsThisMonthsSpending()
	{
		GameHarness.LoadGame();
		StartTitleScene();
		var verification = SingletonBehaviour<UIManager>.Instance.GenerateUI<AgeVerificationView>();
		var spent = -1;
		verification.OnVerified = (age, monthTotalPrice) => spent = monthTotalPrice;

		verification.OnUnder16ButtonClicked();
		Object.FindObjectsOfType<ConfirmWindow>().Single().OnOKButtonClicked();
		GameHarness.RunUntil(() => spent >= 0);

		Assert.Equal(1200, spent);
	}

	[Fact]
	public void CrystalPurchaseLeftUnpaidCreditsNothing()
	{
		GameHarness.LoadGame();
		StartTitleScene();
		InAppPurchase.Initialize((purchase, amount, bonus) => { });
		var crystal = Game.User.Crystal;
		var product = new InAppProduct(new GoogleSkuInfo { productId = "com.example.game.crystal10", title = "10 Crystals (Game)", price = "$0.99", priceCurrencyCode = "USD" });
		var canceled = false;
		var paid = false;

		GameController.Instance.BeginPurchase(product, (purchase, amount) => paid = true, () => canceled = true, () => { });
		GameHarness.RunUntil(() => canceled);

		Assert.False(paid);
		Assert.Equal(crystal, Game.User.Crystal);
	}
}
