/*
 * Holds the current ship repair and keeps reactive state for the UI: a collection of crew models
 * and an IsRepairing flag. Update swaps in new repair data, or a dummy record when none exists,
 * and then appends crew models for avatars not yet in the collection. The constructor runs the
 * same Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Model;

/// <summary>
/// 船修理のモデル
/// </summary>
public class TradeShipRepairModel : IIdentifiedModel
{
    private Data.TradeShipRepair data;

    public ReactiveCollection<TradeShipRepairAvatarModel> RepairAvatars;
    private ReactiveProperty<bool> reactiveIsRepairing = new ReactiveProperty<bool>();
    /// <summary>
    /// Set when Update received null. A dummy repair is never complete-ready and reports
    /// IsRepairing as false.
    /// </summary>
    private bool isDummy = false;

    public TradeShipRepairModel( Data.TradeShipRepair data )
    {
        RepairAvatars = new ReactiveCollection<TradeShipRepairAvatarModel>();
        Update( data );
    }

    public int Id { get { return data.id; } }
    public GameTime StartAt { get { return data.startAt; } }
    public GameTime EndAt { get { return data.endAt; } }
    public bool IsCompleteReady { get { return isDummy == false && EndAt < GameTime.Now; } }

    public IReadOnlyReactiveProperty<bool> IsRepairing
    {
        get { return reactiveIsRepairing; }
    }

    /// <summary>
    /// 修理終了カウントダウン
    /// </summary>
    public IObservable<int> RepairingTimer
    {
        get { return AlrezoObservable.EverySecondUntil( EndAt ); }
    }

    public static Data.TradeShipRepair Default
    {
        get
        {
            return new Data.TradeShipRepair
            {
                startAt = GameTime.Now,
                endAt = GameTime.Now,
                repairAvatars = new List<Data.TradeShipRepairAvatar>()
            };
        }
    }

    public void Update( Data.TradeShipRepair data )
    {
        if ( data == null )
        {
            // データが存在しない場合にインジケーターの表示が崩れるのでダミーを作っておく
            this.isDummy = true;
            // Crew are cleared only on the dummy path. With real data, existing entries are kept
            // and only avatars with a new avatar id are appended, so crew absent from the new data
            // stay in the collection.
            RepairAvatars.Clear();
            // Default sets start and end to now with an empty crew list, so the loop below adds
            // nothing.
            this.data = Default;
        }
        else
        {
            this.isDummy = false;
            this.data = data;
        }
        foreach ( var avatar in this.data.repairAvatars )
        {
            if ( RepairAvatars.Any( a => a.AvatarId == avatar.avatarId ) == false )
            {
                RepairAvatars.Add( new TradeShipRepairAvatarModel( avatar ) );
            }
        }

        // Pushed last, so subscribers see the data and crew collection already updated.
        this.reactiveIsRepairing.Value = !isDummy;
    }
}
