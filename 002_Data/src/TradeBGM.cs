/*
 * Chooses the background music for trade mode from one reactive value, current. The constructor
 * subscribes to TradeManager.State.IsTradeMode: turning trade mode on runs EnterTradeMode, and
 * turning it off sets Home. The public methods change current only while trade mode is on.
 * ChangeBGM plays each value only after a one-frame throttle. All subscriptions are added to
 * TradeManager.Instance, so that instance and State must exist before this is constructed.
 */
using UniRx;


public class TradeBGM
{
    private enum BGM
    {
        Home,
        Voyage,
        City,
        Happning,
        None
    }
    /// <summary>
    /// Every write goes through ThrottleFrame(1). If Happning and then Voyage are set in the same
    /// frame, only Voyage reaches ChangeBGM.
    /// </summary>
    private ReactiveProperty<BGM> current = new ReactiveProperty<BGM>();

    public TradeBGM()
    {
        var state = TradeManager.State;

        state.IsTradeMode.Where(m => m)
            .Subscribe(_ => EnterTradeMode())
            .AddTo(TradeManager.Instance);

        state.IsTradeMode.Where(m => !m)
            .Subscribe(_ => current.Value = BGM.Home)
            .AddTo(TradeManager.Instance);

        current.ThrottleFrame(1)
            .Subscribe(ChangeBGM)
            .AddTo(TradeManager.Instance);
    }

    /// <summary>
    /// 交易モードに入ったタイミングでBGMを変える
    /// </summary>
    private void EnterTradeMode()
    {
        var tradeShip = Game.User.TradeShip;
        if(tradeShip.IsHome){
            return;
        }

        var happening = tradeShip.Voyage.CurrentEvent;
        // An active event that is not out-of-fuel, broken-ship or retire leaves the current music
        // unchanged.
        if(happening != null && !happening.IsOutOfFuel 
            && !happening.IsBrokenShip 
            && !happening.IsRetire) {
            return;
        }

        // A city arrival switches to the city track only once the reward has been received. Before
        // that, the voyage track plays.
        if(tradeShip.IsCity && tradeShip.Voyage.IsRewardReceived)
        {
            // 報酬受け取り後にこのメソッドが来た場合は到着しているので都市BGM
            current.Value = BGM.City;
        }
        else
        {
            current.Value = BGM.Voyage;
        }
    }

    private void ChangeBGM(BGM bgm)
    {
        switch (bgm)
        {
            case BGM.Home:
                SoundUtil.PlayBGMWithUserRank(Game.User.Rank.Level);
                break;
            case BGM.Voyage:
                SingletonBehaviour<BgmManager>.Instance.Play("VOYAGE", true);
                break;
            case BGM.City:
                SingletonBehaviour<BgmManager>.Instance.Play("TRADE_CITY", true);
                break;
            case BGM.Happning:
                SingletonBehaviour<BgmManager>.Instance.Play("HAPPENING", true);
                break;
            case BGM.None:
                SingletonBehaviour<BgmManager>.Instance.Stop();
                break;
        }
    }

    public void InToCity()
    {
        // Each public setter is a no-op outside trade mode, so only the IsTradeMode subscriptions
        // pick the music then.
        if(!TradeManager.State.IsTradeMode.Value){
            return;
        }

        current.Value = BGM.City;
    }

    public void EnterHappning()
    {
        if(!TradeManager.State.IsTradeMode.Value){
            return;
        }
        current.Value = BGM.Happning;
    }

    public void ExitHappning()
    {
        if(!TradeManager.State.IsTradeMode.Value){
            return;
        }
        current.Value = BGM.Voyage;
    }

    public void Stop()
    {
        if(!TradeManager.State.IsTradeMode.Value) {
            return;
        }
        current.Value = BGM.None;
    }
}
