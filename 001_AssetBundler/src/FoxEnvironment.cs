/// <summary>
/// Environment the F.O.X ad-tracking reports go to.
/// </summary>
public enum FoxEnvironment
{
	Production,
}
