/// <summary>
/// 姫の注文機能の報酬モデル
/// </summary>
public class PrincessOrderRewardModel
{
    Data.PrincessOrderReward data;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public PrincessOrderRewardModel(Data.PrincessOrderReward data)
    {
        this.data = data;
    }

    /// <summary>
    /// 報酬で得たランクポイント
    /// </summary>
    public int RankPoint {
        get { return data.rankPoint; }
    }
    /// <summary>
    /// 機嫌度(倍率ではなく%で帰ってきている)
    /// </summary>
    public int Enjoyment {
        get { return data.enjoyment; }
    }
}
