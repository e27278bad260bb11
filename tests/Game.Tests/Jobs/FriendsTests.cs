using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UniRx;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>A job's test from its entry in the town, with the helpers that its steps share.</summary>
public abstract class JobSceneTest : SceneTest
{
	/// <summary>How many requests that start so ("Post /api/friend_requests?to_user_id=3&amp;category=1") have been sent.</summary>
	protected int Sent(string request)
	{
		return Requests.Count(r => r.StartsWith(request));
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
		var confirm = Shown<FriendRequestConfirmWindow>();
		Assert.Equal(0, Sent("Get /api/friends/search?user_code=" + Game.User.UserCode));
		Assert.Equal(1, Sent("Get /api/friends/search?user_code=CD3R1C9X"));
		confirm.OnOKButtonClicked();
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
			&& (friend = Object.FindObjectsOfType<FriendAvatarItem>().FirstOrDefault(i => Field<FriendModel>(i, "friendModel")?.User.Nickname == "Cedric")) != null,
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

	[Fact]
	public void FriendsTownIsVisitedBookmarkedAndLeft()
	{
		var home = ReadyIngame();
		var head = Game.User.Avatars.FamilyHead;
		home.IngameUIRoot.IngamePanel.Menu.OnFriendButtonClicked();
		RunUntil(() => CloseTips() && Find<FriendInventoryItem>() != null, "the friend list is shown");
		var toggle = Field<UIToggle>(Single<FriendListView>(), "tugutomoToggle");
		toggle.onChange.Add(new EventDelegate(Single<FriendListView>(), "OnTugutomoButton"));
		toggle.value = true;
		FriendAvatarItem beatrice = null;
		RunUntil(() => (beatrice = Object.FindObjectsOfType<FriendAvatarItem>()
			.FirstOrDefault(i => Field<FriendModel>(i, "friendModel")?.User.Nickname == "Beatrice")) != null, "the game friends are shown");

		// Her visit button: the user picks who goes (the family head) from the avatar choice.
		beatrice.OnGotoOtherButton();
		var choice = Shown<AvatarSelectWindow>();
		AvatarSelectItem item = null;
		RunUntil(() => (item = Object.FindObjectsOfType<AvatarSelectItem>().FirstOrDefault(i => i.avatar == head)) != null, "the family is listed");
		item.OnTap();
		choice.OnDecideButton();
		RunUntil(() => IngameController.Instance != home && IngameController.Instance != null && IngameController.Instance.Loaded
			&& !SceneContext.IsHome, "Beatrice's town is loaded", 60);
		Assert.Equal("Beatrice", IngameController.Instance.User.Nickname);
		Assert.Same(head, SceneContext.visitingAvatar);
		Assert.Equal(1, Sent("Get /api/neighbor/visit?user_id=2"));

		// The tips of a first visit read, her town bookmarked by the toggle in her status, then home again.
		RunUntil(() => CloseTips() && Sent("Post /api/supplemental_tutorials?category=" + (int)SupplementalTutorialModel.Categories.GotoNeighbor) == 1, "the visit's tips are read");
		var bookmark = Field<UIToggle>(Field<FriendStatusWidget>(IngameController.Instance.IngameUIRoot.IngamePanel, "friendStatus"), "bookmarkToggle");
		bookmark.value = false;
		RunUntil(() => ((NeighborUserModel)IngameController.Instance.User).IsBookmark, "her town is bookmarked");
		Assert.Equal(1, Sent("Post /api/bookmarks"));
		var visit = IngameController.Instance;
		visit.IngameUIRoot.IngamePanel.OnHomeButtonClicked();
		RunUntil(() => IngameController.Instance != visit && IngameController.Instance != null && IngameController.Instance.Loaded
			&& SceneContext.IsHome && Game.User.popularity.visitorCount == 1, "home again", 60);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void NearbyMatchingFindsBeatriceInTheUsersRoomAndEdmundMarriesHerIris()
	{
		// The menu shows the button in Japanese only (IngameMenuWidget.Initialize); its handler is the tap.
		ReadyIngame().IngameUIRoot.IngamePanel.Menu.OnLocationMatchingButtonClicked();
		var view = Shown<LocationSearchMatchingView>();
		RunUntil(() => Field<GameObject>(view, "contents").activeSelf, "the socket is connected");

		// Waiting for a partner: the user's room is made, and the search finds Beatrice.
		view.OnReceiverButton();
		RunUntil(() => Find<LocationMatchingSelectItem>() != null, "the players found are listed");
		var room = Field<SocketEventHandler>(Field<LocationMatchingUserSelectModel>(view, "matching"), "room");
		Assert.Equal(1, Sent("Post /api/location_matchings?role=receiver&"));
		Assert.Equal(1, Sent("Get /api/location_matchings/search?location_matching_id=3"));

		// Beatrice's device, nearby, on the same socket server: the user picks her, she joins his room, he locks it.
		var her = new ZaldeTia.SailsIO(new Uri(SocketConfig.BaseUrl), new Dictionary<string, string> { { "userId", "2" } });
		her.Connect();
		RunUntil(() => her.IsConnected, "her socket is connected");
		var hers = new SocketEventHandler(her, 2);
		var heard = new List<SocketIO.SocketEvent>();
		hers.MessageAsObservable().Subscribe(heard.Add);
		try {
			Find<LocationMatchingSelectItem>().OnSelectButton();
			hers.Join(room.Id);
			RunUntil(() => heard.OfType<SocketIO.LockedRoomSocketEvent>().Any(), "the room is locked");
			RunUntil(() => Sent("Get /api/location_matchings/is_first_marriage") == 1, "the user's side asks whether it is a first marriage");

			// Each side has the other's avatars: the user picks Edmund, she confirms Iris.
			RunUntil(() => heard.OfType<AvatarListReceivedSocketEvent>().Any(), "the user has her avatars");
			hers.Broadcast(new AvatarListReceivedSocketEvent(2));
			LocationAvatarSelectItem edmund = null;
			RunUntil(() => (edmund = Object.FindObjectsOfType<LocationAvatarSelectItem>().FirstOrDefault(i => Field<AvatarModel>(i, "avatar").id == 401)) != null,
				"the user's unmarried men are listed");
			edmund.OnSelectButton();
			hers.Broadcast(new AvatarSelectedSocketEvent(2, 611));
			hers.Broadcast(new AvatarConfirmedSocketEvent(2, 611));
			hers.Broadcast(new AvatarProposedSocketEvent(2));
			var select = Single<LocationAvatarSelectView>();
			RunUntil(() => Field<AvatarModel>(select, "theirSelectedAvatar") != null, "her Iris is shown");

			// The user marries them: his room's proposal is sent, and Iris joins his family as Edmund's wife.
			select.OnMarriageButton();
			Shown<ProposeApproachWindow>().OnOKButtonClicked();
			RunUntil(() => Sent("Post /api/location_matchings/proposals?from_avatar_id=401&to_avatar_id=611") == 1, "the proposal is sent");
			// Each cut-in tapped away once it has played (for a second: a tap before that is dropped).
			foreach (var cutin in new[] { "CutinProposeSuccess", "CutinMarriage" }) {
				CutinWindowBase window = null;
				RunUntil(() => (window = Object.FindObjectsOfType<CutinWindowBase>().FirstOrDefault(w => w.name == cutin + "(Clone)" && w.IsOpen && !w.IsAnimating)) != null, cutin + " is shown");
				var shown = Time.time;
				RunUntil(() => Time.time > shown + 1, cutin + " has played");
				window.Close();
			}
			RunUntil(() => Game.User.Avatars.Any(a => a.id == 611 && a.spouseId == 401) && !SingletonBehaviour<SequenceManager>.Instance.IsStarted, "Iris joins the family");
		} finally {
			hers.Dispose();
			her.Disconnect();
		}
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void NearbyMatchingWindowMeetsALostSocketWithTheGamesOwnMessage()
	{
		var town = ReadyIngame();
		// The socket's host answers nothing (the socket server gone).
		BestHTTP.HTTPManager.Hosts[new Uri(SocketConfig.BaseUrl).Authority] = "localhost:1";
		town.IngameUIRoot.IngamePanel.Menu.OnLocationMatchingButtonClicked();
		RunUntil(() => Find<LocationSearchMatchingView>() != null, "the nearby matching window is open");
		var message = Shown<ConfirmWindow>();
		Assert.Equal("Common.Socket.Disconnected", message.DescriptionLabel.text);
		Assert.Equal(0, Sent("Post /api/game/client_error_report"));
		Assert.Empty(Exceptions);
	}
}
