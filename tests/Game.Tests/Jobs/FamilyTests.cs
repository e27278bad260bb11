using System.Linq;
using Xunit;

/// <summary>
/// Jobs of the family: members, clothes, proposals and marriage, children, school, and the family scenes.
/// </summary>
public class FamilyTests
{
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
