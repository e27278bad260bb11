/*
 * Holds the user's state, built from a server record plus master data, and exposes it through
 * clamped properties and promise-based server calls. The base constructor copies the plain
 * sections, putting empty defaults in place of absent ones, and resolves the rank. The Modernize
 * constructor then builds the collections, the trade ship model and the action objects, each of
 * which is given this instance and so reads and changes the same state. Server-backed methods
 * write to the local record in their Done callbacks. The file also wraps a user profile record and
 * the video ad reward record.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UniLinq;
using Model;

//ユーザー
public class UserModel : IIdentifiedModel
{
    /// <summary>
    /// Upper caps for the Money, Crystal, ExpPoint and RankPoint setters; values above them are
    /// clamped down instead of rejected.
    /// </summary>
    public static readonly int MoneyMax = 999999999;
    public static readonly int CrystalMax = 999999999;
    public static readonly int ExpPointMax = 2080591079;
    public static readonly int RankPointMax = 999999999;

    //評判
    public Popularity popularity;

    //보충 튜토리얼 완료 상태
    public List<SupplementalTutorialModel> supplementalTutorials;

    //룰렛 이력
    public List<UserRoulette> roulettes;

    //称号ステータス
    public AchievementTrackerCollection achievementTrackers;

    //設定
    public UserSettings settings;

    //タイムセールデータ
    public TimeSale timeSale;

    //福袋セールデータ
    public AssortmentSale assortmentSale;

    //動画広告報酬
    public VideoRewardModel VideoReward;

    //ログインボーナス
    public UserLoginBonus loginBonus;

    //NPCの結婚パートナー
    public List<NpcSpouseScheduleModel> NpcSpouseSchedules;

    public ParadeBundleModel ParadeBundle;

    public TradeShipModel TradeShip;

    //通知ボックス
    public NotificationModel notification;

    //空の交易船
    public TradeShipAction TradeShipAction { get; private set; }

    //遠洋の交易船
    public TradeShipVoyageAction TradeShipVoyageAction { get; private set; }

    //コンテナ交換
    public TradeShipContainerAction TradeShipContainerAction { get; private set; }

    //空の交易船 補修加工
    public TradeShipRepairAction TradeShipRepairAction { get; private set; }

    //空の交易船 貴金属加工
    public TradeShipOrderAction TradeShipOrderAction { get; private set; }

    //土地へ移動
    public TradeShipCityAction TradeShipCityAction { get; private set; }

    //------------

    public UserSubStatusModel subStatus;

    //アバター
    public AvatarCollection Avatars;


    //--------------------
    //--Catastrophe



    //プロポーザル候補
    public ProposalCollection Proposals;

    //街づくり施設
    public FacilityCollection Facilities;

    //街づくり未設置施設の保管
    public StoredFacilityCollection StoredFacilities;

    //倉庫
    public ItemCollection Items;

    //着せ替えアイテムのチケット
    public CostumeItemCollection Costumes;


    public CityPartyAction CityPartyAction { get; private set; }

    //---

    private Data.User data;

    public UserModel(Data.User data, Model.Mst mst)
    {
        // Most properties read and write this record directly, so setters below change it in
        // place.
        this.data = data;

        // Each absent section gets an empty default so later code can use it without null checks;
        // VideoReward is the exception and stays null until PrepareVideoReward creates one.
        this.achievementTrackers = (data.achievementTrackers != null) ? data.achievementTrackers : new AchievementTrackerCollection();
        this.popularity = (data.popularity != null) ? data.popularity : new Model.Popularity();
        this.roulettes = (data.roulettes != null) ? data.roulettes : new List<UserRoulette>();
        this.settings = (data.settings != null) ? data.settings : new UserSettings();
        this.supplementalTutorials = (data.supplementalTutorials != null) ? data.supplementalTutorials : new List<SupplementalTutorialModel>();
        this.timeSale = (data.timeSale != null) ? data.timeSale : new Model.TimeSale();
        this.assortmentSale = (data.assortmentSale != null) ? data.assortmentSale : new Model.AssortmentSale();
        this.VideoReward = (data.videoReward != null) ? new VideoRewardModel(data.videoReward) : null;
        // Spouse schedules and parades start empty here whatever the server record holds.
        NpcSpouseSchedules = new List<NpcSpouseScheduleModel>();
        this.ParadeBundle = ParadeBundleModel.EmptyBundle;
        this.loginBonus = (data.loginBonus != null) ? data.loginBonus : new UserLoginBonus();
        this.notification = ((this.notification != null) ? this.notification : new NotificationModel(data.notification));
        this.subStatus = (data.subStatus != null) ? new UserSubStatusModel(data.subStatus) : this.subStatus;

        // Rank is set here and afterwards only by the RankPoint setter.
        Rank = mst.Ranks.FetchById(data.status.mstRankId);
    }


    //[Catastrophe]
    public UserModel(Model.Modernize modernize, Model.Mst mst) : this(modernize.user, mst)
    {
        // The base constructor has already run, so data and Rank are set before the collections
        // are built.
        this.Avatars = new AvatarCollection(modernize.avatars);
        this.Proposals = new ProposalCollection(modernize.proposals);
        this.Facilities = new FacilityCollection(modernize.facilities);
        this.StoredFacilities = new StoredFacilityCollection(modernize.storedFacilities);
        this.Items = new ItemCollection(modernize.items);
        this.Costumes = new CostumeItemCollection(modernize.costumes);
        this.TradeShip = new TradeShipModel(this, modernize.tradeShip);

        // The action objects are created after TradeShip and the collections are assigned, and
        // each is given this instance.
        this.TradeShipAction = new TradeShipAction(this);
        this.TradeShipVoyageAction = new TradeShipVoyageAction(this);
        this.TradeShipContainerAction = new TradeShipContainerAction(this);
        this.TradeShipRepairAction = new TradeShipRepairAction(this);
        this.TradeShipOrderAction = new TradeShipOrderAction(this);
        this.TradeShipCityAction = new TradeShipCityAction(this);
        this.CityPartyAction = new CityPartyAction(this);
    }


    public int Id
    {
        get
        {
            return data.id;
        }
    }

    public string Nickname
    {
        get
        {
            return data.nickname;
        }
    }

    //[Catastrophe]
    public string UserCode
    {
        get
        {
            return data.userCode;
        }
    }

    //[Catastrophe]
    public bool AgreedToTerms
    {
        get
        {
            return data.agreedToTerms;
        }
    }

    public int Money
    {
        get { return data.status.money; }
        // Clamped to 0..MoneyMax, so spending more than is held stores 0 rather than a negative
        // balance; for example 100 minus 250 leaves 0.
        set { data.status.money = Mathf.Clamp(value, 0, UserModel.MoneyMax); }
    }

    public int Crystal
    {
        get { return data.status.crystal; }
        set { data.status.crystal = Mathf.Clamp(value, 0, UserModel.CrystalMax); }
    }

    public int ExpPoint
    {
        get { return data.status.expPoint; }
        set
        {
            // The cap is the experience listed for the level just below the rank's level limit,
            // further bounded by ExpPointMax; for a limit of 30 that is level 29's ExpPoint. Level
            // is then recomputed from the clamped value, so it follows ExpPoint set through here.
            int limit = Model.MstLevel.FindByLevel(Rank.UserLevelLimit - 1).ExpPoint;
            data.status.expPoint = Mathf.Clamp(value, 0, Mathf.Min(limit, ExpPointMax));
            data.status.level = Model.MstLevel.LevelForExpPoint(data.status.expPoint).Level;
        }
    }

    public int Level
    {
        get { return data.status.level; }
    }

    public int RankPoint
    {
        get { return data.status.rankPoint; }
        set
        {
            // After clamping, the rank is derived from the points and its id is written back into
            // the record, keeping Rank and mstRankId in step.
            data.status.rankPoint = Mathf.Clamp(value, 0, UserModel.RankPointMax);

            Rank = Model.MstRank.RankForPoint(data.status.rankPoint);
            data.status.mstRankId = Rank.Id;
        }
    }

    public Model.MstRank Rank { get; private set; }

    public int LayoutCapacity
    {
        get { return data.subStatus.layoutCapacity; }
    }

    //お金足りてるか
    public bool IsEnoughMoney(int amount)
    {
        // A cost equal to the balance counts as enough.
        return amount <= this.Money;
    }

    //クリスタル足りてるか
    public bool IsEnoughCrystal(int amount)
    {
        return amount <= this.Crystal;
    }

    public bool IsLevelRestricted
    {
        // True once Level reaches the rank's level limit.
        get { return Level >= Rank.UserLevelLimit; }
    }

    public bool IsRankMax
    {
        get
        {
            // If any higher rank level exists the rank is not max; only on the top rank are the
            // points compared with that rank's RangeMax.
            var nextRank = Model.MstRank.FindByRankLevel(Rank.Level + 1);
            if (nextRank != null)
            {
                return false;
            }

            var currentRank = Model.MstRank.FindByRankLevel(Rank.Level);
            return currentRank.RangeMax <= RankPoint;
        }
    }

    //ニックネーム変更
    public UniPromise.Promise<string> ChangeNickname(string nickname)
    {
        // The local nickname takes the name the server returns, not the argument.
        return Api.UserApi.ChangeNickname(nickname).Done(name => data.nickname = name);
    }

    public virtual UserProfileModel AsPlayer()
    {
        // The player's own profile is built with both friend flags false.
        return AsPlayer(false, false);
    }

    protected UserProfileModel AsPlayer(bool readFriend, bool gameFriend)
    {
        Data.UserProfile p = new Data.UserProfile
        {
            id = Id,
            nickname = Nickname,
            level = Level,
            mstRankId = Rank.Id,
            isRealFriend = readFriend,
            isGameFriend = gameFriend,
        };

        return new UserProfileModel(p);
    }

    public UniPromise.Promise<VideoRewardModel> PrepareVideoReward()
    {
        // A new reward is requested when none exists or the current one was already received;
        // otherwise the current one is returned in an already resolved promise with no server
        // call.
        if (VideoReward == null || VideoReward.IsReceived)
        {
            return VideoRewardModel.Create().Done(m => VideoReward = m);
        }
        return new UniPromise.ResolvedPromise<VideoRewardModel>(VideoReward);
    }

    //私生活アバターを迎え入れる
    public UniPromise.Promise<AvatarModel> AdoptAvatar(NpcAvatarModel npcAvatar, bool force = false)
    {
        // force picks ForceAdopt over Adopt; either way the adoption time is stored before the
        // promise is narrowed to the adopted avatar.
        return (!force ? Api.AvatarAdoptableApi.Adopt(npcAvatar) : Api.AvatarAdoptableApi.ForceAdopt(npcAvatar))
            .Done(d => data.timer.lastAdoptedAt = d.lastAdoptedAt)
            .Select(d => d.avatar);
    }

    public GameTime LastAdoptedAt
    {
        get { return data.timer.lastAdoptedAt; }
    }

    public int HouseCapacityWithBonus
    {
        get
        {
            int result = Facilities.MyHouse.Capacity;
            // The bonus counts only while the expansion has not yet ended.
            if (IsHouseExpanded)
            {
                result += Game.Mst.Config.HouseBonusExpansion.amount;
            }
            return result;
        }
    }

    public GameTime? HouseExpandUntil
    {
        get { return data.timer.houseExpandUntil; }
    }

    public bool IsHouseExpanded
    {
        // No end time means not expanded; otherwise this stays true until GameTime.Now reaches the
        // end time.
        get { return data.timer.houseExpandUntil != null && GameTime.Now < data.timer.houseExpandUntil.Value; }
    }

    public UniPromise.Promise<GameTime> HouseBonusExpand(int category, bool isRenewal)
    {
        return Api.BonusExpansionApi.HouseBonusExpand(category, isRenewal)
        .Done(expandUntil => data.timer.houseExpandUntil = expandUntil);
    }

    public void AddFacility(FacilityModel facility)
    {
        // Adds without touching storage, unlike SetFacility.
        Facilities.Add(facility);
    }

    //庭園に施設を設定
    public void SetFacility(FacilityModel facility)
    {
        // Placing moves one unit out of storage and UnsetFacility moves it back, so
        // AmountOfHavingFacility gives the same total before and after either.
        Facilities.Add(facility);
        StoredFacilities.DecreaseAmount(facility.mstFacilityId, 1);
    }

    //庭園から施設を解除
    public void UnsetFacility(FacilityModel facility)
    {
        Facilities.Remove(facility);
        StoredFacilities.IncreaseAmount(facility.mstFacilityId, 1);
    }

    //施設利用枠の取得・計算
    public int AmountOfHavingFacility(int mstFacilityID)
    {
        return Facilities.AmountOfFacility(mstFacilityID) + StoredFacilities.AmountOfFacility(mstFacilityID);
    }

    public int UniversityTopCount
    {
        get { return data.subStatus.universityTopCount; }
    }

    //大学の有効化チェック
    public bool IsActivateUniversity(MstUniversity mst)
    {
        // Both the player level and the rank level must reach the university's requirements.
        return Level >= mst.RequiredLevel && Rank.Level >= mst.RequiredRankLevel;
    }

    public bool IsUniversityAvailable()
    {
        return Rank.Level >= Game.Config.University.requiredRank;
    }

    public void IncrementalUniversityTopCount()
    {
        // These counters change only locally, with no server call here.
        data.subStatus.universityTopCount++;
    }

    public void IncrementLayoutCapacity()
    {
        data.subStatus.layoutCapacity++;
    }

    //튜토리얼 진행 상태
    public TutorialStates TutorialState
    {
        get { return data.tutorialState; }
    }

    //튜토리얼 중인지 확인
    public bool InTutorial
    {
        // Any state other than FINISHED counts as still in the tutorial.
        get { return TutorialState != TutorialStates.FINISHED; }
    }

    public void TutorialCompleteOne()
    {
        // Once finished, no further step is taken.
        if (!InTutorial) return;

        var next = TutorialStates.FINISHED;
        // All enum values are sorted and the first one above the current state becomes next; if
        // none is larger, FINISHED is kept. For example, with values 0, 1 and 2 and current 0, the
        // state becomes 1.
        var results = new List<TutorialStates>((TutorialStates[])System.Enum.GetValues(typeof(TutorialStates)));
        results.Sort((p, q) => p.CompareTo(q));
        foreach (var result in results)
        {
            if (result > this.TutorialState)
            {
                next = result;
                break;
            }
        }

        data.tutorialState = next;
    }

    public void TutorialCompleteAll()
    {
        TutorialModel.Done();
        this.notification.Set(NotificationModel.Type.Information, true);
    }

    //補充チュートリアルが実行済みか確認
    public bool IsDoneSupplementalTutorial(SupplementalTutorialModel.Categories c)
    {
        // A supplemental tutorial counts as done when any record of its category exists.
        return supplementalTutorials.Exists(s => s.Category == c);
    }

    //最初のクリスタル購入イベントをアクティブに
    public bool IsFirstCrystalSaleActive(string afterProductId)
    {
        // The sale stays active until PurchasedFirstCrystalSale records a purchase for that
        // product id.
        return !data.firstCrystalSales.Exists(s => s.productId == afterProductId);
    }

    //最初のクリスタル購入イベント購入終了
    public void PurchasedFirstCrystalSale(string afterProductId)
    {
        data.firstCrystalSales.Add(new Data.UserFirstCrystalSale { productId = afterProductId });
    }

    //最初のロールセールを再生した
    public void PlayRouletteSale(OprRoulette roulette)
    {
        // Each roulette is recorded at most once, so repeated plays add no duplicates.
        if (!roulettes.Exists(r => r.oprRouletteId == roulette.id))
        {
            roulettes.Add(new UserRoulette(roulette.id));
        }
    }

    //最初のロールセールを再生して確認
    public bool IsPlayedRouletteSale(OprRoulette roulette)
    {
        // Counts as played only while the sale is active, a play is recorded and
        // ExistsPassedResetAt is false; once it turns true this returns false and GetRoulettePrice
        // offers the sale price again.
        if (!roulette.IsSaleActive) return false;

        if (!roulettes.Exists(r => r.oprRouletteId == roulette.id)) return false;

        if (roulette.ExistsPassedResetAt) return false;

        return true;
    }


    // Returns a price of a roulette.
    public int GetRoulettePrice(OprRoulette oprRoulette, bool isMultiple = false)
    {
        // The regular price applies when no sale is active or the sale was already played;
        // otherwise the sale price is used, chosen by isMultiple.
        if (!oprRoulette.IsSaleActive) return oprRoulette.price;

        // If the sale price already had been went through.
        if (IsPlayedRouletteSale(oprRoulette)) return oprRoulette.price;

        return oprRoulette.Sale.GetPrice(isMultiple);
    }

    //利用規約の同意
    public UniPromise.Promise<Unit> AgreeToTerms()
    {
        return Api.UserApi.AgreeToTerms().Done(_ => data.agreedToTerms = true);
    }

    //ホームボックスのタイムラインデータを更新
    public UniPromise.Promise<Unit> UpdateNotification(NotificationModel notification)
    {
        // After the server update, the field is replaced with a new model built from the passed
        // one rather than with that instance itself.
        return notification.UpdateNotification().Done(_ => this.notification = new NotificationModel(notification));
    }

    /// <summary>
    /// Merges a server snapshot into local state: facilities absent from it are removed, matches by
    /// Id are overwritten in place and the rest added; stored facilities are merged the same way
    /// keyed by mstFacilityId; avatar work and skill are then overwritten or cleared per avatar.
    /// </summary>
    public UniPromise.Promise<Unit> Overwrite(FacilitiesAndStoredFacilities facilitiesAndStoredFacilities)
    {
        // Removal runs before the merge loop, so the lookups below see only facilities that remain
        // in the snapshot.
        Facilities.FindAll(f => !facilitiesAndStoredFacilities.facilities.Exists(nf => nf.Id == f.Id)).ForEach(Facilities.Remove);
        foreach (var newFacility in facilitiesAndStoredFacilities.facilities)
        {
            var f = Facilities.Find(fa => fa.Id == newFacility.Id);
            if (f != null)
            {
                f.Overwrite(newFacility);
            }
            else
            {
                Facilities.Add(newFacility);
            }
        }
        StoredFacilities.RemoveAll(f => !facilitiesAndStoredFacilities.storedFacilities.Exists(nf => nf.mstFacilityId == f.mstFacilityId));
        foreach (var newStored in facilitiesAndStoredFacilities.storedFacilities)
        {
            var s = StoredFacilities.Find(sa => sa.mstFacilityId == newStored.mstFacilityId);
            if (s != null)
            {
                s.Overwrite(newStored);
            }
            else
            {
                StoredFacilities.Add(newStored);
            }
        }

        foreach (var avatarPartial in facilitiesAndStoredFacilities.avatarPartials)
        {
            var avatar = Avatars.Find(a => a.id == avatarPartial.avatarId);
            // Partials for avatars not held locally are skipped.
            if (avatar == null) continue;

            // A missing local part is created before overwriting; a null part in the snapshot
            // clears existing local data instead of leaving it stale.
            if (avatarPartial.work != null)
            {
                if (avatar.work == null) avatar.work = new AvatarModel.Work();
                avatar.work.Overwrite(avatarPartial.work);
            }
            else if (avatar.work != null)
            {
                avatar.work.Clear();
            }

            if (avatarPartial.skill != null)
            {
                if (avatar.skill == null) avatar.skill = new Skill();
                avatar.skill.Overwrite(avatarPartial.skill);
            }
            else if (avatar.skill != null)
            {
                avatar.skill.Clear();
            }
        }

        // All work above is synchronous, so an already resolved promise is returned for callers
        // that chain on it.
        return new UniPromise.ResolvedPromise<Unit>(Unit.Default);
    }
}

// マイアバターのプロフィール
public class UserProfileModel
{
    Data.UserProfile data;

    public UserProfileModel(Data.UserProfile data)
    {
        this.data = data;
    }

    public int Id
    {
        get { return data.id; }
    }

    public string Nickname
    {
        get { return data.nickname; }
    }

    public GameTime LastAccessedAt
    {
        get { return data.lastAccessedAt; }
    }

    public Model.MstRank MstRank
    {
        // The rank is looked up on each access rather than cached.
        get { return Model.MstRank.FindByID(data.mstRankId); }
    }

    public int Level
    {
        get { return data.level; }
    }

    public bool IsRealFriend
    {
        get { return data.isRealFriend; }
    }

    public bool IsGameFriend
    {
        get { return data.isGameFriend; }
    }

    public AvatarModel HeadAvatar
    {
        get { return data.headAvatar; }
    }

    public bool IsFriend
    {
        // IsFriend needs either flag, IsBothFriend needs both.
        get { return IsRealFriend || IsGameFriend; }
    }

    public bool IsBothFriend
    {
        get { return IsRealFriend && IsGameFriend; }
    }
}

//動画広告報酬
public class VideoRewardModel : IIdentifiedModel
{
    Data.VideoReward data;

    public VideoRewardModel(Data.VideoReward data)
    {
        Update(data);
    }

    public int Id
    {
        get { return data.id; }
    }

    public bool IsCompleted
    {
        get { return data.completed; }
    }

    public bool IsReceived
    {
        get { return data.received; }
    }

    public bool IsCrystalReward
    {
        // The reward type depends on which nullable field the server filled; the amounts read 0
        // when their field is null.
        get { return data.crystal.HasValue; }
    }

    public bool IsItemReward
    {
        get { return data.mstItemId.HasValue; }
    }

    public int CrystalAmount
    {
        get { return data.crystal.GetValueOrDefault(); }
    }

    public int ItemAmount
    {
        get { return data.itemAmount.GetValueOrDefault(); }
    }

    public MstItem MstItem { get; private set; }

    public bool IsCrystalMushroomType
    {
        get { return data.mushroomType == MushroomType.Crystal; }
    }

    void Update(Data.VideoReward data)
    {
        this.data = data;

        // The item master is resolved whenever the record is replaced, and is null for rewards
        // without an item id.
        MstItem = data.mstItemId.HasValue ? Game.Mst.Items.FetchById(data.mstItemId.Value) : null;
    }

    public static UniPromise.Promise<VideoRewardModel> Create()
    {
        return Api.VideoRewardApi.Create()
            .Select(d => new VideoRewardModel(d));
    }

    public UniPromise.Promise<VideoRewardModel> Complete()
    {
        // The server's reply replaces the record and this same instance is returned, so other
        // holders of it see the change.
        return Api.VideoRewardApi.Complete(data)
            .Done(d => Update(d))
            .Select(_ => this);
    }

    public UniPromise.Promise<VideoRewardModel> Receive()
    {
        return Api.VideoRewardApi.Receive(data)
            .Done(d => Update(d))
            .Select(_ => this);
    }

    public bool IsLastOfDay
    {
        // True once the day's count reaches the configured daily maximum.
        get { return data.dailyNumber >= Game.Config.VideoRewardDailyMax; }
    }
}
