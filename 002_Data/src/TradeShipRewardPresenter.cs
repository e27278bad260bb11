/*
 * Plays the reward flow when the trade ship reaches home or docks at a city. Receive stores the
 * city and picks the home chain or the city chain. Both chains first call
 * VoyageController.RewardReceive. They then wait on each promise step in turn: for a city, the
 * friendship panel and level-up sequences; for both, experience and rank gain, the diary window
 * and the retire check. Finally they add skill and ability points to every avatar on board and
 * reset the party's participated avatars. tradeCity is shared by all steps and cleared when the
 * chain ends, so a Receive should finish before the next one starts.
 */
using System.Collections.Generic;
using UniLinq;
using Model;
using UniRx;
using UnityEngine;
using UniPromise;


/// <summary>
/// 交易船ホーム到着時・寄港時の報酬獲得演出
/// </summary>
public class TradeShipRewardPresenter
{
    private MonoBehaviour context;
    private TradeShipModel tradeShip;
    /// <summary>
    /// Set by Receive and read by the city steps. It is reset to null in each chain's final Done.
    /// </summary>
    private TradeShipCityModel tradeCity;

    public TradeShipRewardPresenter(MonoBehaviour context, TradeShipModel tradeShip)
    {
        this.context = context;
        this.tradeShip = tradeShip;
    }

    /// <summary>
    /// 交易船ホーム到着時・寄港時の報酬獲得演出
    /// </summary>
    /// <returns>報酬獲得完了後</returns>
    public Promise<Unit> Receive(TradeShipCityModel tradeCity, Vector3 iconStartPosition)
    {
        this.tradeCity = tradeCity;

        // MstCity.IsHome alone decides which chain runs.
        if (tradeCity.MstCity.IsHome)
        {
            return ReceiveInHome(iconStartPosition)
                .Done(_ => this.tradeCity = null);
        }
        else
        {
            return ReceiveInCity(iconStartPosition)
                .Done(_ => this.tradeCity = null);
        }
    }

    /// <summary>
    /// 交易船ホーム到着時の報酬獲得演出
    /// </summary>
    /// <returns>報酬獲得完了後</returns>
    private Promise<Unit> ReceiveInHome(Vector3 iconStartPosition)
    {
        // Each Then waits for the previous step's promise to resolve. The Done callbacks run in
        // the order written, after the retire check.
        return TradeManager.VoyageController.RewardReceive()
            .Then(_ => LevelAndRankUpEventFlow(iconStartPosition, tradeShip.Voyage.Reward.ExpPoint, tradeShip.Voyage.Reward.RankPoint))
            .Then(_ => ShowDiary())
            .Then(_ => CheckRetire())
            .Done(_ => { if (!tradeShip.Voyage.IsRetiredComplete) AddSkillPoint(); })
            .Done(_ => AddAbilityPoint())
            .Done(_ =>
            {
                if (Game.User.TradeShip.CurrentCityParty != null)
                {
                    Game.User.TradeShip.CurrentCityParty.CreateOrClearParticipatedAvatars();
                }
            })
            .AddTo(context);
    }

    /// <summary>
    /// 交易船ホーム以外の到着時の報酬獲得演出
    /// </summary>
    /// <returns>報酬獲得完了後</returns>
    private Promise<Unit> ReceiveInCity(Vector3 iconStartPosition)
    {
        // These values are read before RewardReceive runs, so the panel animates from the old
        // state and the level-up step can compare old and new levels.
        var cityName = tradeCity.MstCity.Name;
        var beforeLevel = tradeCity.FriendshipLevel;
        var beforePoint = TradeDecorator.FriendshipPointCurrent(tradeCity);
        var beforePointMax = TradeDecorator.FriendshipPointMax(tradeCity);
        var levelMax = tradeCity.CityLevelMax;
        return TradeManager.VoyageController.RewardReceive()
            .Then(_ => PointIncreaseFlow(iconStartPosition, cityName, beforeLevel, beforePoint, beforePointMax, levelMax))
            .Then(_ => FriendLevelUpEventFlow(beforeLevel, tradeCity.FriendshipLevel))
            .Then(_ => LevelAndRankUpEventFlow(iconStartPosition, tradeShip.Voyage.Reward.ExpPoint, tradeShip.Voyage.Reward.RankPoint))
            .Then(_ => ShowDiary())
            .Then(_ => CheckRetire())
            .Done(_ => AddSkillPoint())
            .Done(_ => AddAbilityPoint())
            .Done(_ =>
            {
                if (Game.User.TradeShip.CurrentCityParty != null)
                {
                    Game.User.TradeShip.CurrentCityParty.CreateOrClearParticipatedAvatars();
                }
            })
            .Done(_ => TradeManager.BGM.InToCity())
            .AddTo(context);
    }

    /// <summary>
    /// 交易後のスキルポイント加算
    /// </summary>
    private void AddSkillPoint()
    {
        // Both skill types take their base amounts from the ocean route of the current voyage.
        var oceanRoute = tradeShip.Voyage.MstOceanRoute;
        AddSkillPoint(Skill.Type.Talking, oceanRoute.RewardTalkingPoint);
        AddSkillPoint(Skill.Type.Voyaging, oceanRoute.RewardVoyagingPoint);
    }

    /// <summary>
    /// スキルの種類、獲得スキルポイントをもとに、アバター全員のスキルポイントを加算
    /// </summary>
    private void AddSkillPoint(Skill.Type skillType, int gainedSkillPoint)
    {
        // ToList snapshots the avatars before each one is updated.
        Game.User.TradeShip.AvatarContainers.Select(ac => ac.Avatar).ToList().ForEach(am => AddSkillPoint(am, skillType, gainedSkillPoint));
    }

    /// <summary>
    /// アバターの知力、スキルの種類、獲得スキルポイントをもとに、加算スキルポイントを求めてアバターのスキルポイントに加算
    /// </summary>
    private void AddSkillPoint(AvatarModel avatar, Skill.Type skillType, int gainedSkillPoint)
    {
        // スキルポイント加算値を計算（キャラクターの能率値で加算値は増える）
        var upValue = Skill.GainedSkillPoint(gainedSkillPoint, avatar.ability.intelligence);

        // 加算実行
        var result = avatar.skill.SkillPointAddition(skillType, upValue);
        // A false result skips both the message and the skill record update.
        if (!result) return;

        // 加算メッセージ
        string skillName = AvatarDecorator.SkillText(skillType);
        var message = Localization.Format("SimpleMessage.SkillUp", avatar.name, skillName);
        SingletonBehaviour<SimpleMessageNotifier>.Instance
            .AddWithAvatarCategory(avatar.id.Value, message);

        avatar.UpdateSkillRecord();
    }

    /// <summary>
    /// 獲得した魅力・知力・体力をアバター全員に加算
    /// </summary>
    private void AddAbilityPoint()
    {
        Game.User.TradeShip.AvatarContainers.Select(ac => ac.Avatar).ToList().ForEach(am => AddAvatarAbility(am));
    }

    /// <summary>
    /// 交易船に載っている、指定したアバターの魅力・知力・体力の現在の値を更新
    /// </summary>
    private void AddAvatarAbility(AvatarModel avatar)
    {
        // Sums, for this avatar only, the ability differences across every voyage event. For
        // example, charm entries of +2 and +3 give 5.
        List<TradeShipVoyageEventModel> events = tradeShip.Voyage.VoyageEvents;
        // 獲得した魅力・知力・体力の合計値
        int charmTotal = events.Sum(e => e.AvatarAbilityDiffModels.Where(d => d.AvatarId == avatar.id.Value).Sum(a => a.Charm));
        int intelligenceTotal = events.Sum(e => e.AvatarAbilityDiffModels.Where(d => d.AvatarId == avatar.id.Value).Sum(a => a.Intelligence));
        int vitalityTotal = events.Sum(e => e.AvatarAbilityDiffModels.Where(d => d.AvatarId == avatar.id.Value).Sum(a => a.Vitality));
        // Only a positive total is applied. A net of +2 and −5 = −3 leaves the ability unchanged
        // and shows no message.
        if (charmTotal > 0)
        {
            avatar.ability.charm += charmTotal;
            CreateAbilityUpMessage(avatar, AvatarDecorator.AbilityCharmText());
        }
        if (intelligenceTotal > 0)
        {
            avatar.ability.intelligence += intelligenceTotal;
            CreateAbilityUpMessage(avatar, AvatarDecorator.AbilityIntelligenceText());
        }
        if (vitalityTotal > 0)
        {
            avatar.ability.vitality += vitalityTotal;
            CreateAbilityUpMessage(avatar, AvatarDecorator.AbilityVitalityText());
        }
    }

    /// <summary>
    /// Queues a per-avatar notice naming the avatar and the ability that rose.
    /// </summary>
    private void CreateAbilityUpMessage(AvatarModel avatar, string typeName)
    {
        var message = Localization.Format("SimpleMessage.AbilityUp", avatar.name, typeName);
        SingletonBehaviour<SimpleMessageNotifier>.Instance
            .AddWithAvatarCategory(avatar.id.Value, message);
    }

    //------- 上陸時イベントここから

    private Promise<Unit> PointIncreaseFlow(Vector3 iconStartPosition, string cityName, int beforeLevel, int beforePoint, int beforePointMax, int levelMax)
    {
        // The panel is skipped when no friendship points were earned or when the city was already
        // at maximum level before the reward.
        if (tradeShip.Voyage.Reward.FriendshipPoint <= 0
            || tradeCity.MaxFriendshipLevel == beforeLevel)
        {
            return new ResolvedPromise<Unit>(Unit.Default);
        }

        // Resolves only when the panel reports that its point animation has finished.
        var p = new UniPromise.Deferred<Unit>();
        var ui = SingletonBehaviour<UIManager>.Instance.PresentUI<TradeCityFriendshipPanel>();
        ui.Initialize(cityName, beforeLevel, beforePoint, beforePointMax, levelMax);
        ui.AddPoint(iconStartPosition, tradeCity, tradeShip.Voyage.Reward.FriendshipPoint);
        ui.OnAddPointFinishObservable().Subscribe(_ => p.Resolve(Unit.Default)).AddTo(context);
        return p;
    }
    
    private Promise<Unit> FriendLevelUpEventFlow(int beforeLevel, int afterLevel)
    {
        if (afterLevel > beforeLevel)
        {
            var p = new UniPromise.Deferred<Unit>();
            // Queues the level-up sequence and any route-opening sequences, then starts
            // SequenceManager. The promise resolves from its completion callback.
            CreateFriendshipLevelUpEvent(beforeLevel);
            CreateActivateOceanRouteEvent(beforeLevel);
            SingletonBehaviour<SequenceManager>.Instance.StartSequence(()=>p.Resolve(Unit.Default));
            return p;
        }  
        else
        {
            return new ResolvedPromise<Unit>(Unit.Default);
        }
    }

    private Promise<Unit> LevelAndRankUpEventFlow(Vector3 iconStartPosition, int exp, int rankPoint)
    {
        var p = new UniPromise.Deferred<Unit>();
        // Both calls return null when they have nothing to play. If either returns a sequence,
        // this step waits for it.
        var levelUpSequence = IngameController.Instance.AddExp(tradeShip.Voyage.Reward.ExpPoint, iconStartPosition, IconLauncher.Type.Homing);
        var rankUpSequence = IngameController.Instance.AddRankPoint(tradeShip.Voyage.Reward.RankPoint, iconStartPosition, IconLauncher.Type.Homing);

        if(levelUpSequence == null && rankUpSequence == null)
        {
            return new ResolvedPromise<Unit>(Unit.Default);
        }

        // Checks every frame. The first frame on which SequenceManager is empty resolves the
        // promise once.
        Observable.EveryUpdate()
            .SkipWhile(_ => !SingletonBehaviour<SequenceManager>.Instance.Empty).Take(1)
            .Subscribe(_ => p.Resolve(Unit.Default)).AddTo(context);
        return p;
    }

	/// <summary>
	/// 交易友好度の上位レベルを獲得したことを知らせる演出を作る
	/// </summary>
    private void CreateFriendshipLevelUpEvent(int beforeLevel)
    {
        // Uses Interrupt rather than Generate, which the route sequences below use.
        var e = SingletonBehaviour<SequenceManager>.Instance.Interrupt<SequenceTradeFriendshipLevelUp>();
        e.SetParameters(tradeCity.MstCity, beforeLevel, tradeCity.FriendshipLevel);
    }

	/// <summary>
	/// 交易友好度の上位レベルを獲得したことで開通する新たな交易航路があれば、知らせる演出を作る
	/// </summary>
    private void CreateActivateOceanRouteEvent(int beforeLevel)
    {
        // 交易都市友好度レベルが上がっていたら、演出を発生させる
        var activateOceanRoutes = MstCityFriendshipActivation.GetActivateOceanRoutes(tradeCity, beforeLevel, tradeCity.FriendshipLevel);
        // Creates one sequence per newly opened route. An empty list creates none.
        foreach(var m in activateOceanRoutes)
        {
            var a = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceTradeActivateOceanRoute>(false, false);
            a.SetParameters(m);
        }
    }

    private Promise<Unit> ShowDiary()
    {
        var p = new UniPromise.Deferred<Unit>();
        var diaryWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<TradeVoyageDiaryWindow>();
        diaryWindow.Initialize(true);
        // The next step starts only after the diary window has disappeared.
        diaryWindow.OnDisappeared = () => p.Resolve(Unit.Default);
        return p;
    }

    private Promise<Unit> CheckRetire()
    {
        var p = new UniPromise.Deferred<Unit>();
        // Resolves when AvatarEventChecker invokes its callback, so the points are added only
        // after this check.
        SingletonBehaviour<AvatarEventChecker>.Instance.CheckTradeEvent(_ => p.Resolve(Unit.Default));
        return p;
    }
}
