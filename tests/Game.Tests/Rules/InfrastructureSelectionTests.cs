/*
 * Checks the two selection holders and the one-shot flag by direct calls. Picking b, a, b keeps
 * [b, a], because a repeated pick keeps its first position, and unselecting b then leaves [a]. A
 * single selector keeps only its latest pick. The flag returns its set value to the first
 * GetAndReset and its default to every call after that.
 */
using Xunit;

/// <summary>Rules of the pickers the trade and matching views keep their choices in (MultiSelector, SingleSelector, AutoResetting).</summary>
public class InfrastructureSelectionTests
{
	[Fact]
	public void AMultiSelectionKeepsEachPickOnceInOrder_ASingleSelectionOnlyTheLast()
	{
		var containers = new MultiSelector<string>();
		containers.Select("b");
		containers.Select("a");
		containers.Select("b");
		var picked = containers.Selecteds.ToArray();
		containers.Unselect("b");
		var product = new SingleSelector<string>();
		product.Select("wheat");
		product.Select("cotton");

		Assert.Equal(new[] { "b", "a" }, picked);
		Assert.Equal(new[] { "a" }, containers.Selecteds);
		Assert.True(product.IsSelected("cotton"));
		Assert.False(product.IsSelected("wheat"));
	}

	[Fact]
	public void AFlagSetOnceIsReadOnceThenBackToItsDefault()
	{
		var matchFound = new AutoResetting<bool>(false);

		matchFound.Set(true);

		Assert.True(matchFound.GetAndReset());
		Assert.False(matchFound.GetAndReset());
	}
}
