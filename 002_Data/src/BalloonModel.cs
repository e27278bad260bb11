/*
 * Models the player's balloon, its cargos and the daily ship count left under the current balloon
 * event. LoadOrCreate loads the balloon and, when none exists yet or the loaded one is old, asks
 * the server to create a new one. Its deferred is resolved with the final balloon, and any
 * conflict rejects it with ServerConflict.
 */
using System.Collections.Generic;
using UniRx;
using UniPromise;
using Newtonsoft.Json;

// 気球
public class BalloonModel : BaseModel
{
    public List<BalloonCargoModel> cargos = new List<BalloonCargoModel>();
    public struct Point
    {
        public int money;
        public int rankPoint;
        public int expPoint;
        public int balloonPoint;
    }
    public int userId;
    public int evtBalloonId;
    public int shippingCount;
    public Point reward;
    public bool shipping;
    public GameTime createdAt;

    public BalloonModel() : base() {}

    public List<BalloonCargoModel> Cargos { get { return cargos; } set { cargos = value; }}

    /// <summary>
    /// A balloon is old when it is shipping but would still have ship count left once the daily
    /// reset applies, which means it belongs to an earlier day.
    /// </summary>
    public bool IsOld { get { return shipping && GetRemainShipCount(true) > 0; }}

    /// <summary>
    /// Shipping has ended when nothing is left without the reset, where the current shipping run
    /// also counts against the limit.
    /// </summary>
    public bool IsShippingEnd { get { return shipping && GetRemainShipCount(false) == 0; }}

    // 出航可能な回数をリセットされているか
    public bool IsResetedShipRemainCount {get { return createdAt < GameTimeHelper.BeginningOfDay(0);}}

    // 出航可能な回数を取る
    // isReset リセットすべきならリセット
    // remain 出航可能残り回数
    public int GetRemainShipCount(bool isReset)
    {
        var evtBalloon = EvtBalloon.Current;
        int remain;

        // 出航可能な回数をリセットされているか
        if (isReset && IsResetedShipRemainCount)
        {
            // After the daily reset the full count is available, whatever shippingCount says.
            remain = evtBalloon.dailyShipCount;
        }
        else
        {
            // Example: dailyShipCount 5, shippingCount 2 and shipping true give 5 - 2 - 1 = 2.
            remain = evtBalloon.dailyShipCount - shippingCount;
            // 気球操縦中のやつは無視する
            if (shipping)
            {
                remain--;
            }
        }
        return remain;
    }

    public static UniPromise.Promise<BalloonModel> LoadOrCreate(UserModel user)
    {
        var deferred = new Deferred<BalloonModel>();
        Api.BalloonApi.Load(user.Id).Done(model =>
            {
                // If the caller disposed the deferred before the response arrived, no create
                // request is made and nothing is resolved.
                if (deferred.IsDisposed) { return; }
                if (model.IsNew || model.IsOld) {
                    Api.BalloonApi.Create().Done(deferred.Resolve).Conflict(msg =>
                        {
                            deferred.Reject(new ServerConflict(msg));
                        }
                    );
                } else {
                    deferred.Resolve(model);
                }
            }
        ).Conflict(msg =>
            {
                deferred.Reject(new ServerConflict(msg));
            }
        );
        return deferred;
    }

    public static UniPromise.Promise<BalloonModel> Load(UserModel user)
    {
        var deferred = new Deferred<BalloonModel>();
        Api.BalloonApi.Load(user.Id).Done(
            model =>
            {
                if (deferred.IsDisposed) { return; }
                deferred.Resolve(model);
            }
        ).Conflict(
            msg =>
            {
                deferred.Reject(new ServerConflict(msg));
            }
        );
        return deferred;
    }

    public UniPromise.Promise<Point> Shipping()
    {
        // shipping is set locally before the request, and this method does not clear it if the
        // request fails.
        shipping = true;
        return Api.BalloonApi.Shipping(this);
    }

    public UniPromise.Promise<UniRx.Unit> Refresh()
    {
        return Api.BalloonApi.Refresh(this);
    }
}
