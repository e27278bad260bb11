using System.Linq;
using Xunit;

/// <summary>
/// Jobs of the family: members, clothes, proposals and marriage, children, school, and the family scenes.
/// </summary>
public class FamilyTests
{
	[Fact]
	public void MemberChangesIntoStockedClothesAndDonatesSome()
	{
		GameHarness.LoadGame();
		var avatar = Game.User.Avatars.FindByID(1);
		var costumes = Game.User.Costumes;
		var worn = avatar.costume.Mst;
		var workClothes = Game.Mst.Costumes.FetchById(3);
		var plain = Game.Mst.CostumeColors.FetchById(1);

		GameHarness.Await(costumes.Reload());
		GameHarness.Await(costumes.ChangeCostume(avatar, workClothes, plain));
		var donation = GameHarness.Await(CostumeDonationModel.Donate(workClothes.Id, plain.Id, 1));

		Assert.Equal(1, costumes.AmountOfColor(workClothes, plain));
		Assert.Equal(2, costumes.AmountOfColor(worn, plain));
		Assert.NotNull(donation.id);
	}

	[Fact]
	public void HesitantProposalAskedAgainEndsInAWedding()
	{
		GameHarness.LoadGame();
		var proposal = Game.User.Proposals.Sent.Single(p => p.fromAvatarId == 301);
		Assert.True(proposal.Hesitant);

		Assert.True(GameHarness.Await(proposal.Retry(false)));
		GameHarness.Await(proposal.Wedded());
	}

	[Fact]
	public void OfferIsAcceptedAndTheMarriageLinkIssued()
	{
		GameHarness.LoadGame();
		var daphne = Game.User.Avatars.FindByID(301);
		var offer = Game.User.Proposals.FindReceived(daphne);

		GameHarness.Await(offer.Accept());
		GameHarness.Await(Api.ProposalBlockUserApi.Block(offer.fromAvatar.user.id));
		GameHarness.Await(daphne.ToggleMarriageActivity());
		var url = GameHarness.Await(daphne.MarriageUrl());
		// Who opens the link looks the avatar up by the code at its end.
		var found = GameHarness.Await(Api.AvatarSearchApi.CodeSearch(url.Substring(url.LastIndexOf('/') + 1)));

		Assert.Equal(ProposalModel.State.Accepted, offer.state);
		Assert.True(daphne.marriageActivity);
		Assert.Equal(daphne.id, found.id);
	}

	[Fact]
	public void ButlerBringsAFianceAndExpandsTheHouse()
	{
		GameHarness.LoadGame();
		var daphne = Game.User.Avatars.FindByID(301);

		var candidates = GameHarness.Await(Api.AvatarFianceApi.Candidates(daphne));
		var spouse = GameHarness.Await(Api.AvatarFianceApi.Propose(candidates.First()));
		var option = Game.Config.HouseBonusExpansion.options.First();
		GameHarness.Await(Game.User.HouseBonusExpand(option.category, false));

		Assert.Equal(daphne.id, spouse.spouseId);
		Assert.True(Game.User.IsHouseExpanded);
	}

	[Fact]
	public void FriendBroughtOnScheduleMarriesTheMember()
	{
		GameHarness.LoadGame();
		var daphne = Game.User.Avatars.FindByID(301);
		// The schedule the boot brought for her, come due.
		var schedule = new NpcSpouseScheduleModel(new Data.NpcSpouseSchedule { id = 301, avatarId = 301, visibleAt = GameTime.Now });
		Game.User.NpcSpouseSchedules.Add(schedule);

		// The scheduler shows a schedule once it comes due and queues the next one the server gives.
		new UnityEngine.GameObject("NpcSpouseScheduler").AddComponent<NpcSpouseScheduler>();
		NpcSpouseScheduler.Activate();
		GameHarness.RunUntil(() => Game.User.NpcSpouseSchedules.Count == 2);
		var next = Game.User.NpcSpouseSchedules.Last();
		var candidates = GameHarness.Await(schedule.Candidates());
		var spouse = GameHarness.Await(schedule.Propose(candidates.First()));

		Assert.True(schedule.IsVisible && schedule.IsCompleted);
		Assert.Equal(daphne.id, next.AvatarId);
		Assert.Equal(daphne.id, spouse.spouseId);
	}

	[Fact]
	public void CoupleHasABaby()
	{
		GameHarness.LoadGame();
		var couple = Game.User.Avatars.CollectCouples().First(c => c.husband.id == 1);

		var price = GameHarness.Await(couple.wife.CheckCrystalsRequiredForImpregnate());
		var baby = GameHarness.Await(couple.wife.Impregnate(price));

		Assert.Equal(couple.husband.id, baby.fatherId);
		Assert.Equal(couple.wife.id, baby.motherId);
	}

	[Fact]
	public void AnAdultPassesUniversity()
	{
		GameHarness.LoadGame();
		var daphne = Game.User.Avatars.FindByID(301);
		// This term of the town's university, as the boot lists it.
		var university = new UniversityModel { id = 301, mstUniversityId = 301 };

		var entry = GameHarness.Await(university.Entry(daphne));
		var result = GameHarness.Await(entry.Confirm());
		// The judgement hands the degree to the avatar that passed.
		daphne.universityDegree = result.universityDegree;
		var report = GameHarness.Await(university.Receive(daphne));

		Assert.Contains(entry, university.entries);
		Assert.Equal(report.afterIntelligence, daphne.ability.intelligence);
		Assert.Equal(UniversityDegreeModel.State.Received, daphne.universityDegree.state);
	}

	[Fact]
	public void FamilyTreeIsBuiltFromTheServersRecords()
	{
		GameHarness.LoadGame();

		// FamilyTreeController's load routine: FamilyTree.Initialize builds the couples before laying them out.
		var tree = new PrimogenialCouple(GameHarness.Await(Api.FamilyTreeApi.Index(Game.User.Id)));
		new CoupleTreeBuilder().Build(tree);

		var founders = tree.Children.Single();
		Assert.Equal(1, founders.Generation);
		Assert.Equal(2, founders.Children.Count);
		Assert.All(founders.Children, c => Assert.Equal(2, c.Generation));
	}
}
