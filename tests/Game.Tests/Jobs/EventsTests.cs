using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The limited-time event jobs 63-67 (parade, noble, friends' parades, balloon, business) from their entry in the town:
/// the tap on the figure or building, the handlers that the windows' buttons call, to the request sent with the values
/// picked and its result.
/// </summary>
public class EventsTests : JobSceneTest
{
	// Runs until the window or view of that class is open and has appeared, closing the tips of a first visit before it.
	static T Opened<T>() where T : BaseUI
	{
		RunUntil(() => CloseTips() && Object.FindObjectsOfType<T>().Any(w => w.IsOpen && !w.IsAnimating), typeof(T).Name + " is shown");
		return Shown<T>();
	}

	// The user taps the level-up cut-ins until they close (taps during their opening animation are dropped) and reads
	// their tips.
	static bool TapCutinsAway()
	{
		foreach (var cutin in Object.FindObjectsOfType<CutinLevelUpWindow>().Where(w => w.IsOpen))
			cutin.Close();
		return CloseTips();
	}

	[Fact]
	public void ParadeIsOrganisedFromTheKnightAndStarted()
	{
		ReadyIngame();
		// The knight in the town opens the parade menu; its button the seats of the parade's members.
		Object.FindObjectsOfType<ParadeKnightControl>().First().OnTap(true);
		Opened<ParadeMenuView>().OnAlignAudienceButtonTap();
		var members = Opened<ParadeMemberView>();
		RunUntil(() => members.GetComponentsInChildren<ParadeMemberItem>().Length == 4, "the seats are shown");

		// The first mandatory seat: two avatars picked for its two seats, a third refused.
		members.GetComponentsInChildren<ParadeMemberItem>()[0].OnClick();
		var assign = Opened<ParadeAssignView>();
		RunUntil(() => assign.GetComponentsInChildren<ParadeAssignItem>().Length > 3, "the avatars are listed");
		var avatars = assign.GetComponentsInChildren<ParadeAssignItem>();
		foreach (var id in new[] { 1, 2, 3 })
			avatars.Single(i => i.Member.AvatarId == id).OnSelect();
		Assert.False(avatars.Single(i => i.Member.AvatarId == 3).Selection, "a third pick for two seats is refused");
		assign.OnDecideButtonClick();
		RunUntil(() => assign == null && !members.IsAnimating, "the seats are shown again");
		Assert.Equal(1, Sent("Patch /api/parade/assign_members?is_mandatory=true&add_avatar_ids[]=1&add_avatar_ids[]=2"));

		// An optional seat: Edmund, weary of parades, is picked once his weariness is paid away (100 money).
		RunUntil(() => members.GetComponentsInChildren<ParadeMemberItem>().Length == 4
			&& !members.GetComponentsInChildren<ParadeMemberItem>()[1].IsEmpty(), "the mandatory seats are taken");
		members.GetComponentsInChildren<ParadeMemberItem>()[2].OnClick();
		assign = Opened<ParadeAssignView>();
		RunUntil(() => assign.GetComponentsInChildren<ParadeAssignItem>().Length > 0, "the free avatars are listed");
		var edmund = assign.GetComponentsInChildren<ParadeAssignItem>().Single(i => i.Member.AvatarId == 401);
		edmund.OnSelect();
		Assert.False(edmund.Selection, "a weary avatar is not picked");
		Opened<ParadeManneriReduceWindow>().OnMoneyButtonClicked();
		var money = Game.User.Money;
		Opened<ConfirmWindow>().OnOKButtonClicked();
		RunUntil(() => Find<ParadeManneriReduceWindow>() == null, "the weariness is paid away");
		Assert.Equal(1, Sent("Patch /api/parade/reduce_manneri?avatar_id=401"));
		Assert.Equal(money - 100, Game.User.Money);
		edmund = assign.GetComponentsInChildren<ParadeAssignItem>().Single(i => i.Member.AvatarId == 401);
		edmund.OnSelect();
		Assert.True(edmund.Selection);
		assign.OnDecideButtonClick();
		RunUntil(() => assign == null && !members.IsAnimating, "the seats are shown again");
		Assert.Equal(1, Sent("Patch /api/parade/assign_members?add_avatar_ids[]=401"));

		// Once the noble's troops have arrived, the start button starts the parade.
		RunUntil(() => ParadeManager.Instance.IsTroopsArrived, "the troops arrive");
		members.OnStartButtonClick();
		RunUntil(() => CloseTips() && Game.User.ParadeBundle.Parade.IsStarted, "the parade starts");
		Assert.Equal(1, Sent("Patch /api/parade/start"));
		Assert.True(Game.User.ParadeBundle.Parade.SecondsUntilEnd > 0);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void JoinsAFriendsParadeSeesTheRankingAndReceivesAReward()
	{
		ReadyIngame();
		// The parade menu's join button lists the friends' parades that take members; Matilda's has two free seats.
		Object.FindObjectsOfType<ParadeKnightControl>().First().OnTap(true);
		Opened<ParadeMenuView>().OnFriendParadeJoinButtonTap();
		var parades = Opened<ParadeParticipationView>();
		RunUntil(() => parades.GetComponentsInChildren<ParadeParticipateButton>().Length == 1, "Matilda's parade is listed");
		parades.GetComponentsInChildren<ParadeParticipateButton>()[0].OnClicked();
		var assign = Opened<ParadeAssignView>();
		RunUntil(() => assign.GetComponentsInChildren<ParadeAssignItem>().Length > 3, "the avatars are listed");
		foreach (var id in new[] { 3, 301 })
			assign.GetComponentsInChildren<ParadeAssignItem>().Single(i => i.Member.AvatarId == id).OnSelect();
		assign.OnDecideButtonClick();
		RunUntil(() => assign == null && !parades.IsAnimating, "the parades are shown again");
		Assert.Equal(1, Sent("Post /api/parade_participations?parade_id=9&add_avatar_ids[]=3&add_avatar_ids[]=301"));
		Assert.Equal(new int?[] { 3, 301 }, Game.User.ParadeBundle.Participations.Single().Members.Select(m => m.AvatarId));

		// The ranking board beside the stage: Matilda first, Arthur second.
		FarmRoot.FixedObjects.Parade.RankingBoard.OnTap(true);
		var ranking = Opened<ParadeRankingView>();
		RunUntil(() => ranking.GetComponentsInChildren<ParadeRankingItem>().Length == 2, "the ranking is listed");
		Assert.Equal(1, Sent("Get /api/parade/ranking?page=1"));
		Find<ParadeRankingWindow>().Close();
		RunUntil(() => Find<ParadeRankingWindow>() == null, "the ranking is closed");

		// The menu's reward button, its points tab: the reward for 100 points (Arthur has 120), two of item 10.
		Object.FindObjectsOfType<ParadeKnightControl>().First().OnTap(true);
		Opened<ParadeMenuView>().OnRewardButtonTap();
		var rewards = Opened<ParadeRewardView>();
		rewards.OnPointButtonClicked();
		RunUntil(() => rewards.GetComponentsInChildren<ParadeRewardListItem>().Length == 1, "the reward is listed");
		var items = Game.User.Items.AmountOfItem(10);
		rewards.GetComponentsInChildren<ParadeRewardListItem>()[0].OnReceiveButton();
		RunUntil(() => Game.User.ParadeBundle.ReceivedRewards.Count == 1, "the reward is received");
		Assert.Equal(1, Sent("Patch /api/parade/rewards/receive?evt_parade_reward_id=1"));
		Assert.Equal(items + 2, Game.User.Items.AmountOfItem(10));
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void BusinessRequestIsStaffedAtTheStationAndTheTrainLeaves()
	{
		var town = ReadyIngame();
		// The station's business view: Arthur staffs the user's request.
		FarmRoot.FixedObjects.GetStation().OnTap(true);
		var view = Opened<BusinessView>();
		RunUntil(() => view.GetComponentsInChildren<BusinessRequestItem>().Length > 1, "the requests are shown");
		view.GetComponentsInChildren<BusinessRequestItem>()[0].OnTap();
		var appointment = Opened<BusinessAppointmentView>();
		RunUntil(() => appointment.GetComponentsInChildren<BusinessAppointmentListItem>().Length > 0, "the avatars are listed");
		appointment.GetComponentsInChildren<BusinessAppointmentListItem>().First(i => i.Avatar.id == 1).OnTap();
		appointment.OnAppointmentButton();
		RunUntil(() => town.Business.IsDispatchable && Find<BusinessAppointmentWindow>() == null && !view.IsAnimating, "the request is staffed");
		Assert.Equal(1, Sent("Patch /api/businesses/my_requests/31/assign?avatar_id=1&display_number=0"));

		// A friend's seat lists the friend dispatchers; Beatrice goes to Matilda's request.
		view.GetComponentsInChildren<BusinessRequestItem>()[1].OnTap();
		var dispatchers = Opened<FriendDispatcherView>();
		RunUntil(() => dispatchers.GetComponentsInChildren<FriendDispatcherListItem>().Length == 1, "Matilda is listed");
		dispatchers.GetComponentsInChildren<FriendDispatcherListItem>()[0].OnShowRequestButtonClicked();
		Opened<BusinessFriendDispatcherView>().GetComponentsInChildren<BusinessRequestItem>()[0].OnTap();
		appointment = Opened<BusinessAppointmentView>();
		RunUntil(() => appointment.GetComponentsInChildren<BusinessAppointmentListItem>().Length > 0, "the avatars are listed");
		appointment.GetComponentsInChildren<BusinessAppointmentListItem>().First(i => i.Avatar.id == 2).OnTap();
		appointment.OnAppointmentButton();
		RunUntil(() => Find<BusinessFriendDispatcherView>() == null && Find<FriendDispatcherView>() == null && !view.IsAnimating, "back at the station");
		Assert.Equal(1, Sent("Patch /api/businesses/friend_requests/72/assign?avatar_id=2"));

		// The rewards: 15 points reach the 10-point reward, 50 money.
		view.OnShowRewardButton();
		var rewards = Opened<BusinessRewardView>();
		RunUntil(() => rewards.GetComponentsInChildren<LoadingIcon>().Length == 0, "the rewards are loaded");
		rewards.OnRewardPointButtonClicked();
		var points = Opened<BusinessRewardPointView>();
		RunUntil(() => points.GetComponentsInChildren<BusinessRewardPointListItem>().Length == 1, "the reward is listed");
		var money = Game.User.Money;
		points.GetComponentsInChildren<BusinessRewardPointListItem>()[0].OnReceiveButton();
		RunUntil(() => Game.User.Money == money + 50, "the reward is received");
		Assert.Equal(1, Sent("Post /api/businesses/rewards/receive?evt_business_reward_id=11"));
		rewards.navigation.Back();
		RunUntil(() => rewards == null && !view.IsAnimating, "back at the station");

		// The ranking board in the town.
		Single<BusinessRankingBoard>().OnTap(true);
		var ranking = Opened<BusinessRankingView>();
		RunUntil(() => ranking.GetComponentsInChildren<BusinessRankingListItem>().Length == 2, "the ranking is listed");
		Find<BusinessRankingWindow>().Close();
		RunUntil(() => Find<BusinessRankingWindow>() == null, "the ranking is closed");

		// Started: the train leaves.
		view.OnStartButtonClick();
		var train = FarmRoot.FixedObjects.GetTrain();
		RunUntil(() => !train.IsIdling && !train.IsWaitStaring, "the train leaves", 60);
		Assert.Equal(1, Sent("Patch /api/businesses/1/start"));
		Assert.True(town.Business.IsDispatching);

		// The server holds the business dispatched (as its start answered); the station's polling finds its end time
		// passed: the train comes back and the business, completed with no helpers' trophies to collect, is finished.
		using (new ServedAnswer("api/businesses.GET.json", File.ReadAllText(Path.Combine(GameHarness.ServerData, "api", "businesses", "1", "start.json"))))
			RunUntil(() => town.Business.state == BusinessModel.State.Finished, "the train is back and the business finished", 120);
		Assert.True(train.IsIdling);
		Assert.Equal(1, Sent("Patch /api/businesses/1/complete"));
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void FriendsAndOwnNobleDemandsAreMetAndTheParadeEndsWithItsRewards()
	{
		ReadyIngame();
		// The parade menu lists the friends' nobles' demands: two of the four wheat that Matilda's noble still asks for
		// are handed over for 40 money.
		Object.FindObjectsOfType<ParadeKnightControl>().First().OnTap(true);
		Opened<ParadeMenuView>().OnFriendParadeNobleDemandButtonTap();
		var demands = Opened<ParadeFriendNobleDemandView>();
		RunUntil(() => demands.GetComponentsInChildren<ParadeFriendNobleDemandItem>().Length == 1, "Matilda's noble's demand is listed");
		demands.GetComponentsInChildren<ParadeFriendNobleDemandItem>()[0].OnSelectButton();
		var handOver = Opened<ParadeFriendNobleDemandConfirmWindow>();
		var money = Game.User.Money;
		var wheat = Game.User.Items.AmountOfItem(1);
		handOver.OnAmountPlusButton(0);
		handOver.OnDeliverButtonClicked();
		RunUntil(() => Game.User.Money == money + 40, "the wheat is handed over");
		Assert.Equal(1, Sent("Patch /api/friend_parade_noble_demands/8/deliver?mst_item_id=1&amount=2"));
		Assert.Equal(wheat - 2, Game.User.Items.AmountOfItem(1));
		RunUntil(() => TapCutinsAway() && Find<SequenceLevelUp>() == null, "the level-up's cut-in and tips are closed");
		Find<ParadeMenuWindow>().Close();
		RunUntil(() => Find<ParadeMenuWindow>() == null, "the parade menu is closed");

		// The noble at the head of her troops: help asked and cancelled, the friends' deliveries listed.
		Object.FindObjectsOfType<ParadeAvatarControl>().First(c => c.name == "Minister").OnTap(true);
		Opened<ParadeDeliverWindow>();
		var panel = Find<ParadeDeliverPanel>();
		RunUntil(() => Field<ParadeNobleModel>(panel, "noble") != null, "the noble is loaded");
		var demand = Game.User.ParadeBundle.Parade.CurrentNoble.Demand;
		panel.OnRequestHelpButtonTap();
		RunUntil(() => Sent("Patch /api/parade/noble/demand/request_help") == 1 && demand.HelpRequested, "help is asked");
		panel.OnCancelHelpButtonTap();
		RunUntil(() => Sent("Patch /api/parade/noble/demand/cancel_help") == 1 && !demand.HelpRequested, "help is cancelled");
		panel.OnHelpedFriendListButtonTap();
		var deliveries = Opened<ParadeFriendDeliveryWindow>();
		RunUntil(() => deliveries.GetComponentsInChildren<ParadeFriendDeliveryItem>().Length == 1, "Matilda's delivery is listed");
		deliveries.Close();
		RunUntil(() => deliveries == null, "the deliveries are closed");

		// Both items she asks for delivered.
		panel.OnPlusButtonTap(0);
		panel.OnDeliverButtonTap();
		Opened<ConfirmWindow>().OnOKButtonClicked();
		RunUntil(() => demand.IsCompleted, "the demand is met");
		Assert.Equal(1, Sent("Patch /api/parade/noble/demand/deliver?amount=2"));

		// Her finish button: the troops march past the cheering (none cheered), her parade is finished and its result shown.
		panel.OnFinishButtonTap();
		var result = Opened<ParadeResultWindow>();
		Assert.Equal(1, Sent("Patch /api/parade/noble/finish?cheer_point=0"));

		// Its close button hands out the parade's rewards: 200 money, 30 exp, 20 rank points, 10 parade points.
		money = Game.User.Money;
		var exp = Game.User.ExpPoint;
		var rankPoint = Game.User.RankPoint;
		var points = Game.User.ParadeBundle.Summary.TotalPoint;
		result.OnCloseButtonClicked();
		RunUntil(() => result == null, "the result is closed");
		Assert.Equal(money + 200, Game.User.Money);
		Assert.Equal(exp + 30, Game.User.ExpPoint);
		Assert.Equal(rankPoint + 20, Game.User.RankPoint);
		Assert.Equal(points + 10, Game.User.ParadeBundle.Summary.TotalPoint);
		// The exp brings the next level: its cut-in is tapped away, and the parade reloaded.
		RunUntil(() => TapCutinsAway() && Single<SequenceParadeFinishResult>().IsFlowEnded, "the parade is reloaded");
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void BalloonCargosArePackedWithHelpAskedAndShipped()
	{
		ReadyIngame();
		// The balloon at its port: help asked for the second cargo, both packed.
		Single<BalloonPort>().OnTap(true);
		var view = Opened<BalloonView>();
		RunUntil(() => view.GetComponentsInChildren<CargoItem>().Length == 2, "the cargos are listed");
		var detail = Find<BalloonViewDetail>();
		var cargos = view.GetComponentsInChildren<CargoItem>();
		cargos[1].OnTap();
		detail.OnHelpFriendButton();
		RunUntil(() => Sent("Patch /api/balloons/cargos/12/help?help_type=1") == 1 && !UIManager.Instance.IsLocked, "help is asked");
		foreach (var cargo in cargos)
		{
			cargo.OnTap();
			detail.OnPackButton();
			RunUntil(() => cargo.Model.IsPacked && !UIManager.Instance.IsLocked, "the cargo is packed");
		}
		Assert.Equal(1, Sent("Patch /api/balloons/cargos/11/pack"));
		Assert.Equal(1, Sent("Patch /api/balloons/cargos/12/pack"));
		RunUntil(() => TapCutinsAway() && Find<SequenceLevelUp>() == null, "the packing's level-up is shown and closed");

		// Both packed: the flight button ships the balloon; the view closes, the balloon takes off and the user gets its
		// reward: 60 money, 6 exp, 6 rank points.
		var money = Game.User.Money;
		var exp = Game.User.ExpPoint;
		var rankPoint = Game.User.RankPoint;
		detail.OnFlightBalloonButton();
		RunUntil(() => view == null && Single<Balloon>().IsMoving, "the balloon takes off");
		Assert.Equal(1, Sent("Patch /api/balloons/1/shipping"));
		Assert.Equal(money + 60, Game.User.Money);
		Assert.Equal(exp + 6, Game.User.ExpPoint);
		Assert.Equal(rankPoint + 6, Game.User.RankPoint);

		// The help board lists Matilda's cargo; the ranking board the two shippers.
		Single<BalloonHelpBoard>().OnTap(true);
		var helps = Opened<BalloonHelpView>();
		RunUntil(() => helps.GetComponentsInChildren<BalloonHelpListItem>().Length == 1, "Matilda's cargo is listed");
		Find<BalloonHelpWindow>().Close();
		RunUntil(() => Find<BalloonHelpWindow>() == null, "the helps are closed");
		Single<BalloonRankingBoard>().OnTap(true);
		var ranking = Opened<BalloonRankingView>();
		RunUntil(() => ranking.GetComponentsInChildren<BalloonRankingListItem>().Length == 2, "the ranking is listed");
		Find<BalloonRankingWindow>().Close();

		// Landed, the balloon is loaded with the next cargos, packed and shipped again.
		RunUntil(() => Find<BalloonRankingWindow>() == null && !Single<Balloon>().IsMoving, "the balloon lands");
		Single<BalloonPort>().OnTap(true);
		view = Opened<BalloonView>();
		RunUntil(() => view.GetComponentsInChildren<CargoItem>().Length == 2, "the next cargos are listed");
		detail = Find<BalloonViewDetail>();
		foreach (var cargo in view.GetComponentsInChildren<CargoItem>())
		{
			cargo.OnTap();
			detail.OnPackButton();
			RunUntil(() => TapCutinsAway() && cargo.Model.IsPacked && !UIManager.Instance.IsLocked, "the cargo is packed");
		}
		detail.OnFlightBalloonButton();
		RunUntil(() => view == null && Single<Balloon>().IsMoving, "the balloon takes off again");
		Assert.Equal(2, Sent("Patch /api/balloons/1/shipping"));
		Assert.Empty(Exceptions);
	}
}
