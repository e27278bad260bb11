/*
 * Keeps the player's avatar models sorted into three groups (unborn, able to work, and born but
 * not yet able to work) and runs the life events that add or remove them. Initialize empties the
 * groups and the control managers, prepares atlases, then files each model through
 * RegistrateAvatar, which also schedules birth notifications at home. Marriage, spouse arrival,
 * retirement, inheritance and adoption each open a cut-in window, change models and controls while
 * it shows, and finish their callbacks when it closes, mostly through AfterCutin. Deletions and
 * spouse arrivals are broadcast on two streams. Layout and user switches reach the visited-avatar
 * manager first, then the avatar and NPC managers together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniPromise;
using UniRx;
using UnityEngine;

/// <summary>
/// The static accessors below all go through the singleton Instance, so they can only be used once
/// the AvatarManager object exists in the scene.
/// </summary>
public class AvatarManager : SingletonBehaviour<AvatarManager>
{
    [SerializeField]
    AvatarControlManager avatarControlManager;

    [SerializeField]
    VisitedAvatarManager visitedAvatarManager;

    [SerializeField]
    NpcControlManager npcControlManager;

    [SerializeField]
    Vector2 waitPointForHead;

    [SerializeField]
    Vector2 enterPointForGuest;

    [SerializeField]
    Vector2 waitPointForGuest;

    /// <summary>
    /// Not serialized: it stays null until SetupParade creates it and returns to null in
    /// DestroyParade, which is why callers check ParadeAvatars or IsParadeAvailable first.
    /// </summary>
    ParadeAvatarControlManager paradeControlManager;

    /// <summary>
    /// A model sits in at most one of these three groups, because RegistrateAvatar removes every
    /// entry with the same id from all of them before adding.
    /// </summary>
    AvatarCollection workCollection;
    AvatarCollection unworkCollection;

    AvatarCollection unbornCollection;

    AvatarSelectWindow avatarSelectWindow;

    /// <summary>
    /// Subjects are kept private and exposed only through the observables at the end of the class.
    /// </summary>
    Subject<AvatarModel> onCreateStream;
    Subject<AvatarModel> onDeleteStream;

    /// <summary>
    /// Builds the streams and groups in the constructor so they exist before Initialize or any
    /// event method is called.
    /// </summary>
    public AvatarManager()
    {
        onCreateStream = new Subject<AvatarModel>();
        onDeleteStream = new Subject<AvatarModel>();

        workCollection = new AvatarCollection();
        unworkCollection = new AvatarCollection();
        unbornCollection = new AvatarCollection();
    }

    public bool IsReady { get; private set; }

    public static AvatarControlManager Avatars
    {
        get { return SingletonBehaviour<AvatarManager>.Instance.avatarControlManager; }
    }

    public static VisitedAvatarManager VisitedAvatars
    {
        get { return SingletonBehaviour<AvatarManager>.Instance.visitedAvatarManager; }
    }

    public static NpcControlManager NpcAvatars
    {
        get { return SingletonBehaviour<AvatarManager>.Instance.npcControlManager; }
    }

    public static ParadeAvatarControlManager ParadeAvatars
    {
        get { return SingletonBehaviour<AvatarManager>.Instance.paradeControlManager; }
    }

    public Vector2 WaitPointForHead
    {
        get { return waitPointForHead; }
    }

    public Vector2 EnterPointForGuest
    {
        get { return enterPointForGuest; }
    }

    public Vector2 WaitPointForGuest
    {
        get { return waitPointForGuest; }
    }

    public AvatarCollection Workers
    {
        get { return workCollection; }
    }

    public AvatarCollection Unworkers
    {
        get { return unworkCollection; }
    }

    public AvatarCollection Unborns
    {
        get { return unbornCollection; }
    }

    /// <summary>
    /// Builds a fresh collection on every read, so adding to or removing from the result leaves
    /// Workers and Unworkers unchanged; unborn avatars are not included.
    /// </summary>
    public AvatarCollection Collection
    {
        get
        {
            var total = new AvatarCollection(Workers);
            total.AddRange(Unworkers);
            return total;
        }
    }

    /// <summary>
    /// True once the worker count reaches the bonus-adjusted capacity, not only when it exceeds it:
    /// capacity 10 with 10 workers already reports over.
    /// </summary>
    public bool IsCapacityOver
    {
        get
        {
            return IngameController.Instance.User.HouseCapacityWithBonus <= Workers.Count;
        }
    }

    /// <summary>
    /// LINQ Max throws on an empty sequence, so this needs at least one worker.
    /// </summary>
    public int MaxFamilyWorkload
    {
        get { return Workers.Select(a => a.MaxWorkload()).Max(); }
    }

    public bool IsPossibleMarriage
    {
        get { return Workers.Exists(m => m.CanMarry); }
    }

    public AvatarModel FamilyHead
    {
        get { return Workers.FamilyHead; }
    }

    public int DNAManipulateAvatarId { get; set; }

    /// <summary>
    /// IsReady stays false for the whole rebuild. Atlases needed by the new collection are reserved
    /// before Refresh so they are not discarded with the unused ones, and the parts cache is
    /// cleared afterwards because it can point at discarded atlases.
    /// </summary>
    public void Initialize(AvatarCollection collection, bool isHome)
    {
        SingletonBehaviour<IntervalLogger>.Instance.Begin("AvatarManager/InitializeRoutine");
        IsReady = false;

        ClearAvatars();

        // まず使用予定のアトラスを確保する
        AtlasManager.Instance.Reserve(collection);
        // アトラスを更新(確保されていない使用済みのアトラスを破棄)
        AtlasManager.Instance.Refresh();

        // 破棄されたアトラスのキャッシュを削除
        AvatarPartsCache.Clear();

        // 保持しているアバター情報を元にアトラス使用に関わらずモデル構築
        // この時点ではテクスチャの割り当ては行われなくてよい
        foreach (var avatar in collection) {
            RegistrateAvatar(avatar);
        }

        // Only at home are skill-up and birth messages queued; CheckSkillUpAvatars also rewrites
        // the skill records, so the same level-ups are not reported again.
        if (isHome) {
            CheckSkillUpAvatars();
            CheckBornedAvatars();
        }

        IsReady = true;
        SingletonBehaviour<IntervalLogger>.Instance.End("AvatarManager/InitializeRoutine");
    }

    public void BeforeSceneMove()
    {
        //シーン移動前に残っているアバターは破棄してしまってOK
        //アトラスが存在しない可能が高いので用意しない
        Avatars.DestroyAllControls();
        // The parade manager exists only between SetupParade and DestroyParade, hence the null
        // check.
        if (ParadeAvatars != null) ParadeAvatars.DestroyAllControls();
    }

    /// <summary>
    /// Empties the three groups and the avatar, visited and NPC managers; the parade manager is not
    /// touched here.
    /// </summary>
    void ClearAvatars()
    {
        workCollection.Clear();
        unworkCollection.Clear();
        unbornCollection.Clear();

        Avatars.Clear();
        VisitedAvatars.Clear();
        NpcAvatars.Clear();
    }

    /// <summary>
    /// Returns silently for a null model or a model without an id. The model is re-sorted first,
    /// and a control is reloaded only if one is still found for that id.
    /// </summary>
    public void RebuildAvatar(AvatarModel avatar, bool withEffect = false)
    {
        if (avatar == null) return;

        if (avatar.id == null) {
            return;
        }

        RegistrateAvatar(avatar);

        //リビルドはメモリが無くなったアバターの冬眠解除に使うのですでにAvatarControlは存在してはいけない
        //つまり、残ったAvatarは絶対に冬眠したAvatar
        var control = Avatars.FindByID(avatar.id.Value);

        if (control != null) {
            control.Reload(avatar, withEffect);
        }
    }

    /// <summary>
    /// Sorts the model into a group, then appends it to the user's avatar list.
    /// </summary>
    public void RegisterNewAvatar(AvatarModel model)
    {
        RegistrateAvatar(model);

        Game.User.Avatars.Add(model);
    }

    /// <summary>
    /// Removing by id first makes re-registration a move rather than a duplicate: an unborn model
    /// that is now born but cannot yet work leaves the unborn group and lands in unworkers.
    /// </summary>
    void RegistrateAvatar(AvatarModel model)
    {
        workCollection.RemoveAll(m => m.id == model.id);
        unworkCollection.RemoveAll(m => m.id == model.id);
        unbornCollection.RemoveAll(m => m.id == model.id);

        if (!model.IsBorn) {
            unbornCollection.Add(model);
            // The delay is the seconds from now until the birthday, and the notification uses the
            // avatar id as its key, which is what lets DeleteAvatarModel cancel it later. Example:
            // a birthday 3600 seconds away, with birth notifications on and outside silent time,
            // schedules one notification in 3600 seconds.
            if (SceneContext.IsHome) {
                var timeSpan = model.birthday - GameTime.Now;
                if (Game.User.notification.Check(NotificationModel.Type.Birth) &&
                    !NotificationModel.CheckSilentTime((int)timeSpan.TotalSeconds)) {
                    LocalNotificationManager.SetNotification(Localization.Get("Birth.Notification"), (int)timeSpan.TotalSeconds, model.id.Value);
                }
            }
        } else if (model.CanBeginWork) {
            workCollection.Add(model);
        } else {
            unworkCollection.Add(model);
        }
    }

    /// <summary>
    /// Does nothing while a window reference is held. Candidates are the avatars able to go out,
    /// excluding those tied to current proposals and those voyaging.
    /// </summary>
    public void SelectAvatarForOtherTerritory(Action<AvatarModel> onSelected)
    {
        if (avatarSelectWindow != null) return;

        //プロポーズ受け中は除く(FromProposalMatches参照)
        var total = Game.User.Avatars.CollectAbleToGoOut(Game.User.Proposals);
        total = total.FindAll(a => !a.IsVoyaging);

        string title = Localization.Get("AvatarSelectWindow.Title.GoOtherTerritory");
        avatarSelectWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarSelectWindow>("AvatarSelectWindow");
        avatarSelectWindow.ReceiveSettingsProposal(title, DisplayNumType.None, total, null, 1);
        avatarSelectWindow.SetIdleAnimation(total);

        // Only the first decided avatar is passed on; when onSelected is null, the decision is
        // ignored.
        avatarSelectWindow.onDecide = avatars =>
        {
            if (onSelected != null) {
                onSelected(avatars[0]);
            }
        };
    }

    /// <summary>
    /// Searches workers only; unworkers have their own lookup below, and unborns cannot be found
    /// through either.
    /// </summary>
    public AvatarModel FindModelByID(int avatarID)
    {
        return Workers.FindByID(avatarID);
    }

    public AvatarModel FindModelByIDFromUnworkable(int avatarID)
    {
        return Unworkers.FindByID(avatarID);
    }

    /// <summary>
    /// Loads the prefab from Resources and instantiates it under this object, after which
    /// ParadeAvatars is non-null.
    /// </summary>
    public void SetupParade()
    {
        var resource = Resources.Load<GameObject>("AvatarManager/ParadeAvatarControlManager");
        paradeControlManager = Util.InstantiateTo<ParadeAvatarControlManager>(gameObject, resource);
        paradeControlManager.gameObject.name = "Parade";
    }

    /// <summary>
    /// Needs SetupParade to have run, since it dereferences the parade manager's game object.
    /// </summary>
    public void DestroyParade()
    {
        DestroyImmediate(paradeControlManager.gameObject);
        paradeControlManager = null;
    }

    public bool IsParadeAvailable
    {
        get { return paradeControlManager != null; }
    }

    //一施設の編集が終わったと情報を伝播させたいときに呼ぼう。
    public Promise<Unit> SwitchLayoutEdit()
    {
        return VisitedAvatars.SwitchLayoutEdit()
            .Then(_ => Promises.AllDone(
                AvatarManager.Avatars.SwitchLayoutEdit(),
                AvatarManager.NpcAvatars.SwitchLayoutEdit()
            )).AsUnit();
    }

    /// <summary>
    /// Skill-up messages are queued synchronously, before any of the user-data switching starts.
    /// </summary>
    public Promise<Unit> SwitchUserData(UserModel user)
    {
        CheckSkillUpAvatars();
        return VisitedAvatars.SwitchUserData(user)
            .Then(_ => Promises.AllDone(
                AvatarManager.Avatars.SwitchUserData(user),
                AvatarManager.NpcAvatars.SwitchUserData(user)
            )).AsUnit();
    }

    /// <summary>
    /// Compares each worker's stored record with its current levels for nine skills, then stores
    /// the current levels in one transaction. Example: record cooking 3 and current cooking 5 queue
    /// one message, and the record then holds 5.
    /// </summary>
    void CheckSkillUpAvatars()
    {
        foreach (var avatar in Workers) {
            var record = avatar.GetRecord();
            var skill = avatar.skill;

            PushSkillUpMessage(record.cookingLevel, skill.CookingLevel, Skill.Type.Cooking, avatar);
            PushSkillUpMessage(record.farmingLevel, skill.FarmingLevel, Skill.Type.Farming, avatar);
            PushSkillUpMessage(record.fishingLevel, skill.FishingLevel, Skill.Type.Fishing, avatar);
            PushSkillUpMessage(record.huntingLevel, skill.HuntingLevel, Skill.Type.Hunting, avatar);
            PushSkillUpMessage(record.miningLevel, skill.MiningLevel, Skill.Type.Mining, avatar);
            PushSkillUpMessage(record.smithingLevel, skill.SmithingLevel, Skill.Type.Smithing, avatar);
            PushSkillUpMessage(record.tailoringLevel, skill.TailoringLevel, Skill.Type.Tailoring, avatar);
            PushSkillUpMessage(record.talkingLevel, skill.TalkingLevel, Skill.Type.Talking, avatar);
            PushSkillUpMessage(record.voyagingLevel, skill.VoyagingLevel, Skill.Type.Voyaging, avatar);
        }

        LocalDataBase.Transaction.Execute(() =>
        {
            foreach (var avatar in Workers) {
                avatar.UpdateSkillRecord();
            }
        });
    }

    /// <summary>
    /// Only a strict rise queues a message; equal or lower levels do nothing.
    /// </summary>
    void PushSkillUpMessage(int recordSkillLv, int avatarSkillLv, Skill.Type skillType, AvatarModel avatar)
    {
        if (avatarSkillLv > recordSkillLv) {
            var skillText = AvatarDecorator.SkillText(skillType);
            var message = Localization.Format("SimpleMessage.SkillUp", avatar.name, skillText);
            SingletonBehaviour<SimpleMessageNotifier>.Instance.AddWithAvatarCategory(avatar.id.Value, message, SimpleMessage.Pattern.Default);
        }
    }

    /// <summary>
    /// Looks at unworkers only; setting ShowedBorn before queuing means each avatar's birth message
    /// is shown once.
    /// </summary>
    void CheckBornedAvatars()
    {
        foreach (var avatar in Unworkers) {
            if (!avatar.ShowedBorn) {
                avatar.ShowedBorn = true;
                var message = Localization.Format("SimpleMessage.BornedAvatar", avatar.name);
                SingletonBehaviour<SimpleMessageNotifier>.Instance.AddWithAvatarCategory(avatar.id.Value, message, SimpleMessage.Pattern.Default);
            }
        }
    }

    /// <summary>
    /// NeedHandoff must be read before deletion, because DeleteAvatarModelAndControl destroys the
    /// control it inspects. With a handoff, the control is handed off and only the model is
    /// deleted; otherwise both go. The close callback runs later, after these deletions.
    /// </summary>
    public void MarryInto(AvatarModel toAvatar, Action onFinish)
    {
        var needHandoff = NeedHandoff(toAvatar);

        var cutin = SingletonBehaviour<UIManager>.Instance.PresentUI<CutinAvatarWindow>("CutinMarry");
        cutin.Initialize(CutinType.Marry, toAvatar);
        cutin.onWindowClose = () => AfterCutin(needHandoff, onFinish);

        if (needHandoff) {
            Avatars.Handoff(toAvatar, true);
            DeleteAvatarModel(toAvatar);
        } else {
            DeleteAvatarModelAndControl(toAvatar);
        }
    }

    /// <summary>
    /// The spouse is registered and added to the user's avatars first, then both ids are
    /// cross-linked and marriage activity is cleared on both. The spouse's control joins the farm
    /// only when the cut-in closes; the create stream fires immediately.
    /// </summary>
    public void ReceiveSpouse(AvatarModel avatar, AvatarModel spouse, Action onFinish)
    {
        RegisterNewAvatar(spouse);

        avatar.spouseId = spouse.id;
        avatar.marriageActivity = false;

        spouse.userId = Game.User.Id;
        spouse.spouseId = avatar.id;
        spouse.marriageActivity = false;
        spouse.work.Clear();
        spouse.user = null;
        // Origin becomes Foreign unless familyId has a value equal to the user's id.
        if (spouse.familyId != Game.User.Id || !spouse.familyId.HasValue)
            spouse.origin = AvatarModel.Origin.Foreign;
        spouse.ShowedBorn = true;

        spouse.UpdateSkillRecord();

        NpcSpouseScheduler.Remove(avatar);

        var cutin = SingletonBehaviour<UIManager>.Instance.PresentUI<CutinAvatarWindow>("CutinMarriage");
        cutin.Initialize(CutinType.Marriage, avatar, spouse);
        cutin.onWindowClose = () =>
        {
            JoinAvatarControl(spouse);
            AfterCutin(false, onFinish);
        };

        Avatars.Handoff(spouse, false);

        onCreateStream.OnNext(spouse);
    }

    /// <summary>
    /// A retiring head keeps its model and control, and its callback skips AfterCutin; onFinish
    /// always receives the handoff flag.
    /// </summary>
    public void Retire(AvatarModel avatar, bool force, Action<bool> onFinish)
    {
        var needHandoff = NeedHandoff(avatar);

        var cutin = SingletonBehaviour<UIManager>.Instance.PresentUI<CutinRetireWindow>("CutinRetire");
        cutin.ReceiveSettings(force, avatar);
            cutin.onWindowClose = () =>
            {
                if (!avatar.IsHead) {
                    AfterCutin(needHandoff, () => { if (onFinish != null) onFinish(needHandoff); });
                } else if (onFinish != null) {
                    onFinish(needHandoff);
                }
            };

        if (needHandoff) {
            Avatars.Handoff(avatar, true);
            if (!avatar.IsHead) DeleteAvatarModel(avatar);
        } else {
            if (!avatar.IsHead) DeleteAvatarModelAndControl(avatar);
        }
    }

    /// <summary>
    /// Unlike the other events, the handoff flag comes from the caller. The new head is marked and
    /// the old head deleted before the control lookup, so the existing comment's clearing on
    /// handoff has already happened.
    /// </summary>
    public void Inherit(AvatarModel currentHead, AvatarModel newHead, bool needHandoff, bool newAdopted, Action onFinish)
    {
        var cutin = SingletonBehaviour<UIManager>.Instance.PresentUI<CutinAvatarWindow>("CutinInheritance");
        cutin.Initialize(CutinType.Inheritance, newHead);
        cutin.onWindowClose = () => AfterCutin(needHandoff, onFinish);

        newHead.IsHead = true;
        newHead.marriageActivity = false;

        if (needHandoff) {
            DeleteAvatarModel(currentHead);
        } else {
            DeleteAvatarModelAndControl(currentHead);
        }

        //旧世代の武器返却中は登録できない: ハンドオフ時の削除でクリアされる
        var control = Avatars.FindByID(newHead.id.Value);
        //control == null: 無縁様・結婚・継承で分岐に入る
        if (control == null) {
            // Without an existing control, an adopted heir gets a newly joined control; otherwise
            // the manager generates a family-head control.
            if (newAdopted) {
                control = JoinAvatarControl(newHead);
            } else {
                control = Avatars.GenerateFamilyHead();
            }
        }

        SingletonBehaviour<FarmRoot>.Instance.ChangeFamilyHead(control);
    }

    /// <summary>
    /// The child is registered at once but joins the farm only when the cut-in closes; there is no
    /// handoff popup and no AfterCutin here.
    /// </summary>
    public void AdoptedChild(AvatarModel adoptedChild, Action onFinish)
    {
        RegisterNewAvatar(adoptedChild);

        var cutin = SingletonBehaviour<UIManager>.Instance.PresentUI<CutinAvatarWindow>("CutinAdoptedChild");
        cutin.Initialize(CutinType.AdoptedChild, adoptedChild);
        cutin.onWindowClose = () =>
        {
            JoinAvatarControl(adoptedChild);
            if (onFinish != null) onFinish();
        };
    }

    /// <summary>
    /// With a handoff, onFinish is passed to the popup rather than called here; the avatar label
    /// update runs right away in both branches.
    /// </summary>
    void AfterCutin(bool needHandoff, Action onFinish)
    {
        //武器の返却通知を確認してから、ハンドオフとその他通知を行う
        if (needHandoff) {
            ButlerMessagePopup.Generate(Localization.Get("ButlerMessagePopup.Handoff"), onFinish);
        } else if (onFinish != null) {
            onFinish();
        }

        IngameController.Instance.IngameUIRoot.UpdateAvatarLabel();
    }

    /// <summary>
    /// An avatar without a control never needs a handoff.
    /// </summary>
    bool NeedHandoff(AvatarModel model)
    {
        var control = Avatars.FindByID(model.id.Value);
        if (control == null) return false;
        return control.NeedHandoff;
    }

    AvatarControl JoinAvatarControl(AvatarModel avatar)
    {
        var control = Avatars.GenerateControl(avatar);
        control.JoinFarm();
        return control;
    }

    /// <summary>
    /// The delete stream fires first, while the model still holds its data. University cleanup runs
    /// only when a FarmRoot exists and an IngameController instance is present.
    /// </summary>
    void DeleteAvatarModel(AvatarModel model)
    {
        onDeleteStream.OnNext(model);

        if (SingletonBehaviour<FarmRoot>.Exist) {
            var university = FarmRoot.FixedObjects.GetUniversity();
            university.DropStudent(model, false);
        }

        if (IngameController.Instance != null) {
            IngameController.Instance.Universities.RemoveEntry(model);
        }

        NpcSpouseScheduler.Remove(model);

        model.DestroyRecord();

        // The workers and unworkers groups are updated here; unborns keep their entries.
        workCollection.Remove(model);
        unworkCollection.Remove(model);

        //DBから削除
        Game.User.Avatars.Remove(model);
        //通知があったら予約を解除
        LocalNotificationManager.CancelNotification(model.id.Value);
    }

    /// <summary>
    /// The model is removed first; the control is then looked up by id and destroyed only if one
    /// exists.
    /// </summary>
    void DeleteAvatarModelAndControl(AvatarModel model)
    {
        DeleteAvatarModel(model);

        var control = Avatars.FindByID(model.id.Value);
        if (control != null) {
            Avatars.DestroyControl(control);
        }
    }

    /// <summary>
    /// Subscribers get a read-only view and cannot push values into the stream.
    /// </summary>
    public IObservable<AvatarModel> OnDeleteObservable
    {
        get { return onDeleteStream.AsObservable(); }
    }

    public IObservable<AvatarModel> OnCreateObservable
    {
        get { return onCreateStream.AsObservable(); }
    }
}
