/*
 * Keeps one progress tracker per achievement master record and creates trackers only when a master
 * is first looked up. Achieve resolves a master from a category and an optional target id, counts
 * that master's tracker up, and reports whether the increase reached a grade. A new tracker starts
 * at the lowest grade number the master returns, or at MinGrade when it returns none.
 */
using System.Collections.Generic;
using Model;

public class AchievementTrackerCollection : List<AchievementTrackerModel>
{
    public void CreateAll(List<MstAchievement> msts)
    {
        msts.ForEach(mst => FindOrCreate(mst));
    }

    public AchievementTrackerModel FindOrCreate(MstAchievement mstAchievement)
    {
        var tracker = Find(t => t.mstAchievementId == mstAchievement.Id);
        if (tracker == null)
        {
            tracker = new AchievementTrackerModel();
            tracker.mstAchievementId = mstAchievement.Id;
            var minMst = mstAchievement.MinByGrade();
            if (minMst != null) {
                tracker.grade = minMst.Number;
            } else {
                tracker.grade = AchievementTrackerModel.MinGrade;
            }
            Add(tracker);
        }
        return tracker;
    }

    public bool Achieve(MstAchievement.Categories category, int amount = 1, int? targetId = null)
    {
        var mst = MstAchievement.FindByCategoryAndTargetId(category, targetId);
        if (mst == null)
            return false;

        var tracker = FindOrCreate(mst);
        int beforeAmount = tracker.Amount;
        tracker.CountUp(amount);

        // Both the amount before the increase and the amount after it are passed, so the master
        // can judge whether this one step crossed a grade.
        return mst.IsAchievedGradeExist(beforeAmount, tracker.Amount);
    }

    public bool ExistsAchieved()
    {
        // True when some tracker has met its current grade's requirement while its grade is still
        // no higher than MaxGrade.
        return Exists(tracker => tracker.IsAchieved && !tracker.IsAllCollected);
    }
}
