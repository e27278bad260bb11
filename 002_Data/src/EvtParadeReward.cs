/*
 * Reward tier of a parade event. The category says which summary figure it is measured against,
 * and the nullable fields carry the payout and the threshold that apply to that category.
 */
using Model;

public class EvtParadeReward
{
    public int id;
    public int evtParadeId;
    public int? mstItemId;
    public int? money;
    public int? crystal;
    public int? mstDecorationFacilityId;
    public int? amount;
    public Category category;
    public int? totalPoint;
    public int? nobleFinishedCount;
    public int? rankingLower;
    public int? rankingUpper;

    public enum Category : int
    {
        TotalPoint,
        NobleFinishedCount,
        // NOTE : EvtParadeModelの中で処理するのでここでは未使用
        TotalPointRanking,
        AverageTimeRanking
    }

    /// <summary>
    /// Only TotalPoint and NobleFinishedCount are checked here, and their threshold fields must
    /// hold a value. Reading .Value on an empty nullable throws. The ranking categories always
    /// return false.
    /// </summary>
    public bool CanReceive(ParadeSummaryModel summary)
    {
        switch (category)
        {
        case Category.TotalPoint:
            return summary.TotalPoint >= totalPoint.Value;
        case Category.NobleFinishedCount:
            return summary.NobleFinishedCount >= nobleFinishedCount.Value;
        }
        return false;
    }
}
