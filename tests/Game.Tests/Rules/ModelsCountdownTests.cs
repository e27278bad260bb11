/*
 * Checks CrystalCalculator's prices directly, then two counters that measure time left against
 * GameTime.Now and price it with those formulas. RemainingCounter is driven by CheckComplete
 * calls. ConstructionCounter adds up the work of its builders.
 */
using System.Collections.Generic;
using Xunit;

/// <summary>
/// Rules of the countdowns the windows show and of the crystals that cut them short (jobs 21, 22, 26,
/// 67 and every timer's shorten button).
/// </summary>
public class ModelsCountdownTests
{
	[Fact]
	public void ShorteningCostsTheRootOfHalfTheMinutesLeftAndABusinessTheRootOfAllOfThem()
	{
		Assert.Equal(0, CrystalCalculator.ReduceTime(-5));
		// A begun minute counts whole: 61 s is two minutes.
		Assert.Equal(1, CrystalCalculator.ReduceTime(61));
		// The root is rounded up. 4 min halves to 2, root 1.41, so the cost is 2. 16 min halves to
		// 8, root 2.83, so 3.
		Assert.Equal(2, CrystalCalculator.ReduceTime(4 * 60));
		Assert.Equal(3, CrystalCalculator.ReduceTime(16 * 60));
		Assert.Equal(4, CrystalCalculator.ReduceTime(25 * 60));
		// The business cost takes the root of all the minutes: 16 gives 4 and 25 gives 5.
		Assert.Equal(4, CrystalCalculator.ReduceBusinessTime(16 * 60));
		Assert.Equal(5, CrystalCalculator.ReduceBusinessTime(25 * 60));
	}

	[Fact]
	public void CountdownShowsTheShareElapsedAndCompletesOnce()
	{
		GameHarness.Start();
		var counter = new RemainingCounter();
		var progressed = 0;
		var completed = 0;
		counter.OnProgress = () => progressed++;
		counter.OnCompleted = () => completed++;

		// Started 60 s ago and ending in 240 s gives a total of 300 and an elapsed share of 60/300
		// = 0.2.
		counter.Initialize(GameTime.Now.AddSeconds(-60), GameTime.Now.AddSeconds(240));
		Assert.Equal(300, counter.TotalSeconds);
		Assert.InRange(counter.RemainSeconds, 238, 240);
		Assert.InRange(counter.ProgressRate(), 0.199f, 0.21f);
		Assert.Equal(CrystalCalculator.ReduceTime(counter.RemainSeconds), counter.CalculateAmountOfCrystal());
		// A check while time is still left fires OnProgress once.
		counter.CheckComplete();
		Assert.Equal(1, progressed);

		counter.Initialize(GameTime.Now.AddSeconds(-1), 300);
		counter.CheckComplete();
		// The second check finds the counter already complete and does not fire OnCompleted again.
		counter.CheckComplete();
		Assert.Equal(1, completed);
		Assert.True(counter.IsCompleted());
	}

	[Fact]
	public void ShorteningABuildCostsTheShareOfWorkLeftTimesTheFacilitysMultiplierAndNothingOnceDone()
	{
		GameHarness.LoadGame();
		var construction = new Model.MstFacilityConstruction(new Data.MstFacilityConstruction { mstFacilityId = 112, workLoad = 600, crystalMultiplier = 10 });
		var start = GameTime.Now.AddSeconds(-150);
		var builders = new List<FacilityModel.Builder> {
			new FacilityModel.Builder { startAt = start, endAt = start.AddSeconds(Game.Config.GameYear * 4), velocity = 2 },
		};
		// The counter keeps the builders list itself, so the builder added below changes its
		// result.
		var counter = new ConstructionCounter(builders, construction);

		// 300 of the 600 done.
		Assert.Equal(5, counter.CalculateAmountOfCrystal());
		// One who worked a full four game years at 0.001 a second adds 345.6.
		var veteran = GameTime.Now.AddSeconds(-Game.Config.GameYear * 5);
		builders.Add(new FacilityModel.Builder { startAt = veteran, endAt = veteran.AddSeconds(Game.Config.GameYear * 4), velocity = 0.001 });
		// 300 + 345.6 exceeds the workload of 600, so no work is left and the cost is 0.
		Assert.Equal(0, counter.CalculateAmountOfCrystal());
	}
}
