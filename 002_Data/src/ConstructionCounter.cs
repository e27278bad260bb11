/*
 * Prices a facility build in crystals from the work that its builders have not yet done.
 */
using Model;
using System.Collections.Generic;

public class ConstructionCounter : RemainingCounter
{
	List<FacilityModel.Builder> builderList;
	MstFacilityConstruction mstConstruction;

	public ConstructionCounter(List<FacilityModel.Builder> builderList, MstFacilityConstruction mstConstruction) {
		this.builderList = builderList;
		this.mstConstruction = mstConstruction;
	}

	public override int CalculateAmountOfCrystal()
	{
		double doneWork = 0;

		foreach (var builder in builderList) {
			var now = GameTime.Now;
		
			// 計算されていなかったらもう最大値と判断する
			var oneCycleTime = (double)Game.Config.GameYear * 4;
			// Each builder counts velocity × elapsed seconds, capped at one cycle of GameYear × 4
			// seconds. With GameYear 100 and velocity 2, a builder 500 s in counts 800 work, and
			// one 100 s in counts 200.
			if (now > builder.startAt.AddSeconds ((double)(Game.Config.GameYear * 4) )) {
				doneWork += oneCycleTime * builder.velocity;
			} else {
				var past = (now - builder.startAt).TotalSeconds;
				doneWork += builder.velocity * past;
			}
		}

		int leftWork = mstConstruction.WorkLoad - (int)doneWork;
		int reduceTime = CrystalCalculator.BuildReduceTime(leftWork, mstConstruction.WorkLoad, mstConstruction.CrystalMultiplier);
		// A negative reduction is returned as 0, so the cost never drops below zero crystals.
		if (reduceTime < 0) reduceTime = 0;

		return reduceTime;
	}
}
