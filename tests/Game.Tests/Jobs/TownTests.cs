using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// Town and production jobs, from the model step each facility's window or tap calls, on the user the
/// game's own load builds (sign-in, master and user data from the server stand-in).
/// </summary>
public class TownTests
{
	static FacilityModel Buy(int mstFacilityId, int u, int v)
	{
		var facility = new FacilityModel(Model.MstFacility.FindByID(mstFacilityId));
		facility.SetTransform(u, v, FacilityModel.Direction.Front);
		GameHarness.Await(facility.Create(false));
		SingletonBehaviour<FacilityManager>.Instance.AddToCollection(facility);
		return facility;
	}

	[Fact]
	public void BoughtFacilityGetsItsIdAndJoinsTheTown()
	{
		GameHarness.LoadGame();
		var poultry = Buy(112, 30, 30);
		Assert.Equal(201, poultry.Id);
		Assert.Equal(1, poultry.mstFacilityDropId);
		Assert.Contains(poultry, Game.User.Facilities);
	}

	[Fact]
	public void MovedFacilityCanBeStoredAndSetAgain()
	{
		GameHarness.LoadGame();
		var facilities = SingletonBehaviour<FacilityManager>.Instance;
		var bed = Game.User.Facilities.First(f => f.Id == 14);
		bed.SetTransform(21, 25, FacilityModel.Direction.Back);
		GameHarness.Await(bed.Move());

		facilities.UnsetFromCollection(bed);
		GameHarness.Await(bed.Unset());
		Assert.True(bed.IsUnseted);
		Assert.Equal(1, Game.User.StoredFacilities.AmountOfFacility(151));

		bed.SetTransform(21, 25, FacilityModel.Direction.Back);
		GameHarness.Await(bed.Set());
		facilities.SetToCollection(bed);
		Assert.Equal(0, Game.User.StoredFacilities.AmountOfFacility(151));
		Assert.Contains(bed, Game.User.Facilities);
	}

	[Fact]
	public void BuildersFinishTheConstructionAndItIsActivated()
	{
		GameHarness.LoadGame();
		var poultry = Buy(112, 30, 30);
		Assert.Equal(FacilityModel.Construction.Status.Waiting, poultry.ConstructionStatus);

		var builders = poultry.CreateBuilders(Game.User.Avatars.Take(2).ToList());
		Assert.Equal(2, builders.Count);
		Assert.Equal(FacilityModel.Construction.Status.Constructing, poultry.ConstructionStatus);

		GameHarness.Await(poultry.ReduceBuilders());
		Assert.Equal(FacilityModel.Construction.Status.Completed, poultry.ConstructionStatus);
		GameHarness.Await(poultry.CompleteBuilders());
		Assert.False(poultry.IsConnectingCompleteBuilders);
		GameHarness.Await(poultry.Activate());
		Assert.True(poultry.activated);
	}

	[Fact]
	public void SownFieldIsSentInABatchRipenedEarlyAndHarvested()
	{
		GameHarness.LoadGame();
		new UnityEngine.GameObject("SlotRequestQueue").AddComponent<SlotRequestQueue>();
		var field = Game.User.Facilities.First(f => f.Id == 12);
		var slot = FacilitySlotModel.CreateTo(field, Game.User.Avatars.First(), MstItemRecipe.FindById(1));
		Assert.Equal(1201, slot.id);
		var sown = false;
		SlotRequestQueue.Utilize(slot, () => sown = true);
		GameHarness.RunUntil(() => sown);

		GameHarness.Await(slot.ChopTime());
		Assert.True(slot.IsCompleted);
		var harvested = false;
		SlotRequestQueue.Collect(slot, () => harvested = true);
		GameHarness.RunUntil(() => harvested);
		Assert.Equal(0, SlotRequestQueue.RequestCount);
	}

	[Fact]
	public void RemovedObstacleReportsItsDropAndTappedLandIsKept()
	{
		GameHarness.LoadGame();
		var tree = Game.Mst.Obstacles.First(o => o.Id == 1);
		var removed = GameHarness.Await(Model.RemovedObstacle.Remove(tree));
		Assert.Equal(1, removed.MstObstacleId);
		Assert.Equal(1, removed.MstObstacleDropId);

		var land = GameHarness.Await(TappedLandModel.Create(2));
		Assert.Equal(2, land.LandId);
	}

	[Fact]
	public void MissingExpansionIngredientIsBoughtWithCrystalsAndTheSiloExpanded()
	{
		GameHarness.LoadGame();
		var silo = Game.User.Facilities.First(f => f.Id == 7001);
		var planks = Game.User.Items.FindByMstID(11);
		GameHarness.Await(planks.Vend(1, silo.mstFacilityId));
		Assert.Equal(1, planks.amount);

		GameHarness.Await(silo.Expand(Game.User.Items));

		Assert.Equal(75, silo.Capacity);
		Assert.Equal(0, planks.amount);
		Assert.Equal(0, Game.User.Items.FindByMstID(10).amount);
		Assert.Equal(5, silo.NextExpansion.Id);
	}

	[Fact]
	public void GrownWeedsArePulledAndGrowAgainLater()
	{
		GameHarness.LoadGame();
		var weeds = GameHarness.Await(new UserDataDownloader(1).Weeds());
		// Each weed takes a tile when its time comes (ObstacleController.CreateWeed).
		weeds[0].SetPosition(28, 30);
		weeds[1].SetPosition(29, 32);
		GameHarness.Await(WeedModel.Grow(weeds));

		var regrown = GameHarness.Await(weeds[0].Remove());
		var cleared = GameHarness.Await(WeedModel.BulkRemove(new List<int> { weeds[1].Id }));

		Assert.Equal("Nail", weeds[0].MstObstacleDrop.MstItem.Name);
		Assert.Equal(weeds[0].Id, regrown.Id);
		Assert.Null(regrown.U);
		Assert.True(GameTime.Parse(regrown.GrowAt) > GameTime.Now);
		Assert.Equal(weeds[1].Id, cleared.Single().Id);
		Assert.Null(cleared.Single().U);
	}

	[Fact]
	public void AddedLayoutIsCopiedRenamedAndActivatedAndTheTownFollowsIt()
	{
		GameHarness.LoadGame();
		var layouts = new UnityEngine.GameObject("Layout").AddComponent<LayoutManager>();
		layouts.Initialize();
		GameHarness.Await(layouts.LoadLayouts());
		Assert.Single(layouts.Layouts);

		GameHarness.Await(layouts.Expand(2));
		Assert.Equal(2, layouts.AvailableCount);
		GameHarness.Await(layouts.Copy(1, 2));
		var summer = layouts.Layouts.Single(l => l.LayoutNumber == 2);
		Assert.False(summer.IsDummy);
		GameHarness.Await(summer.ChangeName("Summer"));
		Assert.Equal("Summer", summer.Name);

		GameHarness.Await(Model.LayoutModel.Activate(layouts.Layouts, 2));
		Assert.True(summer.Active);
		Assert.False(layouts.Layouts.Single(l => l.LayoutNumber == 1).Active);
		GameHarness.Await(FacilityModel.StoredAndOnTerritory().Then(Game.User.Overwrite));
		Assert.DoesNotContain(Game.User.Facilities, f => f.Id == 14);
		Assert.Equal(1, Game.User.StoredFacilities.AmountOfFacility(151));
		Assert.Equal(1, Game.User.AmountOfHavingFacility(151));
	}

	[Fact]
	public void ExplorersReturnEarlyWithTheirLoot()
	{
		GameHarness.LoadGame();
		var mountain = Buy(113, 40, 40);
		var explorer = new FacilityModel.Explorer { facilityId = mountain.Id, Avatar = Game.User.Avatars.First(a => a.id == 3) };
		mountain.explorers = new List<FacilityModel.Explorer> { explorer };
		var sent = GameHarness.Await(mountain.CreateExplorers(mountain.explorers, false));
		explorer.id = sent[0].id;
		explorer.mstFacilityDropId = sent[0].mstFacilityDropId;
		explorer.ObtainRecipe = MstItemRecipe.FindById(sent[0].mstItemRecipeId);
		Assert.False(explorer.IsReturn);

		GameHarness.Await(mountain.ForceReturnExplorers());
		Assert.True(explorer.IsReturn);
		GameHarness.Await(explorer.CollectObtainItem());
		GameHarness.Await(explorer.CollectDropItem());
		Assert.Equal("Iron ore", explorer.ObtainMstItem.Name);
		Assert.Equal(10, explorer.DropMstItem.Id);
		Assert.False(explorer.IsExistObtainItem);
		Assert.False(explorer.IsExistDropItem);
	}
}
