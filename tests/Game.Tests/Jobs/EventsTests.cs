using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Limited-time event jobs (parade, balloon), each through the models their windows call, against the server stand-in.</summary>
public class EventsTests
{
	static UserModel LoadGame()
	{
		GameHarness.LoadGame();
		LocalStorage.Initialize();
		return Game.User;
	}

	static ParadeMemberModel Member(int avatarId, ParadeMemberModel.Ordinality ordinality)
	{
		return new ParadeMemberModel(new Data.ParadeMember { avatarId = avatarId, ordinality = ordinality, origin = ParadeMemberModel.Origin.Local });
	}

	[Fact]
	public void ParadeIsOrganisedAndMarches()
	{
		LoadGame();
		var parade = GameHarness.Await(ParadeBundleModel.Show(EvtParade.Current)).Parade;

		GameHarness.Await(parade.AssignMembers(
			new List<ParadeMemberModel> { Member(1, ParadeMemberModel.Ordinality.Mandatory), Member(2, ParadeMemberModel.Ordinality.Mandatory) },
			new List<ParadeMemberModel>(), true));
		Assert.True(parade.CanStart);
		GameHarness.Await(parade.Start());

		Assert.True(parade.IsStarted);
		Assert.True(parade.SecondsUntilEnd > 0);
	}

	[Fact]
	public void NobleDemandIsMetAndTheNobleLeaves()
	{
		LoadGame();
		var noble = GameHarness.Await(ParadeBundleModel.Show(EvtParade.Current)).Parade.CurrentNoble;

		GameHarness.Await(noble.Demand.RequestHelp());
		Assert.True(noble.Demand.HelpRequested);
		GameHarness.Await(noble.Demand.Deliver(noble.Demand.RemainAmount));
		Assert.True(noble.Demand.IsCompleted);
		var result = GameHarness.Await(noble.Finish(false));

		Assert.Equal(ParadeNobleResultModel.Grade.Good, result.ParadeGrade);
	}

	[Fact]
	public void JoinsAFriendsParadeAndSeesTheRanking()
	{
		LoadGame();
		var participation = GameHarness.Await(FriendParadeModel.Participables(1)).Entries[0];
		var seats = participation.Parade.OptionalAvatarCount;

		GameHarness.Await(participation.AssignMembers(
			new List<ParadeMemberModel> { Member(3, ParadeMemberModel.Ordinality.Optional) }, new List<ParadeMemberModel>()));
		var ranking = GameHarness.Await(ParadeRankingModel.PointRanking(1));

		Assert.False(participation.IsNew);
		Assert.Equal(seats + 1, participation.Parade.OptionalAvatarCount);
		Assert.Equal(new[] { 1, 2 }, ranking.Rankings.Select(r => r.RankNum));
	}

	[Fact]
	public void BalloonIsPackedAndShipped()
	{
		var user = LoadGame();
		var balloon = GameHarness.Await(BalloonModel.LoadOrCreate(user));

		var packed = 0;
		balloon.Cargos.ForEach(cargo => cargo.Pack(true, p => packed++, c => { }));
		GameHarness.RunUntil(() => packed == balloon.Cargos.Count);
		var reward = GameHarness.Await(balloon.Shipping());

		Assert.True(balloon.Cargos.All(c => c.packed));
		Assert.True(balloon.shipping);
		Assert.Equal(6, reward.balloonPoint);
	}
}

/// <summary>The business event at the town's station (job 67): a request staffed, the train sent off, the polling answered.</summary>
public class BusinessStationTests : SceneTest
{
	[Fact]
	public void BusinessRequestIsStaffedAndTheTrainLeaves()
	{
		var town = ReadyIngame();
		var business = town.Business;
		var started = false;
		town.BusinessAssign(business, business.businessRequests[0], Game.User.Avatars.Find(a => a.id == 1));
		RunUntil(() => business.IsDispatchable, "the request is staffed");

		// The station's window, its start button's steps: the business started, then the window's departure.
		FarmRoot.FixedObjects.GetStation().OpenBusinessWindow();
		var view = Object.FindObjectsOfType<BusinessView>().Single();
		town.StartBusiness().Done(_ => { started = true; view.onStart(); });
		var train = FarmRoot.FixedObjects.GetTrain();
		RunUntil(() => started && !train.IsIdling && !train.IsWaitStaring, "the train leaves");
		var dispatched = town.Business;
		Assert.True(dispatched.IsDispatching);
		Assert.True(town.IngameUIRoot.IngamePanel.BusinessSummary.IsActive);

		// The station's polling (each minute) finds the end time moved and reloads the business.
		RunUntil(() => town.Business != dispatched, "the polling is answered", 60);
		Assert.Empty(Exceptions);
	}
}
