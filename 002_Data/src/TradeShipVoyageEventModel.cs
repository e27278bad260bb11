/*
 * Wraps one event from a voyage; the constructor builds its status diff and per-avatar ability
 * diffs once. When the record names an event detail, the detail's name, image and world-map asset
 * override the category-based defaults. Pirate events also resolve their pirate master entry.
 * Timing properties compare the record's start, decide and end times with GameTime.Now on each
 * read. The pirate estimates combine this pirate with the user's current trade ship and pass
 * through TradeDecorator for display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using Model;

/// <summary>
/// 交易船航海中に発生したイベントのモデル
/// </summary>
public class TradeShipVoyageEventModel : IIdentifiedModel
{
    private Data.TradeShipVoyageEvent data;

    /// <summary>
    /// Null unless the record has a detail id; when set, the name, image and map path come from it.
    /// </summary>
    private MstVoyageEventDetail mstVoyageEventDetail;
    /// <summary>
    /// Set only for pirate events that have an event id. The pirate properties below read it and
    /// need it set.
    /// </summary>
    private MstPirate mstPirate;

    private const string EventImageBasePath = "Trade/VoyageEvent/Textures/";
    private const string WorldMapAssetBasePath = "Prefabs/TradeShip/";

    public static readonly string FineImagePath = EventImageBasePath + "Fine";
    public static readonly string ResultImagePath = EventImageBasePath + "Result";

    public TradeShipVoyageEventModel( Data.TradeShipVoyageEvent data )
    {
        this.data = data;

        this.Diff = new TradeShipStatusDiffModel( data.statusDiff );

        this.AvatarAbilityDiffModels = new List<TradeShipAvatarAbilityDiffModel>();

        // A null ability diff list yields an empty model list, never a null one.
        if ( data.avatarAbilityDiffs != null )
            foreach ( var d in data.avatarAbilityDiffs )
                this.AvatarAbilityDiffModels.Add( new TradeShipAvatarAbilityDiffModel( d ) );

        if ( data.mstVoyageEventDetailId != null )
        {
            this.mstVoyageEventDetail = Game.Mst.VoyageEventDetails.FindById( data.mstVoyageEventDetailId );
        }

        // IsPirate reads the category from data, so data must be assigned before this check.
        if ( data.mstVoyageEventId != null && this.IsPirate )
        {
            // Matches a pirate whose id equals the voyage event id.
            this.mstPirate = Game.Mst.Pirates.Find( p => p.Id == data.mstVoyageEventId.Value );
        }
    }

    public int Id { get { return data.id; } }
    public int? EventGroupId { get { return data.eventGroupId; } }
    public int? MstVoyageEventId { get { return data.mstVoyageEventId; } }
    public VoyageEventCategory category { get { return data.category; } }

    public GameTime StartAt { get { return data.startAt; } }
    public GameTime EndAt { get { return data.endAt; } }

    public bool IsUserSelected { get { return data.userSelected; } }
    public bool IsPositiveSelected { get { return data.selection == VoyageEventSelection.Positive; } }
    public bool IsNegativeSelected { get { return data.selection == VoyageEventSelection.Negative; } }
    public int EventDistance { get { return this.data.eventDistance; } }

    public bool IsSuccess { get { return this.Diff.IsSuccess; } }

    /// <summary>
    /// 艦隊イベントであるか
    /// </summary>
    public bool IsGroupEvent { get { return data.eventGroupId.HasValue; } }

    /// <summary>
    /// Both are set once in the constructor. IsSuccess reads the diff's success flag.
    /// </summary>
    public TradeShipStatusDiffModel Diff { get; private set; }
    public List<TradeShipAvatarAbilityDiffModel> AvatarAbilityDiffModels { get; private set; }

    public List<int> LostContainerIds { get { return this.data.lostContainerIds; } }

    public MstPirate MstPirate { get { return this.mstPirate; } }

    /// <summary>
    /// TotalDuration is fixed, while the Remained values below subtract the current time and turn
    /// negative once their target time has passed.
    /// </summary>
    public TimeSpan TotalDuration { get { return data.endAt - data.startAt; } }

    /// <summary>
    /// 残り生成時間
    /// </summary>
    public TimeSpan RemainedStartTime { get { return data.startAt - GameTime.Now; } }

    /// <summary>
    /// 残り回答時間
    /// </summary>
    public TimeSpan RemainedDecideTime { get { return data.actionDecideAt - GameTime.Now; } }

    /// <summary>
    /// 残り終了時間
    /// </summary>
    public TimeSpan RemainedEndTime { get { return data.endAt - GameTime.Now; } }

    /// <summary>
    /// イベント発生直後の回答待ち
    /// </summary>
    public bool IsWaiting { get { return data.actionDecideAt <= GameTime.Now; } }


    /// <summary>
    /// イベントが発生仕切っているか
    /// </summary>
    public bool IsStarted { get { return data.startAt <= GameTime.Now; } }

    /// <summary>
    /// イベントが終了しているか
    /// </summary>
    public bool IsEnded { get { return data.endAt <= GameTime.Now; } }

    /// <summary>
    /// Inclusive at both ends, so at exactly endAt the event is both encountering and ended.
    /// </summary>
    public bool IsEncountering { get { return data.startAt <= GameTime.Now && GameTime.Now <= data.endAt; } }

    /// <summary>
    /// Each read calls EverySecondUntil again with the decide time; the start and end timers do the
    /// same with their own times.
    /// </summary>
    public IObservable<int> WaitingTimer { get { return AlrezoObservable.EverySecondUntil(data.actionDecideAt); } }
    public IObservable<int> StartingTimer { get { return AlrezoObservable.EverySecondUntil(data.startAt); } }
    public IObservable<int> EndingTimer { get { return AlrezoObservable.EverySecondUntil(data.endAt); } }

    /// <summary>
    /// 燃料切れ
    /// </summary>
    public bool IsOutOfFuel { get { return category == VoyageEventCategory.EmptyFuel; } }

    /// <summary>
    /// 故障
    /// </summary>
    public bool IsBrokenShip { get { return category == VoyageEventCategory.BrokenShip; } }

    /// <summary>
    /// 引き上げ
    /// </summary>
    public bool IsRetire { get { return category == VoyageEventCategory.Retire; } }

    /// <summary>
    /// 海賊
    /// </summary>
    public bool IsPirate { get { return category == VoyageEventCategory.Pirate; } }

    /// <summary>
    /// ヒルミナー到着
    /// </summary>
    public bool IsComplete { get { return category == VoyageEventCategory.Complete; } }

    /// <summary>
    /// 試験航海燃料自動補給
    /// </summary>
    public bool IsAutoFuelCharge { get { return category == VoyageEventCategory.AutoFuelCharge; } }

    /// <summary>
    /// 追い風
    /// </summary>
    public bool IsFairWind { get { return category == VoyageEventCategory.FairWind; } }

    // 耐久を選択できるかどうか
    public bool IsDamageable
    {
        get
        {
            switch ( category )
            {
            // 宝物と開拓は選択できる
            case VoyageEventCategory.Treasure:
            case VoyageEventCategory.Discovery:
            case VoyageEventCategory.Pirate:
                return true;

            default:
                return false;
            }
        }
    }

    public string EventName
    {
        get
        {
            if ( mstVoyageEventDetail != null )
            {
                return mstVoyageEventDetail.Name;
            }
            // Without a detail, the category builds a localization key; for example, Pirate gives
            // TradeShip.EventCategory.Pirate.
            return Localization.Get( String.Format( "TradeShip.EventCategory.{0}", category.ToString() ) );
        }
    }

    public string EventImagePath
    {
        get
        {
            if ( mstVoyageEventDetail != null )
            {
                return mstVoyageEventDetail.AssetPath;
            }
            // Without a detail, the path is the base folder plus the category name, for example
            // Trade/VoyageEvent/Textures/Pirate.
            return EventImageBasePath + category.ToString();
        }
    }

    /// <summary>
    /// イベント失敗時の画像。
    /// 通常イベントの画像に'Fail'が付く
    /// </summary>
    public string EventFailImagePath
    {
        get
        {
            // Always category-based, even when a detail supplies the normal image; a pirate event
            // gives Trade/VoyageEvent/Textures/PirateFail.
            return EventImageBasePath + category.ToString() + "Fail";
        }
    }

    public string WorldMapAssetPath
    {
        get
        {
            if ( mstVoyageEventDetail != null )
            {
                return mstVoyageEventDetail.WorldMapAssetPath;
            }
            // Without a detail, a pirate event gives Prefabs/TradeShip/Pirate.
            return WorldMapAssetBasePath + category.ToString();
        }
    }

    /// <summary>
    /// 海賊が逃げる確率
    /// </summary>
    public float PirateEscapeProbability
    {
        get
        {
            var tradeShip = Game.User.TradeShip;
            var pirateTotalStatus = mstPirate.ShipVelocity;

            // Example: voyaging skill 4, ship speed 30 and pirate speed 20 give 4*5 + (30-20)*0.5
            // = 25. A pirate faster than the ship lowers the value, which can go negative.
            var probability = tradeShip.TotalVoyagingSkill * 5 + ( tradeShip.SpeedPerMinute - pirateTotalStatus ) * 0.5;
            // Floored to a whole number before the decorator maps it to a message.
            return Mathf.Floor( (float)probability );
        }
    }

    /// <summary>
    /// 海賊が逃げる確率による表示メッセージ
    /// </summary>
    public string PirateEscapeMessage
    {
        get { return TradeDecorator.PirateEscapeProbabilityText( PirateEscapeProbability ); }
    }

    /// <summary>
    /// 海賊の強さ
    /// </summary>
    public float PirateStrength
    {
        get
        {
            var tradeShip = Game.User.TradeShip;

            // The pirate side sums ship durability with every member's vitality, intelligence and
            // charm. The trade ship side uses its current durability and crew totals.
            var pirateTotalStatus = this.mstPirate.ShipDurability +
                this.mstPirate.PirateMembers.Sum( m => m.Vitality ) +
                this.mstPirate.PirateMembers.Sum( m => m.Intelligence ) +
                this.mstPirate.PirateMembers.Sum( m => m.Charm );

            var tradeShipTotalStatus = tradeShip.CurrentDurability +
                tradeShip.TotalVitality +
                tradeShip.TotalIntelligence +
                tradeShip.TotalCharm;

            // The ratio is floored, so totals of 150 against 100 give 1, and a ship total below
            // the pirate total gives 0.
            return Mathf.Floor( (float)( tradeShipTotalStatus / pirateTotalStatus ) );
        }
    }

    /// <summary>
    /// 海賊の強さによる表示メッセージ
    /// </summary>
    public string PirateStrengthMessage
    {
        get { return TradeDecorator.PirateStrengthText( this.PirateStrength ); }
    }
}
