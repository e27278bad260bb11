/*
 * Builds event models straight from data objects, or on a game loaded by GameHarness.LoadGame, and
 * checks their derived values against numbers worked by hand. The helpers Charming, Member, Bound
 * and Condition build the smallest inputs each rule needs. Tests that read the event schedule,
 * game time, master data or the server load the game first. The comparer and aptitude tests work
 * on bare objects.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// Rules of the limited-time events' models (jobs 63-67): the parade's member order, a guest's aptitude
/// for a reception, when a parade may start and end, the balloon's trips, a cargo packed by another, and
/// the business's rewards and how well a member fits a request.
/// </summary>
public class ModelsEventsTests
{
	static AvatarModel Charming(int id, int charm)
	{
		var avatar = new AvatarModel { id = id };
		avatar.ability.charm = charm;
		return avatar;
	}

	static ParadeMemberModel Member(int? avatarId)
	{
		return new ParadeMemberModel(new Data.ParadeMember { avatarId = avatarId });
	}

	[Fact]
	public void KnightsParadeListsTheMostCharmingFirstAndTheButlerLast()
	{
		var avatars = new List<AvatarModel> { Charming(1, 30), Charming(2, 50), Charming(3, 10) };
		// A Knight comparer with no receptions sorts by charm, 50, 30, 10, and puts the member
		// with no avatar last.
		var comparer = new ParadeMemberComparer(ParadeNobleType.Knight, new List<EvtParadeReception>(), avatars);
		var members = new List<ParadeMemberModel> { Member(null), Member(1), Member(2), Member(3) };

		members.Sort(comparer);
		Assert.Equal(new int?[] { 2, 1, 3, null }, members.Select(m => m.AvatarId));
		// Ascending reverses the whole order, so the member with no avatar moves to the front.
		comparer.CurrentOrder = ParadeMemberComparer.Order.Ascending;
		members.Sort(comparer);
		Assert.Equal(new int?[] { null, 3, 1, 2 }, members.Select(m => m.AvatarId));
	}

	static EvtParadeReception.Requirement Bound(EvtParadeReception.Requirement.Factor factor, EvtParadeReception.Requirement.RelationalOperators op, int value)
	{
		return new EvtParadeReception.Requirement { factor = factor, relationalOperator = op, value = value };
	}

	[Fact]
	public void GuestsAptitudeIsTheShareOfTheAbilityRangeMetLessTwentyForEachYearOutsideTheAge()
	{
		var ge = EvtParadeReception.Requirement.RelationalOperators.GraterThanEqual;
		var lt = EvtParadeReception.Requirement.RelationalOperators.LessThan;
		var reception = new EvtParadeReception { requirements = new List<EvtParadeReception.Requirement> {
			Bound(EvtParadeReception.Requirement.Factor.Charm, ge, 40), Bound(EvtParadeReception.Requirement.Factor.Charm, lt, 80),
			Bound(EvtParadeReception.Requirement.Factor.Age, ge, 20),
		} };
		var guest = new AvatarModel { fixedAge = 25 };

		guest.ability.charm = 50;
		// Charm 50 lies inside [40, 80) and age 25 is past 20, so every bound is met and the value
		// is 100.
		Assert.Equal(100, reception.AptitudeValue(guest));
		Assert.Equal(11, reception.AptitudeScore(guest));
		guest.ability.charm = 30;
		// Charm 30 against the lower bound 40 meets 30/40 of it, which gives 75.
		Assert.Equal(75, reception.AptitudeValue(guest));
		guest.ability.charm = 100;
		Assert.Equal(79, reception.AptitudeValue(guest));
		guest.fixedAge = 18;
		// Age 18 is two years under 20. At 20 a year that takes 40 off the 79, leaving 39.
		Assert.Equal(39, reception.AptitudeValue(guest));
		// A value of 39 still grades as Good.
		Assert.Equal(EvtParadeReception.AptitudeGrade.Good, reception.GetAptitudeGrade(guest));
	}

	[Fact]
	public void ParadeStartsOnlyWithEveryMandatorySeatFilledAndEndsNoLaterThanTheEvent()
	{
		GameHarness.LoadGame();
		var members = new List<Data.ParadeMember> {
			new Data.ParadeMember { id = 1, avatarId = 1, ordinality = ParadeMemberModel.Ordinality.Mandatory },
			new Data.ParadeMember { id = 2, avatarId = 2, ordinality = ParadeMemberModel.Ordinality.Optional },
		};
		// Only one of the two mandatory seats is filled, so the parade cannot start, and a parade
		// that has not started has 0 seconds left.
		var parade = new ParadeModel(new Data.Parade { maxMandatoryAvatarCount = 2, members = members });
		Assert.False(parade.CanStart);
		Assert.Equal(0, parade.SecondsUntilEnd);

		members.Add(new Data.ParadeMember { id = 3, avatarId = 3, ordinality = ParadeMemberModel.Ordinality.Mandatory });
		// Update gives the same model new data, and the second mandatory member now lets it start.
		parade.Update(new Data.Parade { maxMandatoryAvatarCount = 2, members = members });
		Assert.True(parade.CanStart);

		// Once started, the parade cannot start again. Its end, set a day past the event's end, is
		// clamped to the event's end, and the seconds left fall between 1 and the event's
		// remaining time.
		parade.Update(new Data.Parade { maxMandatoryAvatarCount = 2, members = members, startedAt = GameTime.Now, endAt = EvtParade.Current.endAt.AddDays(1) });
		Assert.False(parade.CanStart);
		Assert.Equal(EvtParade.Current.endAt, parade.EndAt);
		Assert.InRange(parade.SecondsUntilEnd, 1, (int)(EvtParade.Current.endAt - GameTime.Now).TotalSeconds);
	}

	[Fact]
	public void BalloonTripsLeftCountTheOneInFlightAndARestartedDayGivesAllBack()
	{
		GameHarness.LoadGame();
		// Three trips a day.
		var balloon = new BalloonModel { shippingCount = 1, shipping = true, createdAt = GameTime.Now };
		// With one trip made and one in flight, counting the flight leaves 3 − 1 − 1 = 1.
		Assert.Equal(1, balloon.GetRemainShipCount(true));
		Assert.True(balloon.IsOld);

		// Two trips made end the shipping, and the balloon is no longer IsOld.
		balloon.shippingCount = 2;
		Assert.True(balloon.IsShippingEnd);
		Assert.False(balloon.IsOld);

		// Created one second before today began: with true all 3 trips come back, while false is
		// expected to give 0.
		balloon.createdAt = GameTimeHelper.BeginningOfDay(0).AddSeconds(-1);
		Assert.Equal(3, balloon.GetRemainShipCount(true));
		Assert.Equal(0, balloon.GetRemainShipCount(false));
		Assert.True(balloon.IsOld);
	}

	[Fact]
	public void CargoAnotherHasPackedTakesTheirNameHelpAndPointsFromTheConflict()
	{
		GameHarness.LoadGame();
		var cargo = new BalloonCargoModel { id = 6001, balloonId = 1, mstProductId = 1, amount = 2 };
		BalloonCargoModel.Conflict? conflict = null;
		var packed = false;

		// The test expects this pack to come back as a conflict, so the failure callback runs and
		// the success callback never does.
		cargo.Pack(true, _ => packed = true, c => conflict = c);
		GameHarness.RunUntil(() => conflict != null || packed);

		Assert.False(packed);
		// Even the conflict marks the cargo packed and helped, and it takes the packer's name and
		// 7 reward points from the conflict.
		Assert.True(cargo.IsPacked && cargo.IsHelped);
		Assert.Equal("Hollis", cargo.PackedUserName);
		Assert.Equal(7, cargo.RewardPoint);
	}

	[Fact]
	public void BusinessRewardsAreTheAveragesTimesTheMembersSentAndTodaysStartsAreCounted()
	{
		GameHarness.LoadGame();
		var business = new BusinessModel { id = 1, state = BusinessModel.State.Ready, startCount = 1, createdAt = GameTime.Now };
		business.avgReward = new BusinessModel.Point { avgMoney = 100, avgExpPoint = 5 };
		business.businessRequests.Add(new BusinessRequestModel { id = 1 });
		business.friendBusinessRequests.Add(new BusinessRequestModel { id = 2 });
		// With no member assigned, the rewards are 0 and the business cannot be dispatched.
		Assert.Equal(0, business.Rewards.avgMoney);
		Assert.False(business.IsDispatchable);

		business.businessRequests[0].Avatar = new AvatarModel { id = 1 };
		business.friendBusinessRequests[0].Avatar = new AvatarModel { id = 9 };
		// Once both requests, the own one and the friend's, have an avatar, the rewards are the
		// averages times two: 100 × 2 = 200 money and 5 × 2 = 10 experience.
		Assert.True(business.IsDispatchable);
		Assert.Equal(200, business.Rewards.avgMoney);
		Assert.Equal(10, business.Rewards.avgExpPoint);
		// Three starts a day: one made, and the one now ready still to come.
		Assert.Equal(3, business.RemainStartCount);
		// Once dispatched, the ready start is no longer counted as still to come, which leaves 2.
		business.state = BusinessModel.State.Dispatched;
		Assert.Equal(2, business.RemainStartCount);
	}

	static EvtBusiness.EvtBusinessRequest.Condition Condition(EvtBusiness.EvtBusinessRequest.Condition.Requirement requirement, EvtBusiness.EvtBusinessRequest.Condition.Sign sign, int value)
	{
		return new EvtBusiness.EvtBusinessRequest.Condition { requirement = requirement, sign = sign, value = value, star = 1 };
	}

	[Fact]
	public void RequestFitAveragesTheAbilityScoresLessTwentyPerMissingSkillLevelAndIsNeverBelowOne()
	{
		GameHarness.LoadGame();
		var upper = EvtBusiness.EvtBusinessRequest.Condition.Sign.Upper;
		var lower = EvtBusiness.EvtBusinessRequest.Condition.Sign.Lower;
		// Adds request 6001 to the loaded master data, where the BusinessRequestModel below looks
		// it up by mstBusinessRequestId.
		Game.Evt.business.requests.Add(new EvtBusiness.EvtBusinessRequest { id = 6001, conditions = new List<EvtBusiness.EvtBusinessRequest.Condition> {
			Condition(EvtBusiness.EvtBusinessRequest.Condition.Requirement.Vitality, upper, 60),
			Condition(EvtBusiness.EvtBusinessRequest.Condition.Requirement.Charm, lower, 30),
			Condition(EvtBusiness.EvtBusinessRequest.Condition.Requirement.Farming, upper, 5),
			Condition(EvtBusiness.EvtBusinessRequest.Condition.Requirement.Age, upper, 20),
		} });
		var request = new BusinessRequestModel { mstBusinessRequestId = 6001, star = 1 };
		var worker = new AvatarModel { fixedAge = 25 };
		worker.ability.vitality = 45;
		worker.ability.charm = 40;
		worker.skill.FarmingLevel = 3;

		// Vitality 45 of 60 scores 75, charm 40 against "under 30" 29/40 = 72; their mean 73, less 2 levels missing.
		Assert.Equal(73 - 40, request.GetAvatarReasonable(worker));
		worker.skill.FarmingLevel = 0;
		// Five missing levels cost 100, which pushes the score below zero, and it is floored at 1.
		Assert.Equal(1, request.GetAvatarReasonable(worker));
		// Two years short of 20 cost 20 each, as two missing levels do.
		worker.skill.FarmingLevel = 5;
		worker.fixedAge = 18;
		Assert.Equal(73 - 40, request.GetAvatarReasonable(worker));
	}
}
