/// <summary>
/// Prices the remaining business time in crystals from RemainSeconds through CrystalCalculator.
/// </summary>
public class BusinessCounter : RemainingCounter
{
    public override int CalculateAmountOfCrystal()
    {
        return CrystalCalculator.ReduceBusinessTime(RemainSeconds);
    }
}
