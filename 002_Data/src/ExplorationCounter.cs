/// <summary>
/// Prices the remaining exploration time in crystals, passing the member count fixed at
/// construction.
/// </summary>
public class ExplorationCounter : RemainingCounter
{
	int member;

	public ExplorationCounter(int member) {
		this.member = member;
	}

	public override int CalculateAmountOfCrystal()
	{
		return CrystalCalculator.ExploreReduceTime(RemainSeconds, member);
	}

}
