/*
 * Runs one chunked load of four parts through its states: two tracked parts move halfway, then
 * finish, then two empty parts are added. Each part weighs a quarter, so halfway through two parts
 * reads 2 × 0.5 × 0.25 = 0.25. The load counts as done only after the empty parts, which count as
 * finished, fill the last two places.
 */
using System.Collections.Generic;
using Xunit;

/// <summary>Rules of the loading progress (ChunkedProgresses, DownloadProgresses, CompoundProgress) that the start-up and town loads wait on.</summary>
public class InfrastructureProgressTests
{
	[Fact]
	public void ALoadIsDoneOnlyWhenEveryOneOfItsPartsIsDone_EachPartAnEqualShareOfTheBar()
	{
		var load = new ChunkedProgresses(4);
		var images = new DownloadProgresses(new List<string> { "Icons/Item", "Icons/Shop" });
		var steps = new CompoundProgress(2, new[] { "Visit", "NeighborShow" });
		load.Add(images, "images");
		load.Add(steps, "steps");

		images.Update("Icons/Item", 1f);
		steps.Increment("Visit");
		var halfOfTwoParts = load.Loaded;
		var bothHalfway = images.IsLoading && steps.IsLoading;
		images.Update("Icons/Shop", 1f);
		steps.Increment("NeighborShow");
		var twoOfFourPartsDone = load.IsDone;
		load.Add(DownloadProgresses.Empty, "sounds");
		load.Add(CompoundProgress.Empty, "dummy");

		Assert.Equal(0.25f, halfOfTwoParts, 3);
		Assert.True(bothHalfway);
		Assert.True(images.IsDone && steps.IsDone);
		Assert.False(twoOfFourPartsDone);
		Assert.True(load.IsDone);
	}
}
