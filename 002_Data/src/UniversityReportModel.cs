// 大学のレポート用モデル
public class UniversityReportModel
{
  /// <summary>
  /// Values run from best (0) to lowest (3); PresumeReceiveReportGrade picks one from a rank.
  /// </summary>
  public enum Grade
  {
    Excellent    = 0,
    Good         = 1,
    Satisfactory = 2,
    Passing      = 3,
  }

  public int    avatarId;

  public int    beforeVitality;
  public int    afterVitality;
  public int    beforeIntelligence;
  public int    afterIntelligence;
  public int    beforeCharm;
  public int    afterCharm;
  public int    rankPoint;
  public Grade  grade;
  public bool costumePatternPresented;


  public UniversityReportModel()
  {
  }

  /// <summary>
  /// Each ChangeOf property is after minus before, so a drop is negative: 40 to 35 gives -5.
  /// </summary>
  public int ChangeOfVaitality
  {
    get { return afterVitality - beforeVitality; }
  }

  public int ChangeOfIntelligence
  {
    get { return afterIntelligence - beforeIntelligence; }
  }

  public int ChangeOfCharm
  {
    get { return afterCharm - beforeCharm; }
  }
}
