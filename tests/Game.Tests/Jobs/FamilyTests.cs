using System.Linq;
using Xunit;

/// <summary>
/// Jobs of the family: members, clothes, proposals and marriage, children, school, and the family scenes.
/// </summary>
public class FamilyTests
{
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
	public void HeadRetiresAnHeirInheritsAndAChildIsAdopted()
	{
		GameHarness.LoadGame();
		var head = Game.User.Avatars.FamilyHead;
		Assert.True(head.CanRetire);

		var retirePoints = GameHarness.Await(head.Retire());
		var heir = Game.User.Avatars.CollectInheritable().First(a => a.id == 301);
		var inheritPoints = GameHarness.Await(heir.Inherit());
		var candidates = GameHarness.Await(Api.AvatarAdoptableApi.Candidates());
		var adopted = GameHarness.Await(Game.User.AdoptAvatar(candidates.First()));

		Assert.True(retirePoints > 0 && inheritPoints > 0);
		Assert.Equal(AvatarModel.Origin.Adopted, adopted.origin);
		Assert.True(Game.User.LastAdoptedAt > GameTime.Now.AddSeconds(-60));
	}

	[Fact]
	public void ChildPlaysAtTheNurseryATutorReportsAndPraiseIsRewarded()
	{
		GameHarness.LoadGame();
		var cedric = Game.User.Avatars.FindByID(3);
		var student = new NurseryFacilityStudentModel();

		GameHarness.Await(student.Play(cedric));
		var tutor = GameHarness.Await(TutorModel.Create(1, Model.MstTutor.Categories.Intelligence));
		var reports = GameHarness.Await(tutor.Leave());
		GameHarness.Await(reports.First().Receive());
		var praise = GameHarness.Await(NurseryPraiseSummaryModel.Index(false, 1));
		var reward = GameHarness.Await(NurseryPraiseSummaryModel.ReceiveReward(praise.SummaryIds));

		Assert.Equal(cedric.id, student.avatarId);
		Assert.True(student.returnAt > GameTime.Now);
		Assert.Equal(cedric.id, reports.First().avatarId);
		Assert.Equal(praise.Entries.First().ExpPoint, reward.ExpPoint);
	}

	[Fact]
	public void ChildAttendsSchoolAndAnAdultPassesUniversity()
	{
		GameHarness.LoadGame();
		var cedric = Game.User.Avatars.FindByID(3);
		var daphne = Game.User.Avatars.FindByID(301);
		// This term of the town's university, as the boot lists it.
		var university = new UniversityModel { id = 301, mstUniversityId = 301 };

		var student = GameHarness.Await(SchoolFacilityStudentModel.Attend(cedric, Game.Mst.SkillCurriculums.First()));
		GameHarness.Await(student.Graduate());
		var entry = GameHarness.Await(university.Entry(daphne));
		var result = GameHarness.Await(entry.Confirm());
		// The judgement hands the degree to the avatar that passed.
		daphne.universityDegree = result.universityDegree;
		var report = GameHarness.Await(university.Receive(daphne));

		Assert.Equal(cedric.id, student.avatarId);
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
