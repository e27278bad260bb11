/*
 * Holds one university term: its schedule times, counts and the entries of avatars in it. Full and
 * partial updates copy server data into the existing object and merge entries by id, so other
 * holders of these objects see the changes. Local entry adds and removes adjust entryCount and set
 * IsDirty until the next server update. Concentration is worked out from each entry's last value
 * and decay rate, and report grades are estimated from rank against the enrolled count.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UniPromise;
using Model;

public class UniversityModel : BaseModel
{
  public int mstUniversityId;
  public int annualNumber;
  public GameTime entryStartAt;
  public GameTime entryEndAt;
  public GameTime graduateAt;
  public GameTime enrollAt;
  public GameTime? batchEndedAt;
  public int  entryCount;
  public int  enrolledCount;

  /// <summary>
  /// Starts empty so lookups and merges work before any server data arrives.
  /// </summary>
  public List<UniversityEntryModel> entries = new List<UniversityEntryModel>();

  Model.MstUniversity mstUniversity;

  public UniversityModel()
  {
  }

  /// <summary>
  /// Set by local entry adds and removes; cleared by either Update overload or by the collection
  /// after a rank refresh.
  /// </summary>
  public bool IsDirty { get; private set; }

  public void ClearDirty(bool recursive)
  {
    if (recursive) {
      foreach (var entry in entries)
      {
        entry.ClearDirty();
      }
    }

    IsDirty = false;
  }

  /// <summary>
  /// Copies every scalar field, then merges entries by id: entries missing from the server are
  /// removed, existing ones are updated in place, and new instances from univ are added as they
  /// are. Only this object's flag is cleared; entry flags are kept.
  /// </summary>
  public void Update(UniversityModel univ)
  {
    id               = univ.id;
    mstUniversityId  = univ.mstUniversityId;
    annualNumber     = univ.annualNumber;
    entryStartAt     = univ.entryStartAt;
    entryEndAt       = univ.entryEndAt;
    graduateAt       = univ.graduateAt;
    enrollAt         = univ.enrollAt;
    batchEndedAt     = univ.batchEndedAt;
    entryCount       = univ.entryCount;
    enrolledCount    = univ.enrolledCount;

    // 存在しないエントリーを削除
    entries.RemoveAll( o =>  univ.entries.Exists(n => n.id == o.id) == false );

    foreach (var entry in univ.entries)
    {
      var ss_entry = entries.Find(m => m.id == entry.id) as UniversityEntryModel;
      if (ss_entry != null) {
        ss_entry.Update(entry);
      } else {
        entries.Add(entry);
      }
    }

    mstUniversity = null;

    ClearDirty(recursive: false);
  }

  /// <summary>
  /// Applies only the entry count and the ranks of entries already present; rank ids with no
  /// matching entry are skipped, and a null list leaves the ranks as they were.
  /// </summary>
  public void Update(PartialUpdate update)
  {
    id = update.id;
    entryCount = update.count;

    if (update.entries != null)
    {
      foreach (var rank in update.entries)
      {
        var entry = entries.Find(e => e.id == rank.id);

        if (entry == null)
          continue;

        entry.UpdateRank(rank);
      }
    }

    ClearDirty(recursive: false);
  }

  public Model.MstUniversity MstUniversity {
    get {
      // Looks up the master data again on every access.
      mstUniversity = Game.Mst.Universities.FetchById(mstUniversityId);
      return mstUniversity;
    }
  }

  public bool IsEntryEnded
  {
    get { return entryEndAt < GameTime.Now; }
  }

  public bool IsCurrentTerm
  {
    // Runs from entry start until enrollment, so it stays true after CanEntry turns false at
    // entryEndAt.
    get { var now = GameTime.Now; return entryStartAt <= now && now < enrollAt; }
  }

  public bool CanEntry
  {
    get { var now = GameTime.Now; return entryStartAt <= now && now < entryEndAt; }
  }

  public bool IsEnrolled
  {
    get { return enrollAt < GameTime.Now; }
  }

  public bool IsJudged
  {
    get { return batchEndedAt != null; }
  }

  public bool IsGraduated
  {
    get { return graduateAt < GameTime.Now; }
  }

  public void DestroyEntry(UniversityEntryModel entry)
  {
    entries.Remove(entry);
  }

  public void RemoveEntry(UniversityEntryModel entry)
  {
    DestroyEntry(entry);
    // The count is adjusted locally without a refetch, and the dirty flag makes the next rank
    // check due.
    entryCount--;
    IsDirty = true;
  }

  private void AddEntry(UniversityEntryModel entry)
  {
    entries.Add(entry);
    entryCount++;
    IsDirty = true;
  }

  /// <summary>
  /// One point decays per concentrationDecayMultiplier seconds. With lastConcentration 100, a
  /// multiplier of 60 and 150 seconds elapsed, passed is floor(2.5) = 2, giving 98 before clamping
  /// to the config range. The avatar must have an entry here; otherwise entry is null and the
  /// access throws.
  /// </summary>
  public int CurrentConcentration(AvatarModel avatar)
  {
    var entry = entries.Find(e => e.avatarId == avatar.id);
    var baseTime = CalcConcentrationBaseTime();
    var config = Game.Config.University;

    var passed = (int)Math.Floor((baseTime - entry.lastConcentratedAt).TotalSeconds / entry.concentrationDecayMultiplier);
    var concentration =entry.lastConcentration - passed;
    return UnityEngine.Mathf.Clamp(concentration, config.concentrationMin, config.concentrationMax);
  }

  public bool IsMaxCurrentConcentration(AvatarModel avatar)
  {
    return CurrentConcentration(avatar) == Game.Config.University.concentrationMax;
  }

  GameTime CalcConcentrationBaseTime()
  {
    // Time is capped at entryEndAt, so concentration stops decaying once entry closes.
    return GameTime.Now > entryEndAt ? entryEndAt : GameTime.Now;
  }

  public int ConcentrationDownRemainingTime(AvatarModel avatar, UniversityEntryModel entry = null)
  {
    entry = entry ?? entries.Find(e => e.avatarId == avatar.id);

    // Seconds until the next point is lost. With a multiplier of 60 and 150 seconds elapsed, 150 %
    // 60 = 30, so 60 - 30 = 30 seconds remain.
    return (int)Math.Floor(entry.concentrationDecayMultiplier - ((CalcConcentrationBaseTime() - entry.lastConcentratedAt).TotalSeconds % entry.concentrationDecayMultiplier));
  }

  /// <summary>
  /// The first threshold that covers the rank wins. With 50 enrolled and an excellent rate of 0.1,
  /// ceil(5) = 5, so ranks 1 to 5 get Excellent; ranks past every threshold get Passing.
  /// </summary>
  public UniversityReportModel.Grade PresumeReceiveReportGrade(UniversityDegreeModel degree)
  {
    var rates = Game.Config.University.reportCountRate;

    if (Math.Ceiling(enrolledCount * rates.excellent) >= degree.rank)
      return UniversityReportModel.Grade.Excellent;

    if (Math.Ceiling(enrolledCount * rates.good) >= degree.rank)
      return UniversityReportModel.Grade.Good;

    if (Math.Ceiling(enrolledCount * rates.satisfactory) >= degree.rank)
      return UniversityReportModel.Grade.Satisfactory;

    return UniversityReportModel.Grade.Passing;
  }

  public static Promise<UniversityCollection> All()
  {
    return Api.UniversityApi.Index();
  }

  public Promise<UniversityEntryModel> Entry(AvatarModel avatar)
  {
    // On success the returned entry is added, entryCount goes up and the university is marked
    // dirty.
    return Api.UniversityApi.Entry(this, avatar).Done(delegate(UniversityEntryModel entry)
    {
      AddEntry(entry);
    });
  }

  public Promise<UniversityEntryModel> EntryWithCrystal(AvatarModel avatar)
  {
    return Api.UniversityApi.EntryWithCrystal(this, avatar).Done(delegate(UniversityEntryModel entry)
    {
      AddEntry(entry);
    });
  }

  public Promise<UniversityDegreeModel> GraduateWithCrystal(AvatarModel avatar)
  {
    return Api.UniversityApi.GraduateWithCrystal(this, avatar).Done(delegate(UniversityDegreeModel degree)
    {
      avatar.universityDegree = degree;
    });
  }

  public Promise<UniversityReportModel> Receive(AvatarModel avatar)
  {
    // Copies the report's after-values onto the avatar and marks its degree received;
    // avatar.universityDegree must already be set.
    return Api.UniversityApi.Receive(this, avatar).Done(delegate(UniversityReportModel report)
    {
      avatar.ability.vitality     = report.afterVitality;
      avatar.ability.intelligence = report.afterIntelligence;
      avatar.ability.charm        = report.afterCharm;
      avatar.universityDegree.Receive();
    });
  }

  public static Promise<List<UniversityModel.UserUniversity>> TopSummary(UserModel user)
  {
    return Api.UniversityApi.TopSummary(user);
  }

  public static Promise<AvatarCollection> Tops(UserModel user, Model.MstUniversity mstUniversity)
  {
    return Api.UniversityApi.Tops(user, mstUniversity);
  }

  /// <summary>
  /// The compact shape used by the count and rank requests; Update(PartialUpdate) consumes it.
  /// </summary>
  public struct PartialUpdate
  {
    public int                      id;
    public int                      count;
    public List<UniversityEntryModel.Rank>   entries;
  }

  public struct UserUniversity
  {
    public int topCount;
    public AvatarModel lastAvatar;
  }
}
