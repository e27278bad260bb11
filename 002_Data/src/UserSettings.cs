/// <summary>
/// Container for ranking count, finish-time forecast and new-ranking fields.
/// </summary>
public class UserSettings
{
    public int friendRankingsTotalCount; // フレンドランキングの総人数。
    public GameTime forecastRankingFinishTime; // ランキングイベントの集計終了予測時間
    public bool existNewRanking; // 順位が集計済みで、まだ未確認のランキングが存在するか
}
