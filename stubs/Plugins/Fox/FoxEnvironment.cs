// Stands in for the F.O.X ad-tracking SDK's environment setting (the game's FoxHelper calls nothing else).
public enum FoxEnvironment
{
	Production,
	PRODUCTION = Production,
}
