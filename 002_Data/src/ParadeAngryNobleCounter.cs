/// <summary>
/// Prices the remaining angry-noble parade time in crystals through CrystalCalculator.
/// </summary>
public class ParadeAngryNobleCounter : RemainingCounter
{
    public ParadeAngryNobleCounter()
    {
    }

    public override int CalculateAmountOfCrystal()
    {
        return CrystalCalculator.ReduceParadeNobleAngryTime(RemainSeconds);
    }
}
