using UnityEngine;
using UniLinq;

/// <summary>
/// 交易船の状態の差分情報値
/// </summary>
public class TradeShipStatusDiffModel
{
    private Data.TradeShipStatusDiff data;

    public TradeShipStatusDiffModel( Data.TradeShipStatusDiff data )
    {
        this.data = data;
    }

    /// <summary>
    /// 燃料値の変化
    /// </summary>
    public int Fuel { get { return data.fuel; } }

    /// <summary>
    /// 耐久値の変化
    /// </summary>
    public int Durability { get { return data.durability; } }

    /// <summary>
    /// 航海成功状態
    /// </summary>
    public bool IsSuccess { get { return data.isSuccess; } }
    /// <summary>
    /// Change in money for the event.
    /// </summary>
    public int Money { get { return data.money; } }
}
