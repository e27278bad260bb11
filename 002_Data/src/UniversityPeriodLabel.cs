/*
 * Serializable pair of labels showing the phase of the latest university. While entries are open,
 * it shows the recruiting title with the hours of entryStartAt and entryEndAt. Otherwise it shows
 * the grading title with the hours of entryEndAt and enrollAt. With no university, both labels are
 * blank.
 */
using System;
using UnityEngine;

[Serializable]
public struct UniversityPeriodLabel
{
    [SerializeField]
    private UILabel titleLabel;

    [SerializeField]
    private UILabel periodLabel;

    public void ShowCurrentPeriod()
    {
        var university = IngameController.Instance.Universities.LastUniversity;
        if (university == null) {
            titleLabel.text = string.Empty;
            periodLabel.text = string.Empty;
            return;
        }
        bool canEntry = university.CanEntry;
        if (canEntry) {
            titleLabel.text = Localization.Format("University.Period.Title.Recruiting");
            // Only the hour part is shown, so 9:30 appears as 9.
            periodLabel.text = Localization.Format("SelectUniversityView.Period",
                                university.entryStartAt.Hour.ToString(),
                                university.entryEndAt.Hour.ToString());
        } else {
            titleLabel.text = Localization.Format("University.Period.Title.Grading");
            periodLabel.text = Localization.Format("SelectUniversityView.Period",
                                university.entryEndAt.Hour.ToString(),
                                university.enrollAt.Hour.ToString());
        }
    }
}
