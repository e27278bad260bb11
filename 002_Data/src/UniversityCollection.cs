/*
 * Keeps the client's list of universities in step with the server and looks up universities and
 * entries by id, master id or avatar. A full refresh merges the server list into the existing
 * model objects by id, so objects the rest of the code already holds stay valid. Lighter refreshes
 * send only counts and ranks through PartialUpdate. A timestamp and the dirty flags on
 * universities and entries decide when a rank refresh is due. The filtered views return new
 * collections that share the same model objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniPromise;
using Model;
using UnityEngine;

// コレクション
public class UniversityCollection : List<UniversityModel>
{
  /// <summary>
  /// Null until UpdateCountAndRanks first runs; ShouldUpdateCountAndLatestRanks treats null as due.
  /// </summary>
  private GameTime? lastRankCheckAt;

  public UniversityCollection()
  {
  }

  public UniversityCollection(IEnumerable<UniversityModel> models)
    : base(models)
  {
  }

  public UniversityModel FindById(int id)
  {
    return Find(u => u.id == id);
  }

  public UniversityModel FindByMstId(int id)
  {
    return Find(u => u.mstUniversityId == id);
  }

  public UniversityModel FindByEntryedAvatar(AvatarModel avatar)
  {
    return Find(u => u.entries.Exists(ue => ue.avatarId == avatar.id));
  }

  public void RemoveEntry(AvatarModel avatar)
  {
    var univ = FindByEntryedAvatar(avatar);

    if (univ == null)
      return;

    // The avatar's entry is taken from the first university that holds it and then passed to the
    // overload below.
    RemoveEntry(univ.entries.Find(ue => ue.avatarId == avatar.id));
  }

  public void RemoveEntry(UniversityEntryModel entry)
  {
    foreach (var univ in this)
    {
      univ.RemoveEntry(entry);
    }
  }

  /// <summary>
  /// Merges the result of UniversityModel.All() into this list. It removes ids the server no longer
  /// returns, updates matching objects in place and appends new ones. onSuccess runs only after a
  /// successful fetch.
  /// </summary>
  public void Update(Action onSuccess = null)
  {
    UniversityModel.All().Done(delegate(UniversityCollection universities)
    {
      // すでに存在しない大学の場合、リストから削除
      RemoveAll(o =>  universities.Exists(n => n.id == o.id) == false);

      // 画面上で表示されてる大学かどうか判別
      foreach (var university in universities)
      {
        var ss_university = Find(m => m.id == university.id) as UniversityModel;
        if (ss_university != null) {
          ss_university.Update(university);
        } else {
          this.Add(university);
        }
      }

      if (onSuccess != null)
        onSuccess();
    });
  }

  /// <summary>
  /// True on the first check, when any university or entry is dirty, or when the configured
  /// interval has passed since the last rank check.
  /// </summary>
  public bool ShouldUpdateCountAndLatestRanks {
    get {
      if (lastRankCheckAt == null)
        return true;

      if (this.Exists(u => u.IsDirty))
        return true;

      if (this.Exists(u => u.entries.Exists(e => e.IsDirty)))
        return true;

      var passMinutes = Game.Config.University.entryCountCheckInterval;
      // The TimeSpan(hours, minutes, seconds) constructor puts the config value in the seconds
      // slot, so a value of 30 makes the check due 30 seconds after lastRankCheckAt.
      var threshold = (GameTime)lastRankCheckAt + new TimeSpan(0, 0, passMinutes);
      return threshold < GameTime.Now;
    }
  }

  public Promise<UniRx.Unit> UpdateCountAndRanks()
  {
    // The time is stamped before the request, so an empty list or a failed request still restarts
    // the interval.
    lastRankCheckAt = GameTime.Now;

    // With no entries in any university there is nothing to rank, so an already resolved promise
    // is returned and the API is not called.
    if (AllEntries.Count == 0)
      return new ResolvedPromise<UniRx.Unit>(UniRx.Unit.Default);

    // The ranks are applied first, and then every university and its entries are marked clean, so
    // ShouldUpdateCountAndLatestRanks stays false until the interval passes or something is
    // dirtied again.
    return Api.UniversityApi.LatestRanks(this)
      .Done(PartialUpdate)
      .Done(_ => ForEach(u => u.ClearDirty(recursive: true)))
      .AsUnit();
  }

  public Promise<UniRx.Unit> UpdateCounts()
  {
    if (CanEntries.Count == 0)
      return new ResolvedPromise<UniRx.Unit>(UniRx.Unit.Default);

    // The request uses the filtered copy, but PartialUpdate applies results to this collection;
    // both hold the same model objects. lastRankCheckAt is not touched here.
    return Api.UniversityApi.EntryCounts(CanEntries)
      .Done(PartialUpdate)
      .AsUnit();
  }

  /// <summary>
  /// Updates whose id is not in this list are skipped.
  /// </summary>
  private void PartialUpdate(List<UniversityModel.PartialUpdate> updates)
  {
    foreach (var update in updates)
    {
      var university = this.Find(u => u.id == update.id);

      if (university == null)
        continue;

      university.Update(update);
    }
  }

  public bool ExistEntryingAvatar(AvatarModel avatar)
  {
    return Exists(u => u.entries.Exists(ue => ue.avatarId == avatar.id));
  }

  /// <summary>
  /// Builds a new flattened list on every access and skips universities whose entries list is null.
  /// </summary>
  public List<UniversityEntryModel> AllEntries {
    get {
      var entries = new List<UniversityEntryModel>();
      for (int i = 0; i < Count; i++)
      {
        if (this[i].entries == null)
          continue;

        entries.AddRange(this[i].entries);
      }
      return entries;
    }
  }

  /// <summary>
  /// Prefers the first university in its current term; otherwise the first not yet graduated;
  /// otherwise null.
  /// </summary>
  public UniversityModel LastUniversity {
    get {
      var u = Find(r => r.IsCurrentTerm);
      if (u == null) {
        u = Find(r => GameTime.Now < r.graduateAt);
      } 
      return u;
    }
  }

  /// <summary>
  /// A new collection on each access, with its own null lastRankCheckAt but the same university
  /// objects.
  /// </summary>
  public UniversityCollection CanEntries {
    get {
      return new UniversityCollection(FindAll(u => u.CanEntry));
    }
  }

  public UniversityCollection Currents {
    get {
      return new UniversityCollection(FindAll(u => u.IsCurrentTerm));
    }
  }

  public bool ExistsCanEntry {
    get { return Exists(u => u.CanEntry); }
  }
}
