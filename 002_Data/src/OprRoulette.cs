/*
 * Holds one roulette's settings and works out which roulettes are running right now. The static
 * properties filter the shared list Game.Opr.roulettes through IsActive, which compares startAt
 * and the optional endAt with GameTime.Now, so every read reflects the current clock. Play sends
 * the spin request through the API. Once that request succeeds, it removes sale reset times that
 * have already passed, so ExistsPassedResetAt turns false after a successful play.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UniRx;
using UnityEngine;
using UniRx.Triggers;
using UnityEngine.UI;

public class OprRoulette
{
    public enum Category
    {
        Newie,
        Limited,
        Standard
    }

    public enum Type
    {
        Crystal, // クリスタ
        Ticket // イベント新商品引換券
    }

    public enum RelatedEventType
    {
        NoEvent, // オプロイベント紐付かないルーレット
        Balloon, // お誕生パーティールーレット
        Business, // KingBusinessルーレット
        Parade // パレードルーレット
    }

    public class Assignment
    {
        public Category category;
        public int displayOrder;
    }

    public class Result
    {
        public int wheelIndex;
    }

    public struct RelatedEvent
    {
        public RelatedEventType eventType;
        public List<EvtKingTrend> kingTrends;
        public string kingTrendBannerPath;
        public string kingTrendBannerForListPath;
        public string announcementBannerPath;
    }

    public int id;
    public Type rouletteType;
    public int price;
    public string bannerImagePath;
    public GameTime startAt;
    public GameTime? endAt;
    public List<Assignment> assignments;
    public string flavorText;
    public OprRoulettePrize[] roulettePrizes;
    public int[] limitedMstShops;
    public OprRouletteSale sale;
    public bool kingTrendFlg;
    public RelatedEvent relatedEvent;

    public bool IsActive
    {
        // A null endAt means the roulette never ends. When endAt is set, both bounds are
        // inclusive, so the roulette is active exactly at startAt and exactly at endAt.
        get { return (startAt <= GameTime.Now && endAt == null) || (startAt <= GameTime.Now && GameTime.Now <= endAt); }
    }

    public static bool ExistActiveCrystalRoulettes
    {
        get { return ActiveCrystalRoulettes.Count > 0; }
    }

    public static List<OprRoulette> ActiveCrystalRoulettes
    {
        get { return ActiveRoulettes.FindAll(r => r.rouletteType == Type.Crystal); }
    }

    public static OprRoulette ActiveTicketRoulette
    {
        get
        {
            var roulettes = ActiveRoulettes.FindAll(r => r.rouletteType == Type.Ticket);
            // When several ticket roulettes are active, this returns the first one in
            // Game.Opr.roulettes order, and null when there are none.
            return roulettes.Count <= 0 ? null : roulettes[0];
        }
    }

    private static List<OprRoulette> ActiveRoulettes
    {
        // A null roulette list yields an empty list instead of null, so callers can filter and
        // count without a null check.
        get { return Game.Opr.roulettes == null ? new List<OprRoulette>() : Game.Opr.roulettes.FindAll(r => r.IsActive); }
    }

    public bool ContainsCategory(Category category)
    {
        return assignments.Exists(a => a.category == category);
    }

    public int GetDisplayOrder(Category category)
    {
        var targetAssignment = assignments.Find(a => a.category == category);
        // The category must be present (see ContainsCategory). Otherwise Find yields null and
        // reading displayOrder throws.
        return targetAssignment.displayOrder;
    }

    public UniPromise.Promise<List<Result>> Play(bool isMultiple = false)
    {
        return Api.OprRouletteApi.Play(this, isMultiple)
            .Done(_ =>
            {
                // This runs only after the API call resolves, so a failed play leaves the reset
                // times untouched.
                RemovePlayedResetAt();
                return;
            });
    }

    public List<Model.MstShop> LimitedMstShops
    {
        // Shop ids with no master record are dropped, not returned as null entries.
        get { return limitedMstShops.Select(i => Model.MstShop.FindByID(i)).Where(m => m != null).ToList(); }
    }

    public OprRouletteSale Sale
    {
        get { return sale; }
    }

    public bool IsSaleActive
    {
        get { return sale != null; }
    }

    public bool ExistsPassedResetAt
    {
        get
        {
            var nowTime = GameTime.Now;
            // This reads sale directly, so callers must check IsSaleActive first; a null sale
            // throws here.
            return sale.resetAts.Exists(resetAt => resetAt <= nowTime);
        }
    }

    void RemovePlayedResetAt()
    {
        if (!IsSaleActive) return;
        // The current time is read at removal, so every reset time at or before now is dropped.
        sale.resetAts.RemoveAll(resetAt => resetAt <= GameTime.Now);
    }
}
