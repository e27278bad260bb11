/*
 * Holds one announcement entry and its attachment flags, and decides through IsShowTime whether
 * the announcement list should be shown. The time of the last check is stored in PlayerPrefs under
 * a fixed key. The day is split into 6-hour spans, so the list shows again on a new span, a new
 * date or a newly started announcement.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class AnnouncementModel
{
    public string message;
    public GameTime startAt;
    public GameTime endAt;
    public string imagePath;
    public string htmlLink;
    public int priority;
    public bool eventFlg;
    public string eventUrl;
    public int? oprRouletteId;

    public bool IsAttachedImage { get {
                                      return !string.IsNullOrEmpty(imagePath);
                                  }
    }

    public bool IsAttachedLink { get {
                                     return !string.IsNullOrEmpty(htmlLink);
                                 }
    }

    public bool IsAttachedEventLink { get {
                                          return !string.IsNullOrEmpty(eventUrl);
                                      }
    }

    public enum EventType
    {
        NoEvent = 0,
        Balloon,
        Business,
        Parade
    }

    const int checkAnnouncementSpanHour = 6; // 確認間隔
    const string checkedKey             = "Beldatra/littlebigfamily/Checked Announcement Date";

    /// <summary>
    /// When no time is stored, the 1970 default makes the dates differ, so the first call with a
    /// non-empty list returns true.
    /// </summary>
    public static bool IsShowTime(List<AnnouncementModel> announcements)
    {
        // 前回確認した時間をPlayerPrefsから取得
        var lastCheckedAt   = GameTime.Parse(PlayerPrefs.GetString(checkedKey, new DateTime(1970, 1, 1).ToString()));
        var now             = GameTime.Now;

        // The check time is saved before any early return. As a result every call, even one with
        // an empty list or one returning false, resets the reference point.
        PlayerPrefs.SetString(checkedKey, now.ToString());
        PlayerPrefs.Save();

        //前回と今回の確認区分取得
        int prevSpan        = lastCheckedAt.Hour / checkAnnouncementSpanHour;
        int currentSpan     = now.Hour / checkAnnouncementSpanHour;

        if (announcements.Count <= 0)
        {
            return false;
        }

        // An announcement whose start falls after the last check and at or before now shows the
        // list even within the same span.
        if (announcements.Exists(m => lastCheckedAt < m.startAt && m.startAt <= now))
        {
            return true;
        }
        else if (lastCheckedAt.Date != now.Date || prevSpan != currentSpan)
        {
            return true;
        }
        return false;
    }
}
