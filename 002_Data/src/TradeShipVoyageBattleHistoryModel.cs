/*
 * Read-only view of one battle history line from a voyage event. It gives the turn, the acting and
 * supporting avatar names, the text colour, and optional effect and durability values.
 */
using Model;

/// <summary>
/// 交易船航海の戦闘履歴のモデル
/// </summary>
public class TradeShipVoyageBattleHistoryModel : IIdentifiedModel
{
    private Data.TradeShipVoyageBattleHistory data;

    public TradeShipVoyageBattleHistoryModel( Data.TradeShipVoyageBattleHistory data )
    {
        this.data = data;
    }

    public int Id { get { return data.id; } }
    public int TradeShipVoyageEventId { get { return data.tradeShipVoyageEventId; } }
    public BattleHistoryActionCategory ActionCategory { get { return data.actionCategory; } }
    public BattleHistoryColorType TextColorType { get { return data.textColorType; } }
    public int Turn { get { return data.turn; } }
    public string ActionAvatarName { get { return data.actionAvatarName; } }
    public string SupportAvatarName { get { return data.supportAvatarName; } }
    public int? EffectiveValue { get { return data.effectiveValue; } }
    public int? MyshipDurability { get { return data.myshipDurability; } }
    public int? EnemyDurability { get { return data.enemyDurability; } }

    /// <summary>
    /// Support is inferred from a non-null support avatar name.
    /// </summary>
    public bool IsSupport { get { return ( data.supportAvatarName != null ); } }
    public bool IsCritical { get { return data.critical; } }
    /// <summary>
    /// Always false; no record field is read.
    /// </summary>
    public bool HasWeapon { get { return false; } }
    /// <summary>
    /// An effect counts whenever effectiveValue has a value, including zero.
    /// </summary>
    public bool IsEffective { get { return ( data.effectiveValue.HasValue ); } }
}
