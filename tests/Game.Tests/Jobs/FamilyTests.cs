using System.Linq;
using Xunit;

/// <summary>
/// Job 44, the family tree: its couples built from the server's records, generation by generation.
/// </summary>
public class FamilyTests
{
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
