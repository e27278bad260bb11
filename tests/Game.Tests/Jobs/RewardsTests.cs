using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 51-55: login bonus, achievements, social missions, mailbox, video-ad reward, roulette, slot machine and lucky bag.</summary>
public class RewardsTests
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
	public void AchievedGradeRewardIsReceived()
	{
		GameHarness.LoadGame();
		var trackers = Game.User.achievementTrackers;
		trackers.CreateAll(Game.Mst.Achievements);
		Assert.True(trackers.Achieve(Model.MstAchievement.Categories.RemoveWeed, 5));
		var tracker = trackers.First(t => t.IsAchieved);

		GameHarness.Await(tracker.ReceiveReward());

		Assert.Equal(2, tracker.grade);
		Assert.False(trackers.ExistsAchieved());
	}

	[Fact]
	public void OpenSocialMissionIsCompletedAndLeadsToItsPage()
	{
		GameHarness.LoadGame();
		// The title scene brings the UI manager that makes the views.
		Player.SceneBuilder.Start("Title");
		GameHarness.RunUntil(() => SceneController.Current != null && SceneController.Current is TitleController);
		string opened = null;
		Application.LogCallback onLog = (message, stackTrace, type) => {
			if (message.StartsWith("Application.OpenURL: ")) opened = message.Substring("Application.OpenURL: ".Length);
		};
		Application.logMessageReceived += onLog;

		var completed = GameHarness.Await(SocialMissionsApi.CompletedMission()).completedSocialMissions;
		var mission = Game.Mst.SocialMissions.Single(m => !completed.Contains(m.Id));
		var item = SingletonBehaviour<UIManager>.Instance.PresentUI<SocialMissionScrollItem>();
		item.Initialize(mission, false);
		item.OnPushedMissionButton();
		Object.FindObjectsOfType<ConfirmWindow>().Single().OnOKButtonClicked();
		GameHarness.RunUntil(() => opened != null);
		Application.logMessageReceived -= onLog;

		Assert.Equal("Share your town", mission.Title);
		Assert.Equal("https://example.com/town/share", opened);
	}

	[Fact]
	public void LetterGiftIsReceived()
	{
		GameHarness.LoadGame();
		var letters = GameHarness.Await(Model.LetterModel.Load());
		var letter = letters.First(l => !l.AlreadyReceived);

		var received = GameHarness.Await(letter.Receive());

		Assert.True(letter.AlreadyReceived);
		Assert.Equal(500, received.Money);
		Assert.Equal("Nail", received.MstItem.Name);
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
