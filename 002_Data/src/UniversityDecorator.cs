/*
 * Maps a report grade to its localized label, and returns null for any grade outside the four
 * handled cases.
 */
using UnityEngine;

public class UniversityDecorator
{
    public UniversityDecorator()
    {
    }

    /// <summary>
    /// Each case looks up a University.Report key named after the grade.
    /// </summary>
    public static string GradeToString(UniversityReportModel.Grade grade)
    {
        switch(grade)
        {
            case UniversityReportModel.Grade.Excellent:
                return Localization.Get ("University.Report.Excellent");

            case UniversityReportModel.Grade.Good:
                return Localization.Get ("University.Report.Good");

            case UniversityReportModel.Grade.Satisfactory:
                return Localization.Get ("University.Report.Satisfactory");

            case UniversityReportModel.Grade.Passing:
                return Localization.Get ("University.Report.Passing");
        }

        return null;
    }
}
