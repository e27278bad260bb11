using System;
using System.Linq;
using Xunit;

/// <summary>Jobs 47-50: friends and requests, visiting a town, nearby matching, rankings.</summary>
public class FriendsTests
{
	[Fact]
	public void FriendRequestIsSentToAUserFoundByCode()
	{
		GameHarness.LoadGame();
		var user = GameHarness.Await(FriendModel.Search("CD3R1C9X"));
		var created = false;
		var accepted = false;

		GameHarness.Await(FriendRequestModel.Create(user, FriendCategory.game, () => created = true, () => accepted = true, () => { }));

		Assert.Equal("Cedric", user.Nickname);
		Assert.True(created);
		Assert.False(accepted);
	}

	[Fact]
	public void ReceivedFriendRequestIsAccepted()
	{
		GameHarness.LoadGame();
		var received = GameHarness.Await(FriendRequestModel.Received(1));
		var request = received.Entries.First(r => r.IsReceived);

		var friend = GameHarness.Await(request.Accept());

		Assert.Equal(request.User.Id, friend.User.Id);
		Assert.True(friend.IsGame);
	}

	[Fact]
	public void VisitedTownIsLoadedAndBookmarked()
	{
		GameHarness.LoadGame();
		var bundle = GameHarness.Await(Api.NeighborApi.Visit(2, SceneContext.Type.Friend, true).Select(d => new Model.NeighborBundle(d, Game.Mst)));
		var neighbor = bundle.User;
		Assert.Equal("Beatrice", neighbor.Nickname);
		Assert.True(neighbor.IsFriend);
		Assert.NotEmpty(neighbor.Facilities);

		var bookmark = GameHarness.Await(neighbor.CreateBookmark());

		Assert.Equal(neighbor.Id, bookmark.User.Id);
	}

	[Fact]
	public void NearbyMatchingFindsAPlayer()
	{
		GameHarness.LoadGame();
		var status = GameHarness.Await(Api.LocationMatchingApi.SocketServerStatus());
		Assert.Equal(SocketServerStatus.Code.Available, status.code);
		var matching = new LocationMatchingUserSelectAsSenderModel(Game.User, NetworkManager.CreateSailsInstance(Game.User));

		var result = GameHarness.Await(matching.Start(DateTime.Now));
		var matchers = GameHarness.Await(Api.LocationMatchingApi.Search(result.locationMatchingId));

		Assert.Equal("Beatrice", matchers.Single().Nickname);
		Assert.Equal(12, matchers.Single().RoomId);
	}

	[Fact]
	public void RankingsListTheTopAndTheUsersOwnRank()
	{
		GameHarness.LoadGame();
		var rankings = GameHarness.Await(RankingModel.LoadRankings(RankingModel.Genre.Global, RankingModel.Category.Level, 1));
		var own = GameHarness.Await(RankingModel.LoadOwnRanking(RankingModel.Genre.Global, RankingModel.Category.Level));

		Assert.Equal(RankingModel.GoldMedalSprite, RankingModel.MedalSpriteName(rankings[0].Number));
		Assert.Equal(Game.User.Id, own.UserId);
		Assert.Equal(own.Number, rankings.Single(r => r.UserId == Game.User.Id).Number);
	}
}
