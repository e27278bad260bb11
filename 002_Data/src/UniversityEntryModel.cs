/*
 * Models one avatar's entry in a university, with concentration data, server rank and acceptance.
 * Each gift call sends a request and, on success, copies the returned entry and gift into the
 * existing objects. It then marks the entry dirty so that the owning collection fetches ranks
 * again. UpdateRank stores a percentile band and clears that flag.
 */
using UniRx;
using UniPromise;


public class UniversityEntryModel : BaseModel
{
  const string ApiPath = "/api/university_entries";

  public int     avatarId;
  public int     lastConcentration;
  public GameTime lastConcentratedAt;
  public float    concentrationDecayMultiplier;
  public int      rank;
  public bool     accepted;

  public UniversityEntryModel()
  {
    // New entries start dirty, so the collection reports a rank refresh as due until a rank is
    // applied or the flags are cleared.
    IsDirty = true;
  }

  /// <summary>
  /// A percentile band from 0 to 1 for the entry's latest standing.
  /// </summary>
  public struct Rank
  {
    public int   id;
    public float lowerPercentile;
    public float upperPercentile;

    public bool IsAbsoluteBottom
    {
      // Both bounds at or below 0 mean the very bottom, and both at or above 1 mean the very top.
      // A band of 0.95 to 1.0 is neither.
      get { return lowerPercentile <= 0 && upperPercentile <= 0; }
    }

    public bool IsAbsoluteTop
    {
      get { return 1 <= lowerPercentile && 1 <= upperPercentile; }
    }
  }

  public Rank LatestRank { get; private set; }
  public bool IsDirty { get; private set; }

  public void ClearDirty()
  {
    IsDirty = false;
  }

  /// <summary>
  /// Copies the server-held fields from another instance; LatestRank and IsDirty are left
  /// unchanged.
  /// </summary>
  public void Update(UniversityEntryModel entry)
  {
    id                 = entry.id;
    avatarId           = entry.avatarId;
    lastConcentration  = entry.lastConcentration;
    lastConcentratedAt = entry.lastConcentratedAt;
    rank               = entry.rank;
    accepted           = entry.accepted;
  }

  public void UpdateRank(Rank rank)
  {
    LatestRank = rank;
    ClearDirty();
  }

  public Promise<Unit> Cancel()
  {
    return Api.UniversityEntryApi.Cancel(this);
  }

  public struct GiftUpdate
  {
    public UniversityEntryModel entry;
    public UniversityGiftModel gift;
    public int diff;
    public GiftUpdate.IncreasedStatuses? increasedStatus;

    public enum IncreasedStatuses
    {
      ExpPoint            = 0,
      Intelligence        = 1,
      Vitality            = 2,
      Charm               = 3,
    }
  }

  public Promise<GiftUpdate> Gift(UniversityGiftModel gift)
  {
    return Api.UniversityEntryApi.Gift(this, gift)
      .Done(delegate(GiftUpdate update) {
        Update(update.entry);
        gift.Update(update.gift);

        // Set after the copy, so the next ShouldUpdateCountAndLatestRanks check reports true.
        IsDirty = true;
      });
  }

  public Promise<GiftUpdate> GiftWithCrystal(UniversityGiftModel gift)
  {
    return Api.UniversityEntryApi.GiftWithCrystal(this, gift)
      .Done(delegate(GiftUpdate update) {
        Update(update.entry);
        gift.Update(update.gift);

        IsDirty = true;
      });
  }

  /// <summary>
  /// The entry and gift are updated as in Gift, but callers receive only the diff value from the
  /// response.
  /// </summary>
  public Promise<int> ChangeGift(UniversityGiftModel gift)
  {
    return Api.UniversityEntryApi.ChangeGift(this, gift)
      .Done(delegate(GiftUpdate update) {
        Update(update.entry);
        gift.Update(update.gift);

        IsDirty = true;
      })
      .Select(update => update.diff);
  }

  public Promise<Unit> ActivateGift(UniversityGiftModel gift)
  {
    // On success the gift's enabledAt becomes the local current time, which makes IsEnable true.
    return Api.UniversityEntryApi.ActivateGift(this, gift)
      .Done(_ => gift.Activate());
  }

  public struct EntryResult
  {
    public int expPoint;
    public UniversityDegreeModel universityDegree;
  }

  public Promise<EntryResult> Confirm()
  {
    return Api.UniversityEntryApi.Confirm(this);
  }
}
