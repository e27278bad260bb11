/*
 * Checks town rules on models built from data objects or taken from a loaded game. Shop and Tier
 * build a master shop from price tiers. A tier's allowedAmount is the owned count it covers, and
 * its requiredLevel is the level that unlocks it. Builder makes a builder who works for four game
 * years from his start. The loaded-game tests read the harness user's items, facilities, ranks and
 * master tables, and some of them change those in place.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// Rules of the town's models that buying, building, producing, storing and orders rest on (jobs 19-27):
/// shop tiers, levels, warehouse room, expansions, builders' timing, recipes and the order board's slots.
/// </summary>
public class ModelsTownTests
{
	static Model.MstShop Shop(params Data.MstShopConfig[] configs)
	{
		return new Model.MstShop(new Data.MstShop { id = 6001, purchasableId = 111, category = Model.MstShop.Categories.Farm, configs = configs });
	}

	static Data.MstShopConfig Tier(int requiredLevel, int allowedAmount, int? money, int? crystal)
	{
		return new Data.MstShopConfig { requiredLevel = requiredLevel, allowedAmount = allowedAmount, money = money, crystal = crystal };
	}

	[Fact]
	public void ShopPriceComesFromTheTierOfTheAmountAlreadyOwnedAndTheLastTierHoldsBeyondIt()
	{
		var shop = Shop(Tier(1, 1, 100, null), Tier(1, 3, 250, null), Tier(1, 5, null, 40));

		// The tier used is the first whose allowedAmount exceeds the amount owned: owning 0 gives
		// 100, and owning 1 or 2 gives 250.
		Assert.Equal(100, shop.Price(0));
		Assert.Equal(250, shop.Price(1));
		Assert.Equal(250, shop.Price(2));
		Assert.False(shop.IsCrystalOnly(2));
		// Owning 3 reaches the crystal-only tier, with money 0 and crystal 40. Owning 9 is past
		// every tier and still uses the last one.
		Assert.Equal(0, shop.Price(3));
		Assert.Equal(40, shop.Crystal(3));
		Assert.True(shop.IsCrystalOnly(3));
		Assert.Equal(40, shop.Crystal(9));
	}

	[Fact]
	public void ShopAllowsTheAmountOfTheHighestTierTheLevelUnlocksAndNoMore()
	{
		var shop = Shop(Tier(2, 1, 100, null), Tier(4, 3, 250, null), Tier(6, 5, 400, null));

		// Level 1 is below every tier's required level, so nothing is allowed, not even the first
		// purchase.
		Assert.Equal(0, shop.AllowedAmount(1));
		Assert.False(shop.CanPurchase(1, 0));
		// Level 5 unlocks the level 2 and level 4 tiers, the higher of which allows 3. Owning 2
		// can still buy, owning 3 cannot.
		Assert.Equal(3, shop.AllowedAmount(5));
		Assert.True(shop.CanPurchase(5, 2));
		Assert.False(shop.CanPurchase(5, 3));
		Assert.Equal(5, shop.AllowedAmount(30));
	}

	[Fact]
	public void ExperienceRaisesTheLevelUpToTheRanksLimitAndARankUpLiftsTheLimit()
	{
		var user = GameHarness.LoadGame();
		// The first rank's limit is level 10; the level table gives each level's threshold less one.
		user.ExpPoint = 460;
		// 460 experience gives level 9, which is still under the cap.
		Assert.Equal(9, user.Level);
		Assert.False(user.IsLevelRestricted);

		// Any experience past the cap stops at rank 1's limit of 10, and the level is flagged as
		// restricted.
		user.ExpPoint += 1000000;
		Assert.Equal(10, user.Level);
		Assert.True(user.IsLevelRestricted);

		// 100 rank points give rank 2. Its limit of 20 lets the experience already held carry the
		// level to 20.
		user.RankPoint = 100;
		Assert.Equal(2, user.Rank.Level);
		Assert.False(user.IsLevelRestricted);
		user.ExpPoint += 1000000;
		Assert.Equal(20, user.Level);
	}

	[Fact]
	public void ItemFitsOnlyWhileItsOwnBuildingHasRoomForEveryUnitHeld()
	{
		var user = GameHarness.LoadGame();
		var items = user.Items;
		var wheat = Game.Mst.Items.FetchById(1);
		var bread = Game.Mst.Items.FetchById(4);
		// 12 wheat and 6 corn lie in the silo: units count, not kinds.
		Assert.Equal(18, items.SiloCount());
		user.Facilities.Silo.Capacity = 20;
		// A capacity of 20 with 18 units held leaves room for 2 more wheat but not 3.
		Assert.True(items.CanObtain(wheat, 2));
		Assert.False(items.CanObtain(wheat, 3));

		// With the barn full, bread is refused while wheat still fits in the silo.
		user.Facilities.Barn.Capacity = items.BarnCount();
		Assert.False(items.CanObtain(bread, 1));
		Assert.True(items.CanObtain(wheat, 2));
	}

	[Fact]
	public void WarehouseOffersNoFurtherExpansionAfterItsLastStep()
	{
		var user = GameHarness.LoadGame();
		var barn = user.Facilities.Barn;
		// The barn's third and last step takes 3 nails and 3 planks; the silo's steps follow it in the table.
		barn.mstFacilityExpansionId = 3;
		// Tops items 10 and 11 up to exactly 3 each, so the step uses up every one.
		user.Items.ObtainItem(10, 3 - user.Items.AmountOfItem(10));
		user.Items.ObtainItem(11, 3 - user.Items.AmountOfItem(11));
		var capacity = barn.Capacity;

		// The last step adds 25 capacity, leaves NextExpansion null, and consumes the nails.
		GameHarness.Await(barn.Expand(user.Items));

		Assert.Equal(capacity + 25, barn.Capacity);
		Assert.Null(barn.NextExpansion);
		Assert.Equal(0, user.Items.AmountOfItem(10));
		// A second Expand, with no step left, changes nothing.
		GameHarness.Await(barn.Expand(user.Items));
		Assert.Equal(capacity + 25, barn.Capacity);
	}

	static FacilityModel.Builder Builder(GameTime startAt, double velocity)
	{
		// The builder works for four game years from startAt and contributes nothing after endAt.
		return new FacilityModel.Builder { startAt = startAt, endAt = startAt.AddSeconds(Game.Config.GameYear * 4), velocity = velocity };
	}

	[Fact]
	public void BuildEndsWhenTheBuildersSummedWorkCoversTheWorkload()
	{
		GameHarness.LoadGame();
		// The poultry house takes 600 work: 2 a second alone for 100 s, then 5 a second together for 80 s.
		var poultry = new FacilityModel(Model.MstFacility.FindByID(112)) { id = 201 };
		// Started 1000 s ago, so an end 180 s after the start has already passed and the build is
		// complete.
		var start = GameTime.Now.AddSeconds(-1000);
		poultry.builders.Add(Builder(start, 2));
		poultry.builders.Add(Builder(start.AddSeconds(100), 3));

		Assert.Equal(start.AddSeconds(180), poultry.BuildEndAt());
		Assert.True(poultry.IsBuildEnded);
		Assert.Equal(FacilityModel.Construction.Status.Completed, poultry.ConstructionStatus);
	}

	[Fact]
	public void BuildersWhoLeftBeforeTheWorkWasDoneLeaveTheBuildWaiting()
	{
		GameHarness.LoadGame();
		var poultry = new FacilityModel(Model.MstFacility.FindByID(112)) { id = 201 };
		// Four game years at 0.001 a second is far short of 600.
		poultry.builders.Add(Builder(GameTime.Now.AddSeconds(-Game.Config.GameYear * 5), 0.001));

		// The builder left before the work was covered, so there is no end time and the build
		// waits.
		Assert.Null(poultry.BuildEndAt());
		Assert.False(poultry.IsBuildEnded);
		Assert.Equal(FacilityModel.Construction.Status.Waiting, poultry.ConstructionStatus);
	}

	[Fact]
	public void RecipeOpensOnceAnyFamilyMemberHasTheSkillLevelItNeeds()
	{
		var recipe = new MstItemRecipe(new Data.MstItemRecipe {
			id = 6001, productId = 3, productType = "Mst::Item", requiredDuration = 100,
			skillType = Skill.Type.Hunting, requiredSkillLevel = 2, ingredients = new Data.MstItemRecipeIngredient[0],
		});
		var father = new AvatarModel();
		var daughter = new AvatarModel();
		father.skill.HuntingLevel = 1;
		daughter.skill.HuntingLevel = 1;
		daughter.skill.FarmingLevel = 3;
		var family = new List<AvatarModel> { father, daughter };

		// The daughter's farming 3 does not count toward hunting, and both members are at hunting
		// 1, below the 2 needed.
		Assert.False(recipe.isSkillOk(family));
		daughter.skill.HuntingLevel = 2;
		// A single member at level 2 is enough.
		Assert.True(recipe.isSkillOk(family));
	}

	[Fact]
	public void ProductionTimeIsTheRecipesDurationOverTheWorkersSpeedInWholeSeconds()
	{
		var recipe = new MstItemRecipe(new Data.MstItemRecipe {
			id = 6002, productId = 1, productType = "Mst::Item", requiredDuration = 100, ingredients = new Data.MstItemRecipeIngredient[0],
		});
		var worker = new AvatarModel();
		worker.ability.intelligence = 50;

		// Without a worker the recipe's own 100 s holds. With intelligence 50, 100 / 1.5 = 66.67,
		// which is cut to the whole 66.
		Assert.Equal(100, recipe.CompleteSeconds());
		// Intelligence 50 works at 1.5 times the pace.
		Assert.Equal(66, recipe.CompleteSeconds(worker));
	}

	[Fact]
	public void OrderBoardSlotsFindTheirOrdersByStoredNumberAndShowTheSlotAgain()
	{
		// Slot 0 is the king's, slot 1 the princess's; the other orders are stored as 1-7 and 9-11.
		var numbers = new[] { 0, 1, 2, 3, 4, 5, 6, 7, 9, 10, 11 };
		// Each order's id is 100 plus its stored number, so order 103 holds number 3.
		var orders = new OrderCollection(numbers.Select(n => new OrderModel(new Data.Order { id = 100 + n, number = n })));
		orders.Add(new PrincessOrderModel(new Data.PrincessOrder { id = 50, princessOrderState = PrincessOrderModel.States.Activated }));

		// Every slot from 0 to 11 finds an existing order, and that order's ReNumber equals the
		// slot.
		for (var slot = 0; slot < 12; slot++) {
			var order = orders.FindOrInitializeByIndex(slot);
			Assert.False(order.IsNew);
			Assert.Equal(slot, order.ReNumber);
		}

		// Order 103 holds number 3 and shows in slot 4. Completing it leaves slot 4 to a new order
		// that is renumbered 4.
		orders.Find(o => o.Id == 103).State = OrderModel.States.Complete;
		var empty = orders.FindOrInitializeByIndex(4);
		Assert.True(empty.IsNew);
		Assert.Equal(4, empty.ReNumber);
	}

	[Fact]
	public void OrderListsOnlyTheItemsShortAndIsPossibleOnceAllAreHeld()
	{
		var items = GameHarness.LoadGame().Items;
		var order = new OrderModel(new Data.Order { id = 1, number = 1, mstOrder = new Data.MstOrder {
			id = 6001, requiredItems = new[] { new Data.MstOrderItem { mstItemId = 1, amount = 10 }, new Data.MstOrderItem { mstItemId = 2, amount = 8 } },
		} });

		Assert.False(order.IsPossible(items));
		// The harness holds enough of item 1 but not of item 2. Only item 2 is listed, with its
		// full required 8, even though two more are enough.
		var missing = order.GetRequiredItemList(items);
		Assert.Equal(2, missing.Single().Key.mstItemId);
		Assert.Equal(8, missing.Single().Value);

		items.ObtainItem(2, 2);
		Assert.True(order.IsPossible(items));
		Assert.Empty(order.GetRequiredItemList(items));
		// An order without a master order is never possible.
		Assert.False(new OrderModel(new Data.Order { id = 2, number = 2 }).IsPossible(items));
	}
}
