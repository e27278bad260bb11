/*
 * Extends the order model with the princess order's life cycle: Ready, then Activated, then
 * Delivered. Time windows are measured from ActivatedAt. From FailAt the order is failed until
 * RecoverAt, and after that it counts as recovered. Both failed and recovered lower the displayed
 * enjoyment, which in turn scales the rank-point estimate. Activate, Complete and Vend change the
 * local data first and then call the princess order API. prevTime and prevFailedFlag belong to
 * each instance, so their checks depend on the same instance being read repeatedly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 姫の注文のモデル
/// </summary>
public class PrincessOrderModel : OrderModel
{
    public enum States
    {
        // 依頼ができる状態
        Ready,
        // 依頼が入っている状態
        Activated,
        // 依頼が完了した状態
        Delivered
    }

    public static readonly int orderNumber = 1;
    public static readonly int activateRankLevel = 11;

    /// <summary>
    /// Set when the model is built. resetTodayDeliveredCountInChangeDay compares against it to
    /// notice a change of day.
    /// </summary>
    private GameTime prevTime = GameTime.Now;
    Data.PrincessOrder pdata;
    public List<PrincessOrderProductModel> Products { get; private set; }
    /// <summary>
    /// Remembers whether the last IsFailedToRecover read saw the failed window, so that recovery is
    /// reported only once.
    /// </summary>
    private bool prevFailedFlag = false;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public PrincessOrderModel(Data.PrincessOrder data) : base(data)
    {
        // Kept next to the base data field so princess-only fields can be reached without casting.
        pdata = data;
        // applyAPIでサーバから値がnullで届いた時にnullをいれる
        if(data.products != null)
            Products = data.products.Select(d => new PrincessOrderProductModel(d)).ToList();
    }


    /// <summary>
    /// 依頼タイトル
    /// </summary>
    public string Title { get { return pdata.title; } }
    /// <summary>
    /// アクティベートされた時間
    /// </summary>
    public GameTime? ActivatedAt { get { return pdata.activatedAt; } }
    /// <summary>
    /// ごきげん度
    /// </summary>
    public int Enjoyment { get { return pdata.enjoyment; } set { pdata.enjoyment = value; } }
    /// <summary>
    /// 状態
    /// </summary>
    public States PrincessOrderState { get { return pdata.princessOrderState; } }
    /// <summary>
    /// 回復してる
    /// </summary>
    public bool IsRecovered { get { return PrincessOrderState == States.Activated && RecoverAt < GameTime.Now;  } }

    /// <summary>
    /// 今回の報酬でいくらランクポイに変換されるか
    /// </summary>
    public int RewardRankPointBase(int rankLevel) {
        // Example: rank 15 with a coefficient of 1.5 gives floor(22.5) = 22.
        return (int)Math.Floor(rankLevel * Game.Mst.PrincessOrderSetting.RewardRankPointCoef);
    }
    /// <summary>
    /// 何ランクPオトクに見積もるか
    /// </summary>
    public int GainedRankPoint(int rankLevel) {
        // Decimal division keeps the percentage scaling exact before rounding up. For example,
        // base 22 at enjoyment 75 gives ceil(16.5) = 17.
        return (int)Math.Ceiling(RewardRankPointBase(rankLevel) * CurrentEnjoyment / 100.0M);
    }
    /// <summary>
    /// ご機嫌度の表示値。失敗後or回復後は低減したパーセンテージを出す。
    /// </summary>
    public int CurrentEnjoyment {
        get {
            int enjoyment = Enjoyment;
            // Failed and recovered apply the same single reduction. The two never stack, because
            // the failed window ends where the recovered one begins.
            if (IsFailed || IsRecovered)
                enjoyment -= Game.Mst.PrincessOrderSetting.ReduceEnjoyment;
            
            int min = Game.Mst.PrincessOrderSetting.MinEnjoyment;
            // The result is clamped to the configured minimum. For example, 60 reduced by 50 with
            // a minimum of 20 yields 20.
            if (enjoyment < min)
                enjoyment = min;

            return enjoyment;
        }
    }

    /// <summary>
    /// 現在の今日の申し込み回数
    /// </summary>
    public int TodayDeliveredCount {
        get { return pdata.todayDeliveredCount; }
    }
    /// <summary>
    /// 今日の残り回数
    /// </summary>
    public int TodayRemainCount {
        get {
            // This goes to zero or below once the daily limit is used up, and
            // IsLimitOverTodayActivate treats all such values the same.
            return Game.Mst.PrincessOrderSetting.ActivateLimitCount -
                TodayDeliveredCount;
        }
    }
    /// <summary>
    /// リミットを超えている
    /// </summary>
    public Boolean IsLimitOverTodayActivate
    {
        get {
            // Only a Ready order can be over the limit; an activated or delivered order reports
            // false.
            return PrincessOrderState == States.Ready && !(TodayRemainCount > 0);
        }
    }
    /// <summary>
    /// 変更タイミングを取り込み可能になったときの時間をとる
    /// </summary>
    public void resetTodayDeliveredCountInChangeDay() {
        // Only the day component of the stored time and the current time is compared. Now is then
        // stored for the next call.
        if (prevTime.Day != GameTime.Now.Day){
            pdata.todayDeliveredCount = 0;
        }
        prevTime = GameTime.Now;
    }

    // 失敗復帰引き継ぎ
    public void addAndTakeOverEnjoyment(PrincessOrderModel beforeOrder){
        // Takes the previous order's displayed enjoyment and adds a bonus: AddEnjoymentBase scaled
        // by the seconds left before its FailAt over FailSecond. The sum is rounded up and capped
        // at MaxEnjoyment. For example, 40 current, base 20, and 300 of 600 seconds left gives 40
        // + 10 = 50. After FailAt the remaining time is negative, so the bonus becomes a
        // deduction.
        Enjoyment = (int)Math.Ceiling((double)beforeOrder.CurrentEnjoyment + (Game.Mst.PrincessOrderSetting.AddEnjoymentBase * (beforeOrder.FailAt - GameTime.Now).TotalSeconds / Game.Mst.PrincessOrderSetting.FailSecond));
        if (Enjoyment > Game.Mst.PrincessOrderSetting.MaxEnjoyment) {
            Enjoyment = Game.Mst.PrincessOrderSetting.MaxEnjoyment;
        }
    }

    /// <summary>
    /// 依頼を達成するために必要なコスチュームリストを取得
    /// </summary>
    public Dictionary<KeyValuePair<int, int>, int> GetRequiredCostumeList(CostumeItemCollection costumeItems) {
        // Keys are (costume id, color id) pairs, and values are the full required amount, not the
        // shortfall. Products must be set; it stays null when the data had no products.
        var list = new Dictionary<KeyValuePair<int, int>, int>();
        for(var i = 0; i < Products.Count; ++i) {
            var costume = costumeItems.FindByMstCostume(Products[i].MstCostume);
            if(costume.AmountOfColor(Products[i].MstCostumeColor) < Products[i].Amount) {
                list.Add(new KeyValuePair<int, int>(costume.MstCostume.Id, Products[i].MstCostumeColor.Id), Products[i].Amount);
            }
        }

        return list;
    }

    /// <summary>
    /// 完了しているか。納品されたら完了状態
    /// </summary>
    public override bool IsComplete {
        get {
            return PrincessOrderState == States.Delivered;
        }
    }

    /// <summary>
    /// 有効か。アクティベータされた状態かつ削除時間を過ぎてないければ
    /// 有効です
    /// </summary>
    public override bool IsEnabled {
        get {
            // Unlike the base rule, this ignores EnabledAt. It depends only on being activated and
            // outside the failed window, so a recovered order counts as enabled again.
            return PrincessOrderState == States.Activated && ! IsFailed;
        }
    }

    /// <summary>
    /// 回復時間
    /// </summary>
    public GameTime RecoverAt {
        get {
            var setting = Game.Mst.PrincessOrderSetting;
            // ActivatedAt must have a value, or .Value throws. IsRecovered checks the Activated
            // state before reaching this. Example: FailSecond 600 and RecoverSecond 300 put
            // RecoverAt 900 seconds after activation.
            return ActivatedAt.Value + TimeSpan.FromSeconds(setting.FailSecond + setting.RecoverSecond);
        }
    }
    /// <summary>
    /// 失敗する時間。
    /// </summary>
    public GameTime FailAt {
        get { return ActivatedAt.Value + TimeSpan.FromSeconds(Game.Mst.PrincessOrderSetting.FailSecond); }
    }
    /// <summary>
    /// 依頼が失敗しているか
    /// FailAtより時間が経過しており回復時間に達していない場合失敗状態
    /// </summary>
    public bool IsFailed {
        get {
            if(! ActivatedAt.HasValue)
                return false;
            
            var nowTime = GameTime.Now;
            // Failed covers FailAt inclusive up to RecoverAt exclusive. With 600 and 300 seconds,
            // that is from 600 up to, but not including, 900 seconds after activation.
            return PrincessOrderState == States.Activated &&
                FailAt <= nowTime && nowTime < RecoverAt;
        }
    }
    /// <summary>
    /// 失敗状態から復帰したか
    /// </summary>
    public bool IsFailedToRecover {
        get {
            // The two windows never overlap, so equal values mean both are false: before failing,
            // or exactly at RecoverAt.
            if(IsFailed == IsRecovered)
                return false;
            
            // Returns true once, on the first recovered read that follows a read in the failed
            // window. It then clears the flag so later reads return false.
            if(prevFailedFlag && IsRecovered) {
                prevFailedFlag = false;
                return true;
            }

            // The flag is recorded only when exactly one of the two is true. It stores true during
            // failure and false on a recovered read with no failure before it.
            prevFailedFlag = IsFailed;
            return false;
        }
    }

    /// <summary>
    /// すべてもってる
    /// </summary>
    public bool IsPossible(CostumeItemCollection costumes)
    {
        for(var i = 0; i < Products.Count; ++i) {
            var p = Products[i];
            var m = costumes.FindByMstCostume(p.MstCostume);
            // The first product not held in enough of its color ends the check with false.
            if(! m.IsEnough(p.MstCostumeColor, p.Amount)) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// 注文ベント状態に変更
    /// </summary>
    public UniPromise.Promise<UniRx.Unit> Activate()
    {
        // Activation is recorded locally before the request, and FailAt and RecoverAt are measured
        // from this local time. The daily count rises on activation, not on delivery.
        pdata.activatedAt = GameTime.Now;
        pdata.princessOrderState = States.Activated;
        pdata.todayDeliveredCount++;
        return Api.PrincessOrderApi.Activate();
    }

    /// <summary>
    /// すべてのアイテムを持っている状態で完了命令。
    /// モデル状態を完了にしてAPIを叩く
    /// </summary>
    public override UniPromise.Promise<OrderModel> Complete()
    {
        // The order is marked delivered before the request, so IsComplete is true at once and
        // OrderCollection lookups stop returning it.
        pdata.princessOrderState = States.Delivered;
        // The reply is rebuilt as a PrincessOrderModel, so IsPrincessOrder stays true for the
        // resolved model.
        return Api.PrincessOrderApi.Complete().Select<OrderModel>(d => new PrincessOrderModel(d));
    }

    /// <summary>
    /// スキップ命令。モデル状態を変更しAPIを叩く
    /// </summary>
    public override UniPromise.Promise<OrderModel> Vend()
    {
        pdata.princessOrderState = States.Delivered;
        return Api.PrincessOrderApi.Vend().Select<OrderModel>(d => new PrincessOrderModel(d));
    }

    /// <summary>
    /// 商品をつくる
    /// </summary>
    public static UniPromise.Promise<PrincessOrderModel> Create()
    {
        return Api.PrincessOrderApi.Create().Select(d => new PrincessOrderModel(d));
    }

    /// <summary>
    /// 商品を回復させる
    /// </summary>
    public static UniPromise.Promise<PrincessOrderModel> Recover() {
        return Api.PrincessOrderApi.Recover().Select(d => new PrincessOrderModel(d));
    }

    /// <summary>
    /// 報酬をもらう
    /// </summary>
    public static UniPromise.Promise<PrincessOrderRewardModel> Reward() {
        return Api.PrincessOrderApi.Reward().Select(d => new PrincessOrderRewardModel(d));
    }
}
