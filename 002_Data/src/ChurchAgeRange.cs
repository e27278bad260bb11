/// <summary>
/// A min and max age pair; both ends are inclusive as the labels show them.
/// </summary>
public struct ChurchAgeRange
{
	public int min;

	public int max;

	public ChurchAgeRange(int minimum, int maximum)
	{
		min = minimum;
		max = maximum;
	}
}
