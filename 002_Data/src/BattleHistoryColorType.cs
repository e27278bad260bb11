/// <summary>
/// Text colour of a line of a voyage battle history.
/// </summary>
public enum BattleHistoryColorType
{
	Default,
	MyShip,
	EnemyShip,
}
