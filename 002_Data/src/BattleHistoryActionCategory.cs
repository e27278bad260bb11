/// <summary>
/// What a line of a voyage battle history reports.
/// </summary>
public enum BattleHistoryActionCategory
{
	NormalAttack,
	ShipRecover,
	TurnDetail,
}
