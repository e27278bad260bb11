/// <summary>
/// Integer helpers called as extension methods.
/// </summary>
public static class IntExtension
{
	/// <summary>
	/// True when the value is greater than zero; zero is not positive.
	/// </summary>
	public static bool IsPositive(this int value)
	{
		return value > 0;
	}
}
