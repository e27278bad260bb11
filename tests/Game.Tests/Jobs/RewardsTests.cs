using System.Linq;
using UniRx;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Jobs 51-55 from their entries: login bonus, achievements, social missions, mailbox, video-ad reward, roulette, slot machine and lucky bag.</summary>
public class RewardsTests : JobSceneTest
{
	[Fact]
	public void LettersGiftIsReceivedAnotherDeletedAndTheAnnouncementsShown()
	{
		ReadyIngame();
		var money = Game.User.Money;
		var nails = Game.User.Items.AmountOfItem(10);
		Single<MailboxFacility>().OnTap(true);
		RunUntil(() => Object.FindObjectsOfType<MailboxItem>().Length == 2, "the letters are listed");

		// The unread letter's gift: money and two nails.
		Object.FindObjectsOfType<MailboxItem>().Single(i => Field<UILabel>(i, "titleLabel").text == "Welcome").OnTap();
		RunUntil(() => Game.User.Money == money + 500, "the gift is received");
		RunUntilIconsLanded();
		Assert.Equal(nails + 2, Game.User.Items.AmountOfItem(10));
		Assert.Equal(1, Sent("Get /api/letters/31/receive"));
		Shown<MessageDialog>().OnOKButton();

		// The read notice deleted.
		Object.FindObjectsOfType<MailboxItem>().Single(i => Field<UILabel>(i, "titleLabel").text == "Notice").OnTap();
		Shown<MessageDialog>().OnDeleteButton();
		Shown<ConfirmWindow>().OnOKButtonClicked();
		RunUntil(() => Sent("Delete /api/letters/32") == 1 && Object.FindObjectsOfType<MailboxItem>().Length == 1, "the letter is deleted");

		// The HUD's announcement button: the announcements fetched and shown (none today).
		IngameController.Instance.IngameUIRoot.IngamePanel.Menu.OnAnnouncementButtonClicked();
		RunUntil(() => Find<AnnouncementView>() != null && Field<UILabel>(Find<AnnouncementView>(), "nothingLabel").gameObject.activeSelf, "the announcements are shown");
		Assert.Equal(2, Sent("Get /api/announcements"));
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void AchievementsRewardIsReceivedAndASocialMissionCompleted()
	{
		var panel = ReadyIngame().IngameUIRoot.IngamePanel;
		var crystal = Game.User.Crystal;
		Field<AchievementButton>(panel.Rank, "achievementButton").OnAchievementButtonClicked();
		AchievementItem achieved = null;
		RunUntil(() => CloseTips() && (achieved = Object.FindObjectsOfType<AchievementItem>()
			.FirstOrDefault(i => Field<UIButton>(i, "collectButton").gameObject.activeSelf)) != null, "the weed puller's reward is ready");
		achieved.OnCollectButtonTap();
		RunUntil(() => Sent("Post /api/achievement_rewards/receive") == 1 && Field<UIButton>(achieved, "collectButton").isEnabled, "the reward is received");
		Assert.Equal(crystal + 1, Game.User.Crystal);
		Assert.Equal(2, Game.User.achievementTrackers.Single().grade);

		// The social mission button, shown as the user data says: the open mission completed and its page opened.
		string opened = null;
		Application.LogCallback onLog = (message, stackTrace, type) => {
			if (message.StartsWith("Application.OpenURL: ")) opened = message.Substring("Application.OpenURL: ".Length);
		};
		Application.logMessageReceived += onLog;
		var mission = Field<SocialMissionWidget>(panel, "mission");
		Assert.True(Field<GameObject>(mission, "specialMissionButton").activeInHierarchy);
		mission.OnClickMissionButton();
		RunUntil(() => Object.FindObjectsOfType<SocialMissionScrollItem>().Length == 2, "the missions are listed");
		Object.FindObjectsOfType<SocialMissionScrollItem>().Single(i => Field<GameObject>(i, "button").activeSelf).OnPushedMissionButton();
		Shown<ConfirmWindow>().OnOKButtonClicked();
		RunUntil(() => opened != null, "the mission's page is opened");
		Application.logMessageReceived -= onLog;
		Assert.Equal(1, Sent("Patch /api/social_mission/complete?mst_mission_id=7001"));
		Assert.Equal("https://example.com/town/share", opened);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void RouletteSaleIsPlayedAndItsPrizeCredited()
	{
		ReadyIngame();
		var crystal = Game.User.Crystal;
		var planks = Game.User.Items.AmountOfItem(11);
		SingletonBehaviour<FarmRoot>.Instance.GetComponentInChildren<Roulette>().OnTap(true);
		RouletteSaleSelectWindow sale = null;
		RunUntil(() => CloseTips() && (sale = Object.FindObjectsOfType<RouletteSaleSelectWindow>().FirstOrDefault(w => w.IsOpen && !w.IsAnimating)) != null, "the sale is offered");
		sale.OnBuySinglePlay();
		Shown<UseDiamondWindow>().OnOKButtonClicked();
		// The wheel stops at the prize the server drew (wheel index 2, a plank), whose result the user closes.
		Shown<RouletteResultView>().OnClick();
		RunUntil(() => Game.User.Items.AmountOfItem(11) == planks + 1, "the prize is credited");
		RunUntilIconsLanded();
		Assert.Equal(1, Sent("Post /api/roulette/play"));
		Assert.Equal(crystal - 10, Game.User.Crystal);
		Assert.Equal(30, Game.User.GetRoulettePrice(OprRoulette.ActiveCrystalRoulettes.Single()));
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void TwoRouletteSalesThatResetAtTheSameHoursAreBothPut()
	{
		// A second crystal roulette on sale, whose plays reset at the same hours as the first's.
		var second = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(GameHarness.ServerData, "api/operation_data.d/followup.json")))["roulettes"][0];
		second["id"] = 7002;
		second["sale"]["id"] = 7002;
		using (new ServedAnswer("api/operation_data.d/second_roulette.json", new Newtonsoft.Json.Linq.JObject { { "roulettes", new Newtonsoft.Json.Linq.JArray(second) } }.ToString()))
			ReadyIngame();
		Assert.Equal(2, OprRoulette.ActiveCrystalRoulettes.Count);
		Assert.NotNull(SingletonBehaviour<FarmRoot>.Instance.GetComponentInChildren<Roulette>());
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void SlotMachineIsPlayedAndItsPrizeCredited()
	{
		ReadyIngame();
		var crystal = Game.User.Crystal;
		var patterns = Game.User.Items.AmountOfItem(520);
		var slot = SingletonBehaviour<FarmRoot>.Instance.GetComponentInChildren<SlotMachine>();
		RunUntil(() => Field<SlotMachineModel>(slot, "model") != null, "the slot machine is ready");
		slot.OnTap(true);
		SlotMachineView view = null;
		RunUntil(() => CloseTips() && (view = Find<SlotMachineView>()) != null && view.IsOpen && !view.IsAnimating, "the slot machine's window is open");
		view.OnUseCrystalStartButton();
		Shown<UseDiamondWindow>().OnOKButtonClicked();
		// The reels stop at the prize the server drew (prize 2, a sailor dress pattern), whose result the user closes.
		Shown<SlotMachineResultView>().OnClick();
		RunUntil(() => Game.User.Items.AmountOfItem(520) == patterns + 1, "the prize is credited");
		RunUntilIconsLanded();
		Assert.Equal(1, Sent("Post /api/slot_machine/play"));
		Assert.Equal(crystal - 5, Game.User.Crystal);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void LuckyBagIsDrawnAndItsCostumesCredited()
	{
		ReadyIngame();
		var crystal = Game.User.Crystal;
		var workClothes = Game.Mst.Costumes.Single(c => c.Name == "Work clothes");
		var owned = Game.User.Costumes.AmountOfColor(workClothes, workClothes.Colors.First());
		SingletonBehaviour<FarmRoot>.Instance.GetComponentInChildren<LuckyBagShop>().OnTap(true);
		LuckyBagItem bag = null;
		RunUntil(() => CloseTips() && (bag = Find<LuckyBagItem>()) != null && Find<LuckyBagWindow>().IsOpen, "the lucky bags are shown");
		bag.OnBuy();
		Shown<UseDiamondWindow>().OnOKButtonClicked();
		// The cut-in shows the draws one by one; the user skips to all of them and closes it.
		var cutin = Shown<CutinLuckyBagWindow>();
		RunUntil(() => Field<UIButton>(cutin, "tapButton").isEnabled && !SingletonBehaviour<UIManager>.Instance.IsLocked, "the draws are ready to show");
		cutin.OnTap();
		cutin.OnSkipAllResult();
		cutin.OnCloseButtonClicked();
		RunUntil(() => Game.User.Costumes.AmountOfColor(workClothes, workClothes.Colors.First()) == owned + 1, "the costumes are credited");
		RunUntilIconsLanded();
		Assert.Equal(1, Sent("Post /api/lucky_bags/draw"));
		Assert.Equal(crystal - 20, Game.User.Crystal);
		Assert.Empty(Exceptions);
	}

	// The ad network that a device holds (the game's own DummyVideoRewardAd never loads): this test's video loads on the
	// next frame, and plays to its end when shown.
	class PlayedAd : IVideoRewardAd
	{
		public System.Action OnLoad { get; set; }
		public System.Action OnFailToLoad { get; set; }
		public System.Action OnStart { get; set; }
		public System.Action OnComplete { get; set; }
		public System.Action OnCancel { get; set; }
		public System.Action OnClose { get; set; }
		public void SetMediaUserID(string mediaUserID) { }
		public string GetMediaUserID() { return null; }
		public void Init(string media, int spot) { }
		public void Pause() { }
		public void Resume() { }
		public void Load() { Observable.NextFrame().Subscribe(_ => OnLoad()); }
		public void Show() { OnComplete(); OnClose(); }
		public bool CanShow() { return true; }
	}

	[Fact]
	public void VideoAdsMushroomIsTappedTheVideoWatchedAndItsCrystalsReceived()
	{
		// Video ads on, as the environment says for this test.
		var environment = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(GameHarness.ServerData, "api/game/environment.json")));
		environment["videoAdEnabled"] = true;
		using (new ServedAnswer("api/game/environment.GET.json", environment.ToString()))
			ReadyIngame();
		var crystal = Game.User.Crystal;
		// The manager waits for its ad's load; the device's ad takes its place, with the manager's callbacks, and loads.
		var manager = Single<VideoRewardManager>();
		var placeholder = Field<IVideoRewardAd>(manager, "videoRewardAd");
		var ad = new PlayedAd { OnLoad = placeholder.OnLoad, OnFailToLoad = placeholder.OnFailToLoad };
		typeof(VideoRewardManager).GetField("videoRewardAd", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(manager, ad);
		ad.OnLoad();
		var mushroom = Single<VideoRewardMushroom>();
		RunUntil(() => mushroom.GetComponent<Collider2D>().enabled, "the mushroom grows");
		Assert.Equal(1, Sent("Post /api/video_rewards"));

		// Tapped: the user agrees to watch, the video plays to its end, and its reward is put by the mushroom.
		mushroom.OnTap(true);
		Shown<VideoRewardConfirmWindow>().OnOKButtonClicked();
		FacilityProduct reward = null;
		RunUntil(() => (reward = mushroom.GetComponentInChildren<FacilityProduct>()) != null && !SequenceVideoReward.InFlow, "the video's reward is put", 60);
		Assert.Equal(1, Sent("Patch /api/video_rewards/41/complete"));

		// The reward tapped: two crystals; the next video's mushroom grows.
		reward.OnTap(true);
		RunUntil(() => Game.User.Crystal == crystal + 2, "the crystals are received");
		Assert.Equal(1, Sent("Patch /api/video_rewards/41/receive"));
		RunUntil(() => Sent("Post /api/video_rewards") == 2 && mushroom.GetComponent<Collider2D>().enabled, "the next mushroom grows");
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void DaysLoginBonusIsClaimedOnLoadAndTheCalendarShownFromTheSettings()
	{
		// Today's bonus not received yet: the town's load shows the calendar and claims it (AfterLoadFlow.ShowLoginBonus).
		using (new ServedUser(u => u["user"]["loginBonus"]["normalReceived"] = false))
		{
			StartScene("Ingame");
			RunUntil(() => Find<CalendarCutinWindow>() != null, "the day's bonus is claimed", 60);
		}
		var axes = Game.User.Items.AmountOfItem(20);
		Shown<CalendarCutinWindow>().OnCloseButtonClicked();
		RunUntil(() => Game.User.Items.AmountOfItem(20) == axes + 1, "the day's axe is credited");
		RunUntilIconsLanded();
		Shown<CalendarWindow>().OnCloseButtonClicked();
		RunUntil(() => IngameController.Instance.Loaded && Game.User.popularity.visitorCount == 1, "the town is ready", 60);
		Assert.Equal(1, Sent("Post /api/login_bonus/receive"));
		Assert.True(Game.User.loginBonus.normalReceived);

		// The calendar again from the settings: the month's days, today's received.
		IngameController.Instance.IngameUIRoot.IngamePanel.Menu.OnSettingButtonClicked();
		Shown<SettingView>().OnLoginBonusButtonClicked();
		Shown<CalendarView>();
		RunUntil(() => Object.FindObjectsOfType<CalendarItem>().Length == Game.Opr.normalLoginBonus.rewards.Count, "the month's days are shown");
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void DaysLoginBonusRefusedOnLoadShowsTheServersMessageAndFreesTheInput()
	{
		// The server refuses the claim (received meanwhile on another device): its message, and the input free again.
		using (new ServedUser(u => u["user"]["loginBonus"]["normalReceived"] = false))
		using (new ServedAnswer("api/login_bonus/receive.POST.json", "{ \"message\": \"Today's bonus was already received.\" }"))
		using (new ServedAnswer("api/login_bonus/receive.status.json", "409"))
		{
			StartScene("Ingame");
			RunUntil(() => Find<ConfirmWindow>() != null, "the refusal is shown", 60);
		}
		Assert.Equal("Today's bonus was already received.", Shown<ConfirmWindow>().DescriptionLabel.text);
		Assert.False(SingletonBehaviour<UIManager>.Instance.IsLocked);
		Shown<ConfirmWindow>().OnOKButtonClicked();
		Shown<CalendarWindow>().OnCloseButtonClicked();
		RunUntil(() => IngameController.Instance.Loaded, "the town is ready", 60);
		Assert.Empty(Exceptions);
	}
}
