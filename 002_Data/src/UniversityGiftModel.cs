/*
 * Represents one gift tied to a university entry, with the time it becomes enabled and an optional
 * redraw time. Server responses are copied in through Update, and Activate marks it enabled
 * locally.
 */
using UniRx;
using UniPromise;
using System;
using System.Collections.Generic;

public class UniversityGiftModel : BaseModel
{
  public int      universityEntryId;
  public int      mstItemId;
  public GameTime enabledAt;
  public GameTime? redrewAt;

  public UniversityGiftModel()
  {
  }

  public bool IsEnable
  {
    // Either condition is enough, so a gift with no redraw time counts as enabled even if
    // enabledAt is still in the future.
    get { return (enabledAt < GameTime.Now || redrewAt == null); }
  }

  public void Update(UniversityGiftModel gift)
  {
    id                  = gift.id;
    universityEntryId   = gift.universityEntryId;
    mstItemId           = gift.mstItemId;
    enabledAt           = gift.enabledAt;
    redrewAt            = gift.redrewAt;
  }

  public static Promise<List<UniversityGiftModel>> Index()
  {
    return Api.UniversityEntryApi.Gifts();
  }

  public void Activate()
  {
    enabledAt = GameTime.Now;
  }
}
