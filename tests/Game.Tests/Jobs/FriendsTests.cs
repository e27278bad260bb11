using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// A job's test from its entry in the town, keeping the requests that the game logs as it sends them ("Post
/// /api/friend_requests?to_user_id=3&amp;category=1").
/// </summary>
public abstract class JobSceneTest : SceneTest, IDisposable
{
	readonly List<string> requests = new List<string>();

	protected JobSceneTest()
	{
		Application.logMessageReceived += OnRequest;
	}

	public new void Dispose()
	{
		Application.logMessageReceived -= OnRequest;
		base.Dispose();
	}

	void OnRequest(string condition, string stackTrace, LogType type)
	{
		if (condition.StartsWith("=> "))
			requests.Add(condition.Substring(3).Replace("http://localhost:3000", ""));
	}

	/// <summary>How many requests that start so have been sent.</summary>
	protected int Sent(string request)
	{
		return requests.Count(r => r.StartsWith(request));
	}

	protected static T Field<T>(object owner, string name)
	{
		for (var t = owner.GetType(); t != null; t = t.BaseType) {
			var field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (field != null)
				return (T)field.GetValue(owner);
		}
		throw new MissingFieldException(owner.GetType().Name, name);
	}

	protected static T Find<T>() where T : Object
	{
		return Object.FindObjectsOfType<T>().FirstOrDefault();
	}

	protected static T Single<T>() where T : Object
	{
		return Object.FindObjectsOfType<T>().Single();
	}

	/// <summary>The window of that class once it is open (its showing done).</summary>
	protected static T Shown<T>() where T : BaseUI
	{
		T shown = null;
		RunUntil(() => (shown = Object.FindObjectsOfType<T>().FirstOrDefault(w => w.IsOpen && !w.IsAnimating)) != null, typeof(T).Name + " is shown");
		return shown;
	}

	/// <summary>The user reads the tips of a first visit to the end and closes them.</summary>
	protected static bool CloseTips()
	{
		foreach (var tip in Object.FindObjectsOfType<SupplementTutorialWindow>().Where(w => w.IsOpen && !w.IsAnimating))
			tip.OnCloseButtonClicked();
		return true;
	}
}

/// <summary>Jobs 47-50 from their entries: friends and requests, visiting a town, nearby matching, rankings.</summary>
public class FriendsTests : JobSceneTest
{
	[Fact]
	public void FriendsAreFoundByCodeRequestedAcceptedAndDeleted()
	{
		var town = ReadyIngame();
		town.IngameUIRoot.IngamePanel.Menu.OnFriendButtonClicked();
		RunUntil(() => CloseTips() && Find<FriendInventoryItem>() != null, "the friend list is shown (no real friends yet)");
		var view = Single<FriendListView>();

		// The sent requests' tab holds the search by code: the user's own code is refused, another's found and asked.
		Field<FriendTab>(view, "friendTab").OnSentClicked();
		RunUntil(() => Find<FriendSearchItem>() != null, "the search by code is shown");
		var search = Single<FriendSearchItem>();
		Field<UIInput>(search, "userIdInput").value = Game.User.UserCode;
		search.OnSearchButtonClicked();
		var refused = Shown<ConfirmWindow>();
		Assert.Equal("FriendList.InputOwnId", refused.DescriptionLabel.text);
		refused.OnOKButtonClicked();
		Field<UIInput>(search, "userIdInput").value = "CD3R1C9X";
		search.OnSearchButtonClicked();
		Assert.Equal(0, Sent("Get /api/friends/search?user_code=" + Game.User.UserCode));
		Assert.Equal(1, Sent("Get /api/friends/search?user_code=CD3R1C9X"));
		Shown<FriendRequestConfirmWindow>().OnOKButtonClicked();
		RunUntil(() => Sent("Get /api/friend_requests/sent") == 2, "the request is sent and the sent list reloaded");
		Assert.Equal(1, Sent("Post /api/friend_requests?to_user_id=3&category=1"));

		// A received request accepted: a game friend more.
		Field<FriendTab>(view, "friendTab").OnRecievedClicked();
		RunUntil(() => Find<FriendAvatarItem>() != null, "the received requests are shown");
		var count = Game.User.popularity.friendCount;
		Single<FriendAvatarItem>().OnAcceptButton();
		Shown<CommonIconConfirmWindow>().OnOKButtonClicked();
		RunUntil(() => Game.User.popularity.friendCount == count + 1, "the request is accepted");
		Assert.Equal(1, Sent("Post /api/friend_requests/5/accept"));

		// The game friends' tab (its toggle's change calls the view's handler, as its prefab wires it): Cedric deleted.
		var toggle = Field<UIToggle>(view, "tugutomoToggle");
		toggle.onChange.Add(new EventDelegate(view, "OnTugutomoButton"));
		toggle.value = true;
		FriendAvatarItem friend = null;
		RunUntil(() => Find<PagerItem>() != null
			&& (friend = Object.FindObjectsOfType<FriendAvatarItem>().FirstOrDefault(i => Field<FriendModel>(i, "friendModel") != null)) != null,
			"the game friends are shown");
		friend.OnDeleteButton();
		Shown<CommonIconConfirmWindow>().OnOKButtonClicked();
		RunUntil(() => Sent("Get /api/friends/game_users") == 2 && Find<FriendAvatarItem>() != null, "the friend is deleted and the list reloaded");
		Assert.Equal(1, Sent("Delete /api/friends/7"));
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void RankingBoardShowsTheTopAndTheUsersOwnRank()
	{
		ReadyIngame();
		SingletonBehaviour<FarmRoot>.Instance.GetComponentInChildren<RankingBoard>().OnTap(true);
		RunUntil(() => Object.FindObjectsOfType<RankingListItem>().Length == 3, "the popularity ranking's rows are shown");
		var first = Object.FindObjectsOfType<RankingListItem>().Single(i => i.name == "item001");
		Assert.Equal("1", Field<UILabel>(first, "rankingNumberLabel").text);
		Assert.Equal(RankingModel.GoldMedalSprite, Field<UISprite>(first, "medalSprite").spriteName);

		// The level ranking, and the user's own rank in it.
		var view = Single<RankingView>();
		Field<RankingViewHeader>(view, "header").OnLevelButton();
		RunUntil(() => Sent("Get /api/rankings?") == 2 && Object.FindObjectsOfType<RankingListItem>().Length == 3, "the level ranking is shown");
		var rows = Object.FindObjectsOfType<RankingListItem>();
		Field<RankingViewFooter>(view, "footer").OnOwnersRankingButton();
		RunUntil(() => Object.FindObjectsOfType<RankingListItem>().Count(i => !rows.Contains(i)) == 3, "the page of the user's own rank is shown");
		var own = Object.FindObjectsOfType<RankingListItem>().Single(i => i.name == "item002");
		Assert.True(Field<GameObject>(own, "myRankingBg").activeSelf);
		Assert.Equal(2, Sent("Get /api/rankings/own"));
		Assert.Empty(Exceptions);
	}
}

/// <summary>Jobs 48-50 at their model step, until their tests from the entry stand.</summary>
public class FriendsModelTests
{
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
}
