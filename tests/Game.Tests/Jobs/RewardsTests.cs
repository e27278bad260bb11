using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Jobs 51-55 from their entries: login bonus, achievements, social missions, mailbox, roulette, slot machine and lucky bag.</summary>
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
}

/// <summary>Jobs 51, 54 and 55 at their model step (51 and 55 until their tests from the entry stand).</summary>
public class RewardsModelTests
{
	[Fact]
	public void DailyLoginBonusIsReceived()
	{
		GameHarness.LoadGame();
		var bonus = Game.User.loginBonus;
		var count = bonus.normalLoginBonusHistories.Count;

		var history = GameHarness.Await(bonus.AttendNormalLogin());

		Assert.True(bonus.normalReceived);
		Assert.Equal(count + 1, bonus.normalLoginBonusHistories.Count);
		Assert.Equal(4, Game.Opr.normalLoginBonus.rewards.Find(r => r.id == history.oprLoginBonusRewardId).day);
	}

	[Fact]
	public void VideoRewardIsCompletedAndReceived()
	{
		GameHarness.LoadGame();
		var reward = GameHarness.Await(Game.User.PrepareVideoReward());
		Assert.Same(reward, Game.User.VideoReward);

		GameHarness.Await(reward.Complete());
		GameHarness.Await(reward.Receive());

		Assert.True(reward.IsReceived);
		Assert.True(reward.IsCrystalReward);
		Assert.Equal(2, reward.CrystalAmount);
	}

	[Fact]
	public void RoulettePlayLandsOnAPrizeAndUsesUpTheSale()
	{
		GameHarness.LoadGame();
		var roulette = OprRoulette.ActiveCrystalRoulettes.Single();
		Assert.Equal(10, Game.User.GetRoulettePrice(roulette));

		var results = GameHarness.Await(roulette.Play());
		// The roulette's view marks the sale played once it takes the fee (RouletteView.ConsumeFee).
		Game.User.PlayRouletteSale(roulette);

		var prize = roulette.roulettePrizes.Single(p => p.wheelIndex == results.Single().wheelIndex);
		Assert.Equal("Plank", prize.MstItem.Name);
		Assert.Equal(30, Game.User.GetRoulettePrice(roulette));
	}

	[Fact]
	public void SlotMachinePlayTakesAPrize()
	{
		GameHarness.LoadGame();
		var slot = GameHarness.Await(SlotMachineModel.Current());
		Assert.Same(Game.Evt.slotMachine, slot.Evt);

		var prizeId = GameHarness.Await(slot.Play());

		Assert.DoesNotContain(prizeId, slot.RemainPrizeIds);
		Assert.True(slot.ExistsPrize);
	}

	[Fact]
	public void LuckyBagDrawsCostumes()
	{
		GameHarness.LoadGame();
		var bag = Game.Evt.luckyBagSale.luckyBags.First();

		var result = GameHarness.Await(Model.LuckyBagResultModel.Draw(bag));

		Assert.Equal(bag.amount, result.Count);
		Assert.Equal("Work clothes", result[0].MstCostume.Name);
	}
}
