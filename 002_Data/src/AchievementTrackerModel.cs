/*
 * Holds one achievement's progress: the master id, the accumulated amount and the current grade.
 * The master record is fetched by id on first access and then cached. Every grade lookup is
 * clamped into MinGrade..MaxGrade. So once ReceiveReward pushes grade past MaxGrade,
 * IsAllCollected is true, while IsAchieved and CurrentMstGrade keep reading grade 5.
 */
using Model;
using UnityEngine;
using UniPromise;
using UniRx;

public class AchievementTrackerModel
{
    public static readonly int MinGrade = 1;
    public static readonly int MaxGrade = 5;

    public int mstAchievementId;
    public int grade;
    public int amount;

    public int Amount { get { return amount; } }

    private MstAchievement mst;

    public string TitleText {
        get {
            return Mst.Title;
        }
    }

    public string DescriptionText
    {
        get
        {
            // The master's description is used as a format string, and the current grade's
            // required amount fills its first slot.
            return string.Format(Mst.Description, CurrentMstGrade.RequiredAmount);
        }
    }

    public MstAchievementGrade CurrentMstGrade
    {
        get
        {
            return Mst.FindByGrade(Mathf.Clamp(grade, MinGrade, MaxGrade));
        }
    }

    public bool IsAllCollected
    {
        get
        {
            return grade > MaxGrade;
        }
    }

    public bool IsAchieved
    {
        get
        {
            return CheckAchievedByGrade(grade);
        }
    }

    public MstAchievement Mst
    {
        get
        {
            if (mst == null)
            {
                mst = Game.Mst.Achievements.FetchById(mstAchievementId);
            }
            return mst;
        }
    }

    public void CountUp(int amount = 1)
    {
        this.amount += amount;
    }

    public bool CheckAchievedByGrade(int grade)
    {
        var safeGrade = Mathf.Clamp(grade, MinGrade, MaxGrade);
        return this.amount >= Mst.FindByGrade(safeGrade).RequiredAmount;
    }

    public Promise<Unit> ReceiveReward()
    {
        // The grade advances locally before the API call is made, whatever that call's outcome.
        grade++;
        return Api.AchievementApi.ReceiveReward(Mst);
    }
}
