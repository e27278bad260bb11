using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Jobs 8, 9 and 11: what the home town does once its data is in, read from the game's own log.</summary>
public class TownStartTests : SceneTest
{
	// The answers the game got (HTTPLogger's "<= 200 OK http://host/api/polling" as "200 /api/polling") and the calls
	// on the Android stand-in.
	readonly List<string> answered = new List<string>();
	readonly List<string> javaCalls = new List<string>();

	protected override void OnLog(string message, string stackTrace, LogType type)
	{
		base.OnLog(message, stackTrace, type);
		var answer = Regex.Match(message, @"^<= (\d+) .*?\w+://[^/]+(/[^?\s]*)");
		if (answer.Success)
			answered.Add(answer.Groups[1].Value + " " + answer.Groups[2].Value);
		if (message.StartsWith("[AndroidJava] "))
			javaCalls.Add(message);
	}

	[Fact]
	public void TheAfterLoadFlowEndsAndThePollingGoesOn()
	{
		var town = ReadyIngame();

		// No news or bonus is due, so the flow ends at once: its object is gone and the town is in its normal state
		// (the camera no longer fixed), after the user's data, the home data and then the polling.
		Assert.Null(Object.FindObjectOfType(typeof(AfterLoadFlow)));
		Assert.Equal(IngameController.SceneState.State.Normal, town.ReactiveState.Value);
		Assert.True(RequestPaths.IndexOf("Post /api/user/modernize") < RequestPaths.IndexOf("Get /api/nursery"));
		Assert.True(RequestPaths.IndexOf("Get /api/nursery") < RequestPaths.IndexOf("Get /api/polling"));
		// The polling asks again every PollingInterval (60 s of game time).
		RunUntil(() => answered.Count(a => a == "200 /api/polling") == 2, "the second polling is answered", 30);
		Assert.Equal(2, RequestPaths.Count(r => r == "Get /api/polling"));
		// Its answer flags new proposals: the town reloads them, and Daphne has Gideon's offer besides Felix's.
		var daphne = Game.User.Avatars.FindByID(301);
		RunUntil(() => Game.User.Proposals.SelectOfferedModels(daphne).Count == 2, "the proposals are reloaded", 10);
		Assert.Contains("200 /api/avatars/proposals", answered);
		Assert.Equal(new[] { "Felix", "Gideon" }, Game.User.Proposals.Received.Select(p => p.fromAvatar.name));
		// It counts the friend request that Cedric sent: the menu button shows it on its badge.
		var menu = town.IngameUIRoot.IngamePanel.Menu.GetComponentsInChildren<Transform>(true).ToDictionary(t => t.name);
		Assert.True(menu["menuButtonRequestCountBadge"].gameObject.activeSelf);
		Assert.Equal("1", menu["menuButtonRequestCountLabel"].GetComponent<UILabel>().text);
		// And it flags a felled tree: the town asks who felled its trees (none here, the town has no tree).
		Assert.Contains("200 /api/choppers", answered);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void BreadPutInTheOvenIsAnnouncedAndThePushTokenRegistered()
	{
		// The bakery idle (the stand-in's has the butler baking).
		using (new ServedUser(u => u["facilities"].First(f => (int)f["id"] == 15)["slots"] = new Newtonsoft.Json.Linq.JArray()))
			ReadyIngame();
		// Outside the tutorial the boot registers the device for push notices and sends the token to the server.
		Assert.True(SingletonBehaviour<PushNotification>.Instance.IsRegistered);
		Assert.Contains("Post /api/user/register_push_token", RequestPaths);

		// The bakery tapped (its baker picked if it has none), a recipe dragged onto a free place of its workbench.
		var bakery = SingletonBehaviour<FacilityManager>.Instance.FindAll(f => f.MstData.Category == Model.FacilityCategory.Bakery)[0];
		bakery.OnTap(true);
		RunUntil(() =>
		{
			if (Shown<AvatarSelectWindow>() != null && Shown<AvatarSelectItem>() != null)
			{
				Shown<AvatarSelectItem>().OnTap();
				Shown<AvatarSelectWindow>().OnDecideButton();
			}
			return Shown<ProduceItemContent>() != null && Shown<ProduceStock>() != null;
		}, "the bakery's recipes are shown");
		var content = Shown<ProduceItemContent>();
		var notices = javaCalls.Count(c => c.Contains(".sendNotification("));
		typeof(ProduceItemContent).GetMethod("OnDragDropRelease", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.Invoke(content, new object[] { Shown<ProduceStock>().gameObject });

		// Its work is sent, and the device is told to announce its end
		RunUntil(() => answered.Contains("200 /api/slots/utilize"), "the work is sent");
		var notice = javaCalls.Where(c => c.Contains(".sendNotification(")).Skip(notices).FirstOrDefault();
		Assert.NotNull(notice);
		// when the bread is baked (five minutes), under the workshop's id 9000 + the new slot's.
		var call = Regex.Match(notice, @"sendNotification\((\d+), (\d+),");
		Assert.InRange(int.Parse(call.Groups[1].Value), 4 * 60, 5 * 60);
		Assert.InRange(int.Parse(call.Groups[2].Value), 9001, 9000 + 10000);
		Assert.Empty(Exceptions);
	}

	// The last one of its class that is shown and, a window, has appeared (its buttons take a tap).
	static T Shown<T>() where T : Component
	{
		return Object.FindObjectsOfType<T>().LastOrDefault(u => u.gameObject.activeInHierarchy && !(u is BaseUI && ((BaseUI)(Component)u).IsAnimating));
	}

	[Fact]
	public void TheNewsAndTheCalendarComeFirstAndTheCalendarClaimsTheLoginBonus()
	{
		using (new ServedUser(u => u["user"]["loginBonus"]["normalReceived"] = false))
		using (new ServedAnswer("api/announcements.GET.json", "[{ \"message\": \"The summer fair opens\", \"startAt\": \"{now-1h}\", "
			+ "\"endAt\": \"{now+6d}\", \"imagePath\": null, \"htmlLink\": null, \"priority\": 1, \"eventFlg\": false, \"eventUrl\": null, \"oprRouletteId\": null }]"))
		{
			StartScene("Ingame");
			RunUntil(() => Shown<AnnouncementWindow>() != null && Shown<AnnouncementItem>() != null, "the news are shown", 60);
			Shown<AnnouncementWindow>().OnCloseButtonClicked();

			// The calendar claims today's bonus, the fourth day's, and shows it.
			RunUntil(() => Shown<CalendarCutinWindow>() != null, "the bonus is claimed and shown");
			Assert.Contains("Post /api/login_bonus/receive", RequestPaths);
			Assert.True(Game.User.loginBonus.normalReceived);
			// Closed, it credits the bonus: one of item 20.
			var items = Game.User.Items.AmountOfItem(20);
			Shown<CalendarCutinWindow>().OnCloseButtonClicked();
			RunUntil(() => Shown<CalendarCutinWindow>() == null, "the bonus's cut-in is closed");
			Assert.Equal(items + 1, Game.User.Items.AmountOfItem(20));
			Shown<CalendarWindow>().OnCloseButtonClicked();

			// Then the town starts: its polling.
			RunUntil(() => RequestPaths.Contains("Get /api/polling"), "the town starts", 30);
		}
		Assert.Empty(Exceptions);
	}
}
