/*
 * Drives one avatar on the farm map through three layers that Update advances every frame. First,
 * a command state (a ComStateBase subclass picked by comStatus) decides where to go and raises
 * ComInput flags in the shared ComControl. Second, an action state (an ActionStateBase subclass
 * picked by actStatus) is selected from those flags and sets animation, scale, alpha and tap
 * groups. Third, a Move2DBase mover walks toward the point held by MoveControl. Public calls such
 * as GoToTarget, ReturnToStartPoint and PutToTarget, and the nursery, parade and harbor helpers,
 * store a target in ComControl and call SetComStatus, whose Reset builds the path. Command states
 * finish by switching status themselves or by firing the onArrivedTarget and onArrivedToHome
 * callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;

/// <summary>
/// Extends FieldAvatarBase. This class reads and writes inherited members such as Position, Scale,
/// Alpha, dirStatus, prevDirStatus, modelData, bgSprites, partsRenderer, onReady, SetDirection and
/// DirectionUpdate, but does not define them. All per-avatar state of the three layers lives in the
/// fields below and in the nested ComControl and MoveControl instances that Awake creates.
/// </summary>
public class AvatarControl : FieldAvatarBase {

    /// <summary>
    /// Speed given to the walking mover built in Awake. InitializeCollaborationButler replaces that
    /// mover with one at 45, half this value.
    /// </summary>
    private const float DefaultUniformSpeed = 90f;     // 通常の移動速度
    /// <summary>
    /// MoveDirectionUpdate changes facing on an axis only when the velocity on that axis is larger
    /// than this value. For example, a velocity of (0.05, -2) turns the avatar to face front but
    /// leaves left/right as it was.
    /// </summary>
    private const float DirectionThreshold = 0.1f;     // 向きを更新する速度の閾値
    /// <summary>
    /// Distance in world units under which two positions count as the same. IsEnteredTradeShip uses
    /// it, and so does ComStateEnterVoyage.Reset, because nested classes can read this private
    /// constant.
    /// </summary>
    private const float epsilon = 0.5f;                // 小さな値
    private const float sqrEpsilon = 0.25f;

    /// <summary>
    /// Fired by OnArrivedToHome when an EnterFacility action is replaced while no TileObject is
    /// assigned, and called directly by ComStateReturnPraingBaby for head avatars. ReturnAvatar and
    /// ComStateReturnPraingBaby set it to destroy the avatar. GoToTarget clears it when a new trip
    /// starts during entering. Unlike onArrivedTarget, it is not cleared when it fires.
    /// </summary>
    public System.Action<AvatarControl> onArrivedToHome;     //! 目標地点に到着
    /// <summary>
    /// One-shot arrival callback. OnArrivedTarget clears it before invoking it, so each assignment
    /// runs at most once. Command states call OnArrivedTarget at the end of their path, and some of
    /// them call it at intermediate points too.
    /// </summary>
    public System.Action<AvatarControl> onArrivedTarget = null;    // 到着時のイベント

    /// <summary>
    /// When set, OnTap passes the tap to this delegate with the home flag, skips the TileObject
    /// handler and also skips the avatar window logic.
    /// </summary>
    public System.Action<bool,AvatarControl> extraTapTrigger;   //! Tapされた時に訓練参加者モードか否かを判定して別途処理をするためのイベント

    // 行動クラスの配列
    private AvatarControl.ActionStateBase[] actStateTable = null;
    // 命令クラスの配列
    private AvatarControl.ComStateBase[] comStateTable = null;
    // 移動クラスの配列
    private Move2DBase[] moveStateTable = null;

    //! 返却時協調お手伝いキャラ
    private AssignProperty assignProperty = null;

    /// <summary>
    /// Current action, and also the index into actStateTable that ActState reads. It is changed
    /// only through SetActionStatus, so the LeaveAction and ChangeAction hooks always run around
    /// the switch.
    /// </summary>
    [ReadOnly, SerializeField]
    private ActionStatus actStatus = ActionStatus.Wait; // 行動状態
    /// <summary>
    /// Action as it was at the end of the previous Update. ActionUpdate compares candidates against
    /// this value, not against actStatus. Update passes the difference between the two to
    /// DirectionUpdate, so an action change made this frame or by an outside call refreshes facing.
    /// </summary>
    [ReadOnly, SerializeField]
    private ActionStatus prevActStatus = ActionStatus.Wait; // 前回行動状態

    /// <summary>
    /// Read every frame, through IsPlayEnd in ActionUpdate, through ChangeOfUpDown and by the
    /// command states that count animation loops. Setup assigns it from the same GameObject.
    /// </summary>
    [ReadOnly, SerializeField]
    private AvatarAnimationControl animControl = null;  // アニメーションコントローラ
    /// <summary>
    /// Set by the string overload of OverrideAnimation and cleared by ResetAnimator.
    /// GetComStatusFromTarget compares it with "Voyage" to choose between EnterVoyage and Construct
    /// for a harbor.
    /// </summary>
    [ReadOnly, SerializeField]
    private string overrideAnimationName = null;    // AnimatorController名（上書き）
    /// <summary>
    /// Keeps the last override name even after ResetAnimator. This lets ComStateLeaveFacility and
    /// ComStateLeaveVoyage still see "Voyage" once the animator has been reset.
    /// </summary>
    [ReadOnly, SerializeField]
    private string lastOverrideAnimationName = null;

    /// <summary>
    /// Current command, and the index into comStateTable that ComState reads. SetComStatus changes
    /// it, zeroes comControl.timer and runs the new state's Reset.
    /// </summary>
    [ReadOnly, SerializeField]
    private ComStatus comStatus;    // 命令状態

    /// <summary>
    /// Blackboard shared by every command state and by the action selectors. It holds the target
    /// point or object, the departure object, the delay, the time elapsed since the last command
    /// change and the ComInput flags, which are rebuilt each frame.
    /// </summary>
    [ReadOnly, SerializeField]
    private ComControl comControl = null;    // 命令状態まとめ

    /// <summary>
    /// Object the avatar is assigned to. When this is null as an EnterFacility action ends,
    /// ActionUpdate fires onArrivedToHome.
    /// </summary>
    [ReadOnly, SerializeField]
    private TileObject tileObject = null;  // 配置タイルオブジェクト

    /// <summary>
    /// True after Initialize runs in the home scene for an avatar of the local user. While it is
    /// set, GoToTarget defers the start to onReady so the trip begins at the house entrance. Every
    /// start from the house, and PutToTarget, clears it.
    /// </summary>
    [ReadOnly, SerializeField]
    private bool isEnterHouse = false;  // 自分の家から移動するか

    /// <summary>
    /// Mirrors ActState.IsMoveAction. It chooses the mover (index 1 when true, index 0 when false)
    /// and whether SelectActionMove or SelectActionStop picks the next action.
    /// </summary>
    [ReadOnly, SerializeField]
    private bool isMoving = false;  // 移動状態か

    /// <summary>
    /// Holds the current move target so that SetActionStatus can pass it to whichever mover becomes
    /// active when isMoving changes.
    /// </summary>
    private MoveControl moveControl;  // 移動状態まとめ

    #region properties
    public TileObject TileObject {
        get { return this.tileObject; }
        set { this.tileObject = value; }
    }
    /// <summary>
    /// Null when there is no tile object or when the tile object is not a FacilityBase.
    /// </summary>
    public FacilityBase Facility {
        get { return this.tileObject as FacilityBase; }
    }

    public ActionStatus ActStatus { get { return this.actStatus; } }
    public ComStatus ComStatus { get { return this.comStatus; } }
    /// <summary>
    /// Indexes the table by the integer value of the enum. For ActionStatus.Invalid this is entry
    /// 0, which is null, so callers test ActState for null before using it.
    /// </summary>
    public AvatarControl.ActionStateBase ActState { get { return this.actStateTable[(int)this.actStatus]; } }
    /// <summary>
    /// Same indexing for commands. ComStatus.Invalid gives the null entry 0, and ComUpdate,
    /// LeaveCom and SignalToCom all skip work in that case.
    /// </summary>
    public AvatarControl.ComStateBase ComState { get { return this.comStateTable[(int)this.comStatus]; } }
    /// <summary>
    /// Entry 0 is the stop mover and entry 1 the uniform linear walker. Both keep the same target
    /// because SetActionStatus passes it on at each switch.
    /// </summary>
    public Move2DBase MoveState { get { return this.isMoving ? this.moveStateTable[1] : this.moveStateTable[0]; } }

    public string OverrideAnimationName { get { return this.overrideAnimationName; } }
    public string LastOverrideAnimationName { get { return this.lastOverrideAnimationName; } }
    #endregion properties


    /// <summary>
    /// タイルオブジェクトからの挿入処理
    /// </summary>
    public void Setup(SpriteRenderer[] bgSprites) {

        // Fetches the animation controller from this GameObject and sets it up. Update relies on
        // it, so Setup has to run before the first Update.
        this.animControl = this.GetComponent<AvatarAnimationControl>();
        // bgSprites is an inherited list. This call appends to it, so calling Setup twice keeps
        // the sprites from the first call as well.
        this.bgSprites.AddRange(bgSprites);
        this.animControl.Setup();

    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    public override void Awake() {

        // Base initialization runs first. The tables below then pass this instance to every state
        // object, which keeps it for its whole life.
        base.Awake();

        // 行動クラステーブルの制作
        this.actStateTable = new AvatarControl.ActionStateBase[] {
            null,   // Invalid
            new AvatarControl.ActionStateWait(this),
            new AvatarControl.ActionStateWalk(this),
            new AvatarControl.ActionStateLeaveFacility(this),
            new AvatarControl.ActionStateEnterFacility(this),
            new AvatarControl.ActionStateWorking(this),
            new AvatarControl.ActionStateWorking2(this),
            new AvatarControl.ActionStateWorking3(this),
            new AvatarControl.ActionStateHappy(this),
            new AvatarControl.ActionStateSleep(this),
            new AvatarControl.ActionStateInvisible(this),
            new AvatarControl.ActionStateTotter(this),
            new AvatarControl.ActionStateTired(this),
        };
        // ActState indexes this array by the integer value of ActionStatus, so the order above
        // must follow the enum, with slot 0 left null for Invalid. Thirteen entries are expected.
        // A different length is only logged, and Awake continues.
        if (this.actStateTable.Length != 13) {
            Debug.LogError("Error: actStateTable is corrupted.");
        }
        
        // 命令クラステーブルの制作
        this.comStateTable = new ComStateBase[] {
            null,   // Invalid
            new AvatarControl.ComStateGotoWalk(this),
            new AvatarControl.ComStateReturnWalk(this),
            new AvatarControl.ComStateGotoSchool(this),
            new AvatarControl.ComStateReturnSchool(this),
            new AvatarControl.ComStateLeaveMyHouse(this),
            new AvatarControl.ComStateEnterMyHouse(this),
            new AvatarControl.ComStatePlowField(this),
            new AvatarControl.ComStateVisitedNeighbor(this),
            new AvatarControl.ComStateNursery(this),
            new AvatarControl.ComStateConstruct(this),
            new AvatarControl.ComStateStockFarm(this),
            new AvatarControl.ComStateFeedMill(this),
            new AvatarControl.ComStateManufacturer(this),
            new AvatarControl.ComStateApparel(this),
            new AvatarControl.ComStateActionDecoration(this),
            new AvatarControl.ComStateEnterFacility(this),
            new AvatarControl.ComStateLeaveFacility(this),
            new AvatarControl.ComStateVisitedShopper(this),
            new AvatarControl.ComStateGotoShopping(this),
            new AvatarControl.ComStateReturnShopping(this),
            new AvatarControl.ComStateGotoTutor(this),
            new AvatarControl.ComStateLeaveTutor(this),
            new AvatarControl.ComStateReturnTutor(this),
            new AvatarControl.ComStateMaidWalk(this),
            new AvatarControl.ComStateGotoPraingBaby(this),
            new AvatarControl.ComStateWaitPraingBaby(this),
            new AvatarControl.ComStateReturnPraingBaby(this),
            new AvatarControl.ComStateGotoTrain(this),
            new AvatarControl.ComStateEnterTrain(this),
            new AvatarControl.ComStateReturnTrain(this),
            new AvatarControl.ComStateLeaveTrain(this),
            new AvatarControl.ComStateGotoUniversity(this),
            new AvatarControl.ComStateReturnUniversity(this),
            new AvatarControl.ComStateParadeNoisy(this),
            new AvatarControl.ComStateParadeCheer(this),
            new AvatarControl.ComStateParadeCheerReset(this),
            new AvatarControl.ComStateParadeAssign(this),
            new AvatarControl.ComStateParadeUnassign(this),
            new AvatarControl.ComStateJoinFarm(this),
            new AvatarControl.ComStateEnterVoyage(this),
            new AvatarControl.ComStateLeaveVoyage(this),
        };
        // ComState indexes this array by the integer value of ComStatus in the same way, so entry
        // order must follow that enum with slot 0 left null. Forty-two entries are expected, and a
        // mismatch is only logged.
        if (this.comStateTable.Length != 42) {
            Debug.LogError("Error: comStateTable is corrupted.");
        }
        
        // 移動クラステーブルの制作
        this.moveStateTable = new Move2DBase[]{ 
            new Move2DStop(this.transform), 
            new Move2DUniformLinear(this.transform, DefaultUniformSpeed, Move2DBase.Mode.World),
        };

        // 初期化
        this.ComInitialize();
        // Both helpers run after the tables are built. SetActionStatus reads moveControl.Target
        // and SetComStatus writes comControl.timer, so neither may be called on this avatar before
        // Awake finishes.
        this.MoveInitialize();
    }

    public override void Initialize(AvatarModel model) {
        base.Initialize(model);

        // Brings isMoving back in line with the current action after the base has applied the
        // model. While the action is Invalid, ActState is null and isMoving is left unchanged.
        if (this.ActState != null) {
            this.isMoving = this.ActState.IsMoveAction;
        }
        // Only the local user's own avatars in the home scene start trips from the house. Every
        // other avatar walks from where it stands when GoToTarget is called.
        this.isEnterHouse = SceneContext.IsHome && (model.userId == Game.User.Id);
    }

    public void InitializeCollaborationButler() {
        this.gameObject.SetActive(true);

        // Uses a factory-built butler model instead of one passed to Initialize, so the base
        // Initialize is not needed for this avatar.
        this.modelData = DummyAvatarModelFactory.Butler();

        // Faces front and left. prevDirStatus is copied from it so both start out equal.
        this.dirStatus.Set(true, true);
        this.prevDirStatus.Set(this.dirStatus);

        this.partsRenderer = this.GetComponent<AvatarPartsRenderer>();

        // Replaces only the walking mover, at half of DefaultUniformSpeed. The stop mover at index
        // 0 stays as it is.
        this.moveStateTable[1] = new Move2DUniformLinear(this.transform, 45f, Move2DBase.Mode.World);
    }

    /// <summary>
    /// The order matters. The command state runs first and refills the input flags, the action is
    /// then chosen from those flags, the mover steps toward the target, and facing and per-action
    /// effects follow. prevActStatus is stored last, so the next frame compares against this
    /// frame's final action.
    /// </summary>
    private void Update() {
        // Counts seconds since the last SetComStatus. Leave and return states compare it with
        // DelaySeconds before they start moving.
        this.comControl.timer += UnityEngine.Time.deltaTime;
        this.ComUpdate();
        this.ActionUpdate();
        this.MoveUpdate();
        // Passes true when the action differs from last frame's, including changes made by outside
        // calls between frames.
        this.DirectionUpdate(this.actStatus != this.prevActStatus);

        if (this.ActState != null) {
            this.ActState.StateUpdate();
        }

        this.prevActStatus = this.actStatus;
    }
    
    //! タップされてStateを持っている時のイベント
    public override void OnTap(bool isHome) {

        // Among the action classes here, Wait, Walk, Working, Working2 and Working3 hold CanTap.
        // With any other action the tile-object handling is skipped, but the avatar window part
        // below still runs.
        if (this.IsActionGroup(ActionGroup.CanTap)) {
            if (this.extraTapTrigger != null) {
                // Returning here also skips the avatar window below. The TileObject branch does
                // not return, so it falls through to that part.
                this.extraTapTrigger(isHome, this);
                return;
            } else if ( this.TileObject != null ) {
                this.TileObject.OnAvatarTap(isHome);
            }
        }
        
        // プランターキッズ用
        if(isHome == false && this.GetComponent<NurseryChild>() == null) {
            // Away from home, and only for avatars without a NurseryChild component. If the user
            // owns this model, the neighbor view shows it. Otherwise, unless the scene is in
            // watcher mode, the visited user's view opens with a one-item collection holding this
            // model, selected at index 0.
            if(Game.User.Avatars.ExistsAvatar(this.modelData)) {
                AvatarWindow window = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarWindow>();
                window.Initialize((widget) => {
                    widget.InitializeForNeighbor(this.modelData);
                });
            }else {
                if(SceneContext.IsWatcher == false) {
                    SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarWindow>().Initialize((view) => {
                        view.InitializeForNeighbor(
                            IngameController.Instance.User as NeighborUserModel,
                            SceneContext.visitingAvatar,
                            new AvatarCollection { this.modelData }, 0
                        );
                    });
                }
            }
        }
    }

    #region Apis
    /// <summary>
    /// アバターを自由に移動できるか
    /// </summary>
    /// <returns>自由に移動できるか</returns>
    public bool CanMoveFreely() {

        // Outside the home scene every avatar can move freely. At home it is blocked while the
        // model is busy or enjoying, while leaving a facility, or while assigned to a
        // SchoolFacility.
        if (SceneContext.IsHome) {
            var modelData = this.ModelData;
            if (modelData.IsBusy == true) {
                return false;
            }
            if (modelData.IsEnjoying == true) {
                return false;
            }
            if (this.comStatus == ComStatus.LeaveFacility) {        // ApparelFacilityからLeaveしている場合にタップ判定されてしまう
                return false;
            }

            // 訓練所
            TileObject tileObj = this.TileObject;
            if (tileObj is SchoolFacility) {
                return false;
            }
        }
        return true;
    }
    
    /// <summary>
    /// タイルと同じ位置になるように移動させる
    /// </summary>
    private void RestoreFrom(TileObject target) {
        // Copies position, scale and alpha from the object's restore parameters for this avatar.
        // ForceEnterToTradeShip calls this again after PutToTarget, because the action change in
        // between can reset these values.
        var param = target.GetRestoreAvatarParameter(this);
        this.Position = param.Position;
        this.Scale = param.Scale;
        this.Alpha = param.Alpha;
    }

    /// <summary>
    /// オブジェクトに帰ってすぐ待機する動き
    /// </summary>
    /// <param name="target">待機から始めるタイルオブジェクト</param>
    public void PutToTarget(TileObject target) {
        // Clearing isEnterHouse makes a later GoToTarget start immediately instead of waiting for
        // onReady. The target must be stored before GetComStatusFromTarget runs, because that
        // method reads comControl.TargetTileObject. A PlowFieldFacility target gives PlowField,
        // for example, and an unmapped type gives Invalid.
        this.isEnterHouse = false;

        this.RestoreFrom(target);
        
        this.SetActionStatus(ActionStatus.Wait);
        this.comControl.SetTarget(target);
        this.SetComStatus(this.GetComStatusFromTarget());
    }

    /// <summary>
    /// 座標から待機する動き
    /// </summary>
    /// <param name="target">待機する座標</param>
    public void PutToTarget(Vector3 target) {
        // Stores the point without its z. With the command set to Invalid, the avatar simply
        // stands in the Wait action at that point.
        this.isEnterHouse = false;

        this.Position = target;
        this.SetActionStatus(ActionStatus.Wait);
        this.comControl.SetTarget((Vector2)target);
        this.SetComStatus(ComStatus.Invalid);
    }

    /// <summary>
    /// 移動から目的地に向かう動き
    /// </summary>
    /// <param name="target">目標の座標</param>
    public void GoToTarget( TileObject target, float delaySeconds = 0f ) {
        // Three routes. While the avatar is in an entering action, it waits in a coroutine and
        // then starts from the house. A home avatar that has not yet started defers the house
        // start to onReady. Any other avatar walks straight from where it stands.
        if ( this.IsActionGroup(ActionGroup.EnterFacility) ) {
            //! 家に戻っている際に目的地に向かうのでこのコールバックは不要
            this.onArrivedToHome = null;
            // Runs on AvatarManager.Avatars, not on this component. After the wait,
            // GotoTargetRoutine starts from the house with no delay, so delaySeconds is not used
            // on this route.
            AvatarManager.Avatars.StartCoroutine(GotoTargetRoutine(target));
        } else if ( this.isEnterHouse ) {
            // Replaces any earlier onReady, so only the last target given before the avatar is
            // ready is used.
            this.onReady = () => {
                this.StartFromMyHouse(target, delaySeconds);
            };
        } else {
            this.MoveToTarget(target);
        }
    }

    /// <summary>
    /// 移動から目的地に向かう動き
    /// </summary>
    /// <param name="target">目標の座標</param>
    public void GoToTarget( Vector3 target, float delaySeconds = 0f ) {
        // Same routing as the TileObject overload, with the point reduced to Vector2 so its z is
        // dropped.
        if ( this.IsActionGroup(ActionGroup.EnterFacility) ) {
            //! 家に戻っている際に目的地に向かうのでこのコールバックは不要
            this.onArrivedToHome = null;
            AvatarManager.Avatars.StartCoroutine(GotoTargetRoutine((Vector2)target));
        } else if ( this.isEnterHouse ) {
            this.onReady = () => {
                this.StartFromMyHouse((Vector2)target, delaySeconds);
            };
        } else {
            this.MoveToTarget((Vector2)target);
        }
    }

    /// <summary>
    /// Polls once per frame until no EnterFacility-group action is active, then places the avatar
    /// at the house and leaves toward the target without delay.
    /// </summary>
    IEnumerator GotoTargetRoutine( TileObject target ) {
        while ( this.IsActionGroup(ActionGroup.EnterFacility) ) {
            yield return null;
        }
        this.StartFromMyHouse(target, 0f);
    }
    
    /// <summary>
    /// Point version of the routine above; the end state is a point target, so ComStateLeaveMyHouse
    /// later walks to TargetPos.
    /// </summary>
    IEnumerator GotoTargetRoutine( Vector2 target ) {
        while ( this.IsActionGroup(ActionGroup.EnterFacility) ) {
            yield return null;
        }
        this.StartFromMyHouse(target, 0f);
    }

    /// <summary>
    /// マイハウスから目的地に向かう
    /// </summary>
    /// <param name="target">目的地</param>
    private void StartFromMyHouse( TileObject target, float delaySeconds ) {
        // Puts the avatar at the first point of the house entrance path, invisible, with the house
        // recorded as departure. If the house is a MyHouseFacility, ComStateLeaveMyHouse raises
        // LeaveTarget once the delay has passed, and that selects the LeaveFacility action. Its
        // ChangeAction makes the avatar visible at minimum size and grows it over the first
        // segment. At the end of the path, MoveToTarget takes over. Until the delay passes, no
        // input is raised and the avatar stays invisible.
        this.isEnterHouse = false;

        var myHouse = FacilityManager.Instance.MyHouse;
        this.Position = this.GetMyHouseEntrancePos();
        // Front-facing and facing right (left is false).
        this.SetDirection(true, false);
        this.SetActionStatus(ActionStatus.Invisible);
        this.comControl.SetTarget(target, myHouse, delaySeconds);
        this.SetComStatus(ComStatus.LeaveMyHouse);
    }

    /// <summary>
    /// マイハウスから目的地に向かう
    /// </summary>
    /// <param name="target">目的地の座標</param>
    private void StartFromMyHouse( Vector2 target, float delaySeconds ) {
        // Point version. The command target is a position, so ArrivedEndPoint later walks to
        // TargetPos through MoveToTarget.
        this.isEnterHouse = false;

        var myHouse = FacilityManager.Instance.MyHouse;
        this.Position = this.GetMyHouseEntrancePos();
        this.SetDirection(true, false);
        this.SetActionStatus(ActionStatus.Invisible);
        this.comControl.SetTarget(target, myHouse, delaySeconds);
        this.SetComStatus(ComStatus.LeaveMyHouse);
    }

    /// <summary>
    /// 目的地に向かう
    /// </summary>
    /// <param name="target">目的地</param>
    private void MoveToTarget(TileObject target) {
        // The Walk action comes first so the walking mover is active. The target is stored next,
        // and GotoWalk is set last so its Reset can read that target. Reset hands a SchoolFacility
        // target on to GotoSchool.
        this.SetActionStatus(ActionStatus.Walk);
        this.comControl.SetTarget(target);
        this.SetComStatus(ComStatus.GotoWalk);
    }

    /// <summary>
    /// 目的地の座標に向かう
    /// </summary>
    /// <param name="target">目的地</param>
    private void MoveToTarget(Vector2 target) {
        // Point version. A point target has no tile object, so at the end of the walk
        // GetComStatusFromTarget returns Invalid and the avatar waits there.
        this.SetActionStatus(ActionStatus.Walk);
        this.comControl.SetTarget(target);
        this.SetComStatus(ComStatus.GotoWalk);
    }

    /// <summary>
    /// 初期位置に帰る
    /// </summary>
    /// <param name="fromTileObj">今配置しているタイルオブジェクト</param>
    /// <param name="immediate">即転移するか</param>
    public void ReturnToStartPoint(TileObject fromTileObj, bool immediate = false, float delaySeconds = 0f) {
        // Reactivates the GameObject so that Update runs the return commands even if the avatar
        // had been hidden.
        this.gameObject.SetActive(true);

        //! 既にマイハウスに戻っている途中か
        if ( this.IsActionGroup(ActionGroup.EnterFacility) || !this.IsAppearedFromMyHouse() ) {
            // The substituted null is used only on the postponed route. When nothing is pending,
            // the direct call below passes the construction object unchanged.
            TileObject tileObj = fromTileObj is ConstructionFacility ? null : fromTileObj;  // 建設タイルオブジェクトではコールチェイン中に TileObjectが作られると不整合起こす
            AvatarManager.Avatars.StartCoroutine(this.ReturnToStartPointRoutine(tileObj, immediate));
            return;
        }

        // Nothing is pending, so the return starts now with the given delay.
        this.ReturnAvatar(fromTileObj, immediate, delaySeconds);
    }

    /// <summary>
    /// Waits first for entering to finish, then for the house exit (LeaveMyHouse) to finish, and
    /// then returns with no delay. The delay given to ReturnToStartPoint is not used on this route.
    /// </summary>
    IEnumerator ReturnToStartPointRoutine( TileObject fromTileObj, bool immediate ) {

        //! 家に戻ってから消えるアニメーションを開始する
        while ( this.IsActionGroup(ActionGroup.EnterFacility) ) {
            yield return null;
        }

        //! 家から出る演出
        while ( !this.IsAppearedFromMyHouse() ) {
            yield return null;
        }

        this.ReturnAvatar(fromTileObj, immediate, 0f);
    }

    /// <summary>
    /// Four outcomes. A head avatar at home is put at WaitPointForHead or walks there. Any other
    /// avatar is destroyed at once when immediate, or else walks home and is destroyed by
    /// onArrivedToHome.
    /// </summary>
    private void ReturnAvatar(TileObject fromTileObj, bool immediate, float delaySeconds) {
        //! 操作キャラは操作キャラを制御するコントローラーに待機場所の情報を渡して帰る
        if ( SceneContext.IsHome && this.ModelData.IsHead ) {
            // immediate places the head at the wait point at once through PutToTarget, with the
            // command set to Invalid.
            if ( immediate ) {
                this.PutToTarget(AvatarManager.Instance.WaitPointForHead);
            } else {
                this.ReturnToHeadPoint(AvatarManager.Instance.WaitPointForHead, fromTileObj, delaySeconds);
            }
        } else {
            if ( immediate ) {
                AvatarManager.Avatars.DestroyControl(this);
            } else {
                this.ReturnToMyHouse(fromTileObj, delaySeconds);
                // Set after ReturnToMyHouse. A later GoToTarget made during entering clears it,
                // which cancels the destroy.
                this.onArrivedToHome = (AvatarControl cont) => { AvatarManager.Avatars.DestroyControl(cont); };
            }
        }
    }

    /// <summary>
    /// マイハウスに戻る
    /// </summary>
    /// <param name="fromTileObj">今配置しているタイルオブジェクト</param>
    private void ReturnToMyHouse(TileObject fromTileObj, float delaySeconds) {
        // Targets the house with fromTileObj as departure. ComStateLeaveFacility walks out of
        // fromTileObj, or redirects for a school, shopping cart or voyage. ReturnWalk then walks
        // to the house, GetComStatusFromTarget gives EnterMyHouse for a MyHouseFacility, and when
        // that entering walk ends, onArrivedToHome fires.
        this.SetActionStatus(ActionStatus.Wait);
        this.comControl.SetTarget(FacilityManager.Instance.MyHouse, fromTileObj, delaySeconds);
        this.SetComStatus(ComStatus.LeaveFacility);
    }

    /// <summary>
    /// ヘッド用の待機場所に帰る
    /// </summary>
    /// <param name="waitPoint">待機座標</param>
    /// <param name="fromTileObj">今配置しているタイルオブジェクト</param>
    public void ReturnToHeadPoint(Vector2 waitPoint, TileObject fromTileObj, float delaySeconds) {
        // Same leave sequence with a point target. At the end of ReturnWalk no tile object is
        // stored, so GetComStatusFromTarget gives Invalid and the avatar waits at waitPoint.
        this.SetActionStatus(ActionStatus.Wait);
        this.comControl.SetTarget(waitPoint, fromTileObj, delaySeconds);
        this.SetComStatus(ComStatus.LeaveFacility);
    }

    /// <summary>
    /// Unlike OnArrivedTarget, the callback stays set after it fires and can fire again on a later
    /// arrival.
    /// </summary>
    private void OnArrivedToHome() {
        if (this.onArrivedToHome != null) {
            this.onArrivedToHome(this);
        }
    }

    /// <summary>
    /// マイハウスから出現しているか
    /// </summary>
    /// <returns>マイハウスから出現しているか</returns>
    public bool IsAppearedFromMyHouse() {
        // True in every command except LeaveMyHouse, Invalid included, so an avatar that never
        // left the house also counts as appeared.
        return this.comStatus != ComStatus.LeaveMyHouse;
    }

    /// <summary>
    /// 待機状態にする
    /// </summary>
    public void ToWait() {
        // Changes only the action; the current command keeps running and can raise inputs that
        // replace Wait on the next frame.
        this.SetActionStatus(ActionStatus.Wait);
    }
    /// <summary>
    /// 施設での移動が終わった時に命令状態を確定して待機に戻す
    /// </summary>
    public void FacilityMoveEnd() {
        // Only a GotoWalk command is derived again from the target. For example, an avatar still
        // in GotoWalk when it reaches a PlowFieldFacility becomes PlowField. Any other command is
        // kept and just reset.
        if ( this.comStatus == ComStatus.GotoWalk ) {
            // 現在の命令状態推測
            var status = this.GetComStatusFromTarget();
            this.SetComStatus(status);
        }
        // Restarts the current command even when SetComStatus above has already reset it once.
        this.SignalToCom(AvatarControl.ComSignal.Reset);
        this.SetActionStatus(ActionStatus.Wait);
    }

    /// <summary>
    /// 埋もれているかの判定
    /// </summary>
    /// <param name="tileObj">判定するTileObject</param>
    /// <returns></returns>
    public bool IsPiledUp(TileObject tileObj) {

        // Checks the grid tile under the avatar. The avatar is piled up only when that tile
        // belongs to tileObj, is not walkable on that object, and the avatar is not assigned to
        // that same object. A tile with no attribute never counts.
        GridUV uv = FarmRoot.Territory.Tiles.WorldToUV(this.Position);
        TerritoryAttribute attr = FarmRoot.Territory.GetAttribute(uv);

        //! タイルオブジェクトが存在しない時は除く
        if ( attr == null ) {
            return false;
        }

        //! 現在のアバター位置とタイルオブジェクトが違う場合は除く
        TileObject attrObj = attr.TileObj;
        if ( attr.TileObj != tileObj ) {
            return false;
        }
        //! アバター位置にあるタイルオブジェクトに埋もれているので判定する。
        //! 移動タイルオブジェクトならば埋もれていない
        if ( attrObj != null && attrObj.IsWalkable(uv) ) {
            return false;
        }

        //! 現在乗っているタイルオブジェクトに埋もれているのか判定する。
        if ( this.TileObject != null && this.TileObject == attrObj ) {
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// 外に押し出す
    /// </summary>
    /// <param name="tileObj">押し出すタイルオブジェクト</param>
    public void PushOutFromTileObject(TileObject tileObj) {

        // Works in grid coordinates. The four candidates are the points where the avatar's row and
        // column meet the lines through the object's bottom and top corners. Example: avatar
        // (5,5), bottom (2,3), top (8,9) give distances 3, 2, 3 and 4, so the Bottom point (5,3)
        // is chosen.
        var orgGrid = FarmRoot.Territory.Tiles;

        Vector2 orgUV = orgGrid.WorldToGridPosition(this.Position);
        Vector2 orgMax = orgGrid.WorldToGridPosition(tileObj.GetTopPoint());
        Vector2 orgMin = orgGrid.WorldToGridPosition(tileObj.GetBottomPoint());
        
        Vector2[] pointTable = new Vector2[] {
            new Vector2(orgMin.x, orgUV.y), // Left
	        new Vector2(orgUV.x, orgMin.y), // Bottom
            new Vector2(orgMax.x, orgUV.y), // Right
	        new Vector2(orgUV.x, orgMax.y), // Top
        };

        //! 近いエッジを割り出す
        Vector2 selectedWPos = orgMax;
        // The strict comparison keeps the first of equal distances, in Left, Bottom, Right, Top
        // order.
        float minDist = float.MaxValue;
        foreach (Vector2 point in pointTable) {
	        float dist = (point - orgUV).magnitude;
	        if (dist < minDist) {
		        selectedWPos = point;
                minDist = dist;
	        }
        }

        //! 座標を割り出してワールドに変換して相対位置に加算する
        Vector2 pos = this.Position;
        // Snaps to the chosen edge point converted to world space. The next line pushes 3 more
        // world units in the same direction, so the avatar ends outside the edge.
        this.Position = FarmRoot.Territory.Tiles.GridPositionToWorld(selectedWPos.x, selectedWPos.y);
        Vector2 dir = this.Position - pos;
        this.Position += (3f * dir.normalized);

        // Facing follows the push direction, and each axis changes only when its component is
        // larger than 0.001. A downward push turns the avatar to the front, and a push toward
        // negative x turns it left. The Totter action then connects to Wait once its animation has
        // ended.
        bool front = this.dirStatus.IsFront;
        bool left = this.dirStatus.IsLeft;
        if ( Mathf.Abs(dir.y) > 0.001f ) {
            front = dir.y < 0f;
        }
        if ( Mathf.Abs(dir.x) > 0.001f ) {
            left = dir.x < 0f;
        }
        this.SetDirection(front, left);

        // よろめく
        this.SetActionStatus(ActionStatus.Totter);

        // 行動中の行動ゲームオブジェクトがTileObjより引数で持ち出したタイルオブジェクトの方が近い場合に
        // よろめく動作の中で行動中のタイルオブジェクトへ移動を開始して途中でとまってしまう問題
        if ( comStatus == ComStatus.GotoWalk ) {
            // Only a point target is checked. When the walk's target point lies on a tile owned by
            // the pushed object, the target becomes the current position and the command drops to
            // Invalid.
            if ( comControl.TargetTileObject == null ) {
                GridUV actionUV = FarmRoot.Territory.Tiles.WorldToUV(comControl.TargetPos);
                var attr = FarmRoot.Territory.GetAttribute(actionUV);
                if ( attr != null && attr.TileObj == tileObj ) {
                    this.comControl.SetTarget(Position);
                    SetComStatus(ComStatus.Invalid);
                }
            }
        }
        // Resets whatever command is now current so it rebuilds its path from the new position.
        this.SignalToCom(AvatarControl.ComSignal.Reset);
    }
    #endregion Apis
    
    /// <summary>
    /// 行動状態をセットする
    /// </summary>
    /// <param name="nextSta">遷移先行動状態</param>
    private void SetActionStatus(ActionStatus nextSta) {
        // The old action's LeaveAction sees the next status before actStatus changes. isMoving is
        // then taken from the new action, and the mover now active receives moveControl's target,
        // so switching between the stop and walking movers keeps the destination. ChangeAction
        // runs last, with the new state already current.
        if (this.ActState != null) {
            this.ActState.LeaveAction(nextSta);
        }

        this.actStatus = nextSta;
        this.isMoving = this.ActState.IsMoveAction;
        this.MoveState.SetTarget(this.moveControl.Target);

        if (this.ActState != null) {
            this.ActState.ChangeAction();
        }
    }

    /// <summary>
    /// 何かのグループに含まれているか
    /// </summary>
    /// <param name="group">グループ指定</param>
    /// <returns>含まれている</returns>
    public bool IsActionGroup(ActionGroup group) {
        // False while the action is Invalid, because ActState is null then.
        if (this.ActState == null) {
            return false;
        }
        return this.ActState.IsGroup(group);
    }

    /// <summary>
    /// 指示状態をセットする
    /// </summary>
    /// <param name="nextSta">遷移先指示状態</param>
    public void SetComStatus(ComStatus nextSta) {
        // Leave, switch, zero the timer, then Reset. Reset may itself call SetComStatus: GotoWalk
        // hands over to GotoSchool, and LeaveFacility to ReturnSchool, ReturnShopping or
        // LeaveVoyage. Since Reset is the last step here, the status set by the nested call is the
        // one that remains.
        this.LeaveCom(nextSta);
        this.comStatus = nextSta;
        this.comControl.timer = 0f;
        this.SignalToCom(ComSignal.Reset);
    }

    /// <summary>
    /// 行動状態を更新する
    /// </summary>
    private void ActionUpdate() {
        // 命令状態から行動状態を選択する
        ActionStatus nextSta = this.SelectAction();
        // An action chosen from the command's inputs wins when it differs from last frame's
        // action. Otherwise a finished animation may pass control to the action's ConnectStatus,
        // as Totter passes to Wait. Both paths fire onArrivedToHome when the action being replaced
        // was EnterFacility and no TileObject is assigned.
        if (nextSta != ActionStatus.Invalid && nextSta != this.prevActStatus) {
            this.SetActionStatus(nextSta);
            // prevActStatus still holds last frame's value here, because Update overwrites it only
            // after ActionUpdate has returned.
            if ( prevActStatus == ActionStatus.EnterFacility && this.TileObject == null ) {
                this.OnArrivedToHome();
            }
        } else {
            // 行動状態の状態遷移の確認
            ActionStatus connectSta = ActionStatus.Invalid;
            // IsPlayEnd gates the connection, so a ConnectStatus other than Invalid applies only
            // after the current animation has finished once.
            if (this.animControl.IsPlayEnd) {       // 一回アニメーション上で終了した
                connectSta = this.ActState.ConnectStatus;
            }
            if (connectSta != ActionStatus.Invalid && connectSta != this.prevActStatus) {
                this.SetActionStatus(connectSta);
                if ( prevActStatus == ActionStatus.EnterFacility && this.TileObject == null ) {
                    this.OnArrivedToHome();
                }
            }
        }
    }

    /// <summary>
    /// 上下の前後の変更が発生
    /// </summary>
    protected override void ChangeOfUpDown(bool force) {
        // After the base handles the flip, the animation controller gets the new front/back flag
        // and replays the current action's animation request so the animation matches the facing.
        base.ChangeOfUpDown(force);

        this.animControl.IsFront = this.IsFront;
        this.animControl.ChangeAnimation(this.ActState.AnimRequest);
    }

    /// <summary>
    /// Adds the first entrance-path point to the house position as a plain offset; the house
    /// transform's rotation and scale are not applied. Returns the origin when there is no house.
    /// </summary>
    public Vector2 GetMyHouseEntrancePos() {
        var myHouse = FacilityManager.Instance.MyHouse;
        if ( myHouse == null ) {
            return Vector2.zero;
        }
        var path = myHouse.GetEntranceLocalPath(this);
        return (Vector2)myHouse.Position + path[0];
    }

    /// <summary>
    /// Same calculation with the last point of the entrance path.
    /// </summary>
    private Vector2 GetMyHouseEntranceEndPos() {
        var myHouse = FacilityManager.Instance.MyHouse;
        if ( myHouse == null ) {
            return Vector2.zero;
        }
        var path = myHouse.GetEntranceLocalPath(this);
        int count = path.Count - 1;
        return (Vector2)myHouse.Position + path[count];
    }

    // レイヤーオーダーとZを更新する
    protected override void UpdateOrders() {
        //! アバターが乗っているタイルオブジェクトに合わせて SortingLayer と Z を設定する
        TerritoryAttribute attr = GetTerritoryAttribute(this.Position);
        // The tile's object sets layer order and depth while it is the avatar's own object, or
        // while the avatar is leaving (LeaveFacility or LeaveTutor). A departing avatar therefore
        // still sorts with the building it walks out of.
        if (attr != null && attr.TileObj != null) {
            if (attr.TileObj == this.TileObject || this.comStatus == ComStatus.LeaveFacility || this.comStatus == ComStatus.LeaveTutor) {
                TileObject tileObj = attr.TileObj;
                this.SetOrderInLayer(tileObj.OrderInLayer);
                this.SetDepth(tileObj.CalculateZOrder(this.Position, false));
                return;
            }
        }

        //! アクションデコレーション施設中のアバターのZを独自算出する。
        if ( this.Facility != null && this.comStatus == ComStatus.ActionDecoration ) {
            this.SetOrderInLayer(this.Facility.OrderInLayer);
            this.SetDepth(this.Facility.CalculateZOrder(this.Position, false));
        } else {
            base.UpdateOrders();
        }
    }

    /// <summary>
    /// Static so that nested states such as ComStatePlowField can call it without an instance.
    /// </summary>
    private static TerritoryAttribute GetTerritoryAttribute(Vector2 pos) {
        GridUV uv = FarmRoot.Territory.Tiles.WorldToUV(pos);
        return FarmRoot.Territory.GetAttribute(uv);
    }

    // 目的地に到着した
    private void OnArrivedTarget() {

        // Copying and clearing before the call lets the callback install a new callback, as
        // ParadeStateReturn's callback does through ReturnFromParade, without that new one being
        // wiped afterwards.
        var local = this.onArrivedTarget;
        this.onArrivedTarget = null;
        if ( local != null ) {
            local(this);
        }
    }

    /// <summary>
    /// アニメーションを上書きする
    /// </summary>
    /// <param name="overrideAnimName">AnimatorController名</param>
    public void OverrideAnimation(string overrideAnimName) {
        // Looks the name up in the shared AvatarAnimationDB. It stores the found asset's name
        // (animation.name), not the argument, in both the current and the last override fields.
        var db = SharedDB.Find<AvatarAnimationDB>();

        var animation = db.Find(overrideAnimName);
        this.overrideAnimationName = animation.name;
        this.lastOverrideAnimationName = this.overrideAnimationName;

        this.animControl.ChangeAnimatorController(animation);
    }

    /// <summary>
    /// This overload only changes the controller; both stored names keep their values.
    /// </summary>
    public void OverrideAnimation( DynamicAvatarAnimation avatarAnimation ) {
        this.animControl.ChangeAnimatorController(avatarAnimation);
    }

    /// <summary>
    /// Clears only the current name. LastOverrideAnimationName keeps its value for the leave
    /// states.
    /// </summary>
    public void ResetAnimator() {
        this.overrideAnimationName = null;
        this.animControl.ResetAnimator();
    }

    public void CleaningTransform() {
        // 方向転換
        this.transform.localEulerAngles = Vector3.zero;
        this.Scale = Vector2.one;

        //! 服装と子供だと服装の位置がリセットされない
        AvatarPartsRenderer resetResource = AvatarManager.Avatars.CreateResetResource(this);
        // The renderer gets a temporary reset resource from AvatarManager to restore part
        // positions by age, and the resource's GameObject is destroyed right after use.
        this.partsRenderer.ResetTransform(this.ModelData.Age, resetResource);
        UnityEngine.Object.Destroy(resetResource.gameObject);
    }

    //! 訪問してくるアバターを来訪状態にセットする
    public void SetVisitedNeighbor(Vector2 startPos) {
        // Position and target are the same point, so ComStateVisitedNeighbor starts idle and picks
        // a random spot once its 1-second timer runs out.
        this.Position = startPos;
        this.comControl.SetTarget(startPos);
        SetComStatus(ComStatus.VisitedNeighbor);
    }

    //! 買い物客状態をかける
    public void SetVisitedShopper( Vector2 startPos ) {
        // Same setup as a visiting neighbor, plus the Shopping animation override applied after
        // the command is set.
        this.Position = startPos;
        this.comControl.SetTarget(startPos);
        this.SetComStatus(ComStatus.VisitedShopper);
        this.OverrideAnimation("Shopping");
    }

    public void SetNurseryState(NurseryFacilityStudentModel model) {
        // A null model or the Pleasure state leaves the avatar untouched, and the command is not
        // reset either.
        if (model == null) {
            return;
        }

        if (model.State == NurseryFacilityStudentModel.States.Pleasure) {
            return;
        }

        // Turns to the front and keeps the current left/right.
        this.SetDirection(true, this.dirStatus.IsLeft);
        // Angry sleeps and Expressionless overrides the animation. Pleasure returns earlier without
        // changes.
        if (model.State == NurseryFacilityStudentModel.States.Angry) {
            this.SetActionStatus(ActionStatus.Sleep);
        }
        else if(model.State == NurseryFacilityStudentModel.States.Expressionless) {
            this.OverrideAnimation("Expressionless");
        }
        
        this.SignalToCom(ComSignal.Reset);
    }

    /// <summary>
    /// 叱った後は起床する
    /// </summary>
    public void WakeUpNursery() {
        // Removes any Expressionless override before the avatar wakes into Wait.
        this.ResetAnimator();
        this.SetActionStatus(ActionStatus.Wait);
    }

    /// <summary>
    /// Unlike SetNurseryState, Pleasure is handled here and plays Happy. Expressionless applies the
    /// override and also forces the Wait action.
    /// </summary>
    public void PraiseReaction(NurseryFacilityStudentModel model) {
        if (model == null) {
            return;
        }

        this.SetDirection(true, this.dirStatus.IsLeft);

        if (model.State == NurseryFacilityStudentModel.States.Angry) {
            this.SetActionStatus(ActionStatus.Sleep);
        }
        else if (model.State == NurseryFacilityStudentModel.States.Pleasure) {
            this.SetActionStatus(ActionStatus.Happy);
        }
        else if (model.State == NurseryFacilityStudentModel.States.Expressionless) {
            this.OverrideAnimation("Expressionless");

            this.SetActionStatus(ActionStatus.Wait);
        }

        this.SignalToCom(ComSignal.Reset);
    }

    public bool IsNurseryPlaying() {
        return this.comStatus == ComStatus.Nursery;
    }

    /// <summary>
    /// Sets Happy before resetting the command. ComStateNursery.Reset reads the action, so a
    /// stroked child waits 5 seconds instead of 1 before it walks again.
    /// </summary>
    public void TeacherStrokeAction() {
        this.SetActionStatus(ActionStatus.Happy);
        this.SignalToCom(ComSignal.Reset);
    }

    /// <summary>
    /// Working first, then the command reset, so a nursery child gets the 1-second wait.
    /// </summary>
    public void TeacherWorkingAction() {
        this.SetActionStatus(ActionStatus.Working);
        this.SignalToCom(ComSignal.Reset);
    }

    #region parade window の生徒管理用関数
    /// <summary>
    /// Targets the member slot for originNumber. ComStateParadeAssign.Reset then walks behind the
    /// row to that slot, or finishes at once if the avatar is already there.
    /// </summary>
    public void ParadeStatusAssign(int originNumber) {
        var target = FarmRoot.ParadeGuide.GetMembersPoint(originNumber);
        this.comControl.SetTarget(target);
        this.SetComStatus(ComStatus.ParadeAssign);
    }
    
    /// <summary>
    /// The command is set before the action. ComStateParadeNoisy keeps raising Working, and
    /// sometimes Down, so the action alternates between Working and Working2.
    /// </summary>
    public void ParadeStatusNoisy() {
        this.SetDirection(false, true);
        this.SetComStatus(ComStatus.ParadeNoisy);
        this.SetActionStatus(ActionStatus.Working);
    }

    /// <summary>
    /// Switches to ParadeCheer only when not already in it, because SetComStatus would rerun
    /// ComStateParadeCheer.Reset and restart its march counters.
    /// </summary>
    public void ParadeStatusWait() {
        if (this.ComStatus != ComStatus.ParadeCheer) {
            this.SetComStatus(ComStatus.ParadeCheer);
        }
        this.SetActionStatus(ActionStatus.Wait);
    }

    public void ParadeCheer() {
        this.SetActionStatus(ActionStatus.Happy);
    }

    /// <summary>
    /// Same targeting as ParadeStatusAssign, but through ComStateParadeCheerReset, which also ends
    /// in ParadeStatusNoisy.
    /// </summary>
    public void ParadeCheerReset(int originNumber) {
        var target = FarmRoot.ParadeGuide.GetMembersPoint(originNumber);
        this.comControl.SetTarget(target);
        this.SetComStatus(ComStatus.ParadeCheerReset);
    }

    /// <summary>
    /// immediate destroys the avatar now. A ParadeNoisy avatar leaves straight from its slot. Any
    /// other avatar first walks to slot -1 and returns from there, through a one-shot callback that
    /// is set before SetComStatus so it is already in place when ComStateParadeUnassign arrives.
    /// </summary>
    public void ParadeStateReturn(ParadeMemberModel participation, bool immediate) {
        if (immediate) {
            AvatarManager.Avatars.DestroyControl(this);
        } else if (this.ComStatus == ComStatus.ParadeNoisy) {
            // いない扱いに変更したので、行列から外れた時にそのまま消えてしまうので、
            // 代替処理し
            this.ReturnFromParade(participation);
        }else {
            var target = FarmRoot.ParadeGuide.GetMembersPoint(-1);
            this.comControl.SetTarget(target);
            this.onArrivedTarget = (_) => { this.ReturnFromParade(participation); };
            this.SetComStatus(ComStatus.ParadeUnassign);
        }
    }

    /// <summary>
    /// Foreign members walk to SchoolRoad and are destroyed by onArrivedTarget when the walking
    /// command reports arrival. All other members go home through ReturnToStartPoint with no
    /// departure object.
    /// </summary>
    private void ReturnFromParade(ParadeMemberModel participation) {
        if (participation.IsForeign) {
            var pos = FarmRoot.FixedObjects.SchoolRoad;
            this.onArrivedTarget = (control) => {
                AvatarManager.Avatars.DestroyControl(control);
            };
            this.GoToTarget(pos, 0f);
        } else {
            this.ReturnToStartPoint(null, false, 0f);
        }
    }
    #endregion // パレードウィンドウ用の生徒管理関数

    #region 教会
    /// <summary>
    /// The order matters. PutToTarget places the avatar at the farm entrance with the command set
    /// to Invalid. The move target then becomes the church front, and only after that does
    /// SetComStatus run ComStateJoinFarm.Reset, which builds a straight path to moveControl.Target.
    /// </summary>
    public void JoinFarm() {
        PutToTarget(FarmRoot.FixedObjects.FarmEntrance);
        moveControl.SetTarget(FarmRoot.FixedObjects.FrontOfChurch, 1f);
        this.OverrideAnimation("Bow");
        SetComStatus(ComStatus.JoinFarm);
    }

    #endregion 教会

    #region 建設
    /// <summary>
    /// Reruns ComStateConstruct.Reset, so the work points are split again across the current number
    /// of construct avatars. In any other command the call does nothing.
    /// </summary>
    public void AssignedConstruction() {
        if (this.comStatus != ComStatus.Construct) {
            return;
        }

        this.SignalToCom(ComSignal.Reset);
    }
    #endregion 建設
    
    #region 漁場
    
    /// <summary>
    /// アバターが乗船したか判別
    /// セールアニメーションが開始された状態で判別する
    /// </summary>
    /// <returns></returns>
    public bool EnteredBoat() {
        // Every check must pass: the facility is a SeaFacility that lists this avatar, the command
        // is EnterFacility, the action is Wait, and the scale on at least one axis differs from 1
        // in size by 0.001 or more.
        if ( this.Facility == null ) {
            return false;
        }
        
        // 漁場でなければ反応させない。
        if ( !(this.Facility is SeaFacility) ) {
            return false;
        }
        
        // 漁場ならば乗っていることが確定するはず
        if ( !this.Facility.AvatarControls.Contains(this) ) {
            return false;
        }

        // 入場中でない
        if ( this.comStatus != ComStatus.EnterFacility ) {
            return false;
        }

        // すでに処理が終わって待機状態になっている
        if ( this.actStatus != ActionStatus.Wait ) {
            return false;
        }

        // AvatarControl.EnterFacility の Update内で漁場では全く縮小処理がされずScale変化した瞬間に仕事できる状態になるので
        // 小さくなっていることをチェックして判断する。
        {
            // Absolute values ignore the sign used for mirroring, so a scale of (-1, 1) counts as
            // full size and gives false.
            var absX = Mathf.Abs(this.Scale.x);
            var absY = Mathf.Abs(this.Scale.y);
            var absDiffX = Mathf.Abs(absX - 1f);
            var absDiffY = Mathf.Abs(absY - 1f);
            // This local constant of 0.001 hides the class-level epsilon of 0.5 inside this block.
            const float epsilon = 0.001f;
            if ( absDiffX < epsilon && absDiffY < epsilon ) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Counts as entered when the command is EnterVoyage toward a harbor and the avatar is within
    /// epsilon (0.5) of the harbor's restore position.
    /// </summary>
    public bool IsEnteredTradeShip() {
        
        // 移動先がTradeShipかつ、そこから待機中
        if ( this.comControl.TargetTileObject is TradeShipHarbor
            && this.ComStatus == ComStatus.EnterVoyage ) {
            var harbor = this.comControl.TargetTileObject as TradeShipHarbor;
            
            var restoreParam = harbor.GetRestoreAvatarParameter(this);
            var orgPos = restoreParam.Position;

            // かつ、座標が近似タイルオブジェクトに入った時のScaleやAlphaになっていなければまだ入っていない
            if ( Vector2.Distance(orgPos, this.Position) < epsilon ) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Falls back to the current command target. PutToTarget then derives the command, which is
    /// EnterVoyage with the Voyage override and Construct otherwise.
    /// </summary>
    public void ForceEnterToTradeShip( TradeShipHarbor harbor = null ) {

        if ( harbor == null ) {
            harbor = this.comControl.TargetTileObject as TradeShipHarbor;
        }

        this.PutToTarget(harbor);
        // Applied again because PutToTarget's SetActionStatus runs the previous action's
        // LeaveAction, which can set Alpha (Invisible) or Scale (the leave actions) back to 1
        // after the first restore.
        this.RestoreFrom(harbor);
    }

    /// <summary>
    /// Returns true when the avatar did not depart from a harbor, is no longer in LeaveVoyage, or
    /// the leave path has fewer than two points. Otherwise it returns false while the avatar is
    /// within 0.5 harbor-local units of any segment of that path.
    /// </summary>
    public bool IsLeftTradeShip() {
        //! 交易船から出たら自由に移動できるようにする
        if ( this.comControl.FromTileObject is TradeShipHarbor ) {

            if ( this.ComStatus != ComStatus.LeaveVoyage ) {
                return true;
            }

            var harbor = this.comControl.FromTileObject as TradeShipHarbor;
            var path = harbor.GetLeaveShipLocalPath();
            if ( path == null || path.Count < 2 ) {
                return true;
            }
            // Converted into the harbor's local space, because the leave path points are stored in
            // that space.
            var pos = (Vector2)harbor.transform.InverseTransformPoint(this.Position);
            for ( int i = 0; i < path.Count - 1; ++i ) {
                var start = path[i];
                var end = path[i + 1];
                var nearestPoint = ZaldeTia.Geometry.GetNearestPoint(new ZaldeTia.Segment2D(start, end), pos);
                if ( (nearestPoint - pos).magnitude < 0.5f ) {
                    return false;
                }
            }
        }
        return true;
    }
    #endregion 漁場
    
    #region 命令状態を確認してアニメーションを選択する
    /// <summary>
    /// isMoving picks which selector decides; Invalid from either means the current action stays.
    /// </summary>
    private ActionStatus SelectAction() {
        ActionStatus actSta = ActionStatus.Invalid;
        if (this.isMoving) {
            actSta = this.SelectActionMove();
        } else {
            actSta = this.SelectActionStop();
        }
        return actSta;
    }

    // 状態：停止中
    private ActionStatus SelectActionStop() {

        // Priority while stopped is EnterTarget, LeaveTarget, Working, then Walk. With no flag the
        // result is Invalid, which keeps the current action. That is why a Working action stays
        // after its one-frame Working flag is gone.
        if (this.comControl.ContainsInput(ComInput.EnterTarget)) {
            return ActionStatus.EnterFacility;
        }
        if (this.comControl.ContainsInput(ComInput.LeaveTarget)) {
            return ActionStatus.LeaveFacility;
        }
        if (this.comControl.ContainsInput(ComInput.Working)) {
            return this.GetWorkingStatus();
        }
        if (this.comControl.ContainsInput(ComInput.Walk) && this.ActStatus != ActionStatus.Totter ) {   // 強制状態の時は歩行になれない
            return ActionStatus.Walk;
        }

        return ActionStatus.Invalid;
    }

    // 状態：移動中
    private ActionStatus SelectActionMove() {

        // While moving, Working wins. With no Walk, EnterTarget or LeaveTarget flag the move ends
        // in Wait. Any one of those flags keeps the current moving action.
        if (this.comControl.ContainsInput(ComInput.Working)) {
            return this.GetWorkingStatus();
        }
        if (!this.comControl.ContainsInput(ComInput.Walk) &&
            !this.comControl.ContainsInput(ComInput.EnterTarget) && 
            !this.comControl.ContainsInput(ComInput.LeaveTarget)) {
            return ActionStatus.Wait;
        }

        return ActionStatus.Invalid;
    }

    /// <summary>
    /// 入力してね状態を確認して、適切な作業状態に遷移する
    /// </summary>
    /// <returns>作業状態を返却</returns>
    private ActionStatus GetWorkingStatus() {
        // Down gives Working2 and anything else gives Working; this selector never returns
        // Working3.
        if (this.comControl.ContainsInput(ComInput.Down)) {
            return ActionStatus.Working2;
        }
        return ActionStatus.Working;
    }
    #endregion 命令状態を確認してアニメーションを選択する


    #region 待機キャラと返却キャラの取り扱い
    /// <summary>
    /// 返却時に複数人いる時のタイル分離処理の判定用
    /// </summary>
    public bool NeedHandoff {
        // False when Assign was never called or Unassign has cleared the property.
        get{
            return (this.assignProperty != null && this.assignProperty.needHandoff);
        }
    }
    
    /// <summary>
    /// Creates the property on first use; later calls only overwrite the flag.
    /// </summary>
    public void Assign(bool needHandoff = true) {
        if ( this.assignProperty == null ) {
            this.assignProperty = new AssignProperty();
        }
        this.assignProperty.needHandoff = needHandoff;
    }

    public void Unassign() {
        this.assignProperty = null;
    }

    /// <summary>
    /// タイルオブジェクトに入る時のディレイ秒数を事前にセット
    /// </summary>
    /// <param name="seconds">ディレイ秒数</param>
    public void SetDelaySeconds(float seconds) {
        // Must be called after the SetTarget that starts the trip, because both
        // ComControl.SetTarget overloads overwrite delaySeconds.
        this.comControl.DelaySeconds = seconds;
    }

    #endregion 待機キャラと返却キャラの取り扱い

    #region 命令状態の処理
    // 命令状態の初期化
    private void ComInitialize() {
        // One ComControl per avatar, shared by every command state through avatar.comControl.
        this.comControl = new ComControl(this);
    }
    // 命令状態状態を更新する
    private void ComUpdate() {
        // Flags are cleared every frame, so a command state has to raise an input on each frame it
        // wants an action to continue. When a state raises nothing, a moving avatar drops to Wait
        // and a stopped one keeps its action.
        this.comControl.ClearInput();

        if (this.ComState != null) {
            this.ComState.ComUpdate();
        }
    }
    // 指示状態から離れる時
    private void LeaveCom(ComStatus nextSta) {
        if (this.ComState != null) {
            this.ComState.LeaveCom(nextSta);
        }
    }

    /// <summary>
    /// Reset is the only signal handled. It is ignored while the command is Invalid.
    /// </summary>
    private void SignalToCom(ComSignal signal) {
        if (this.ComState == null) {
            return;
        }
        if (signal == ComSignal.Reset) {
            this.ComState.Reset();
        }
    }

    /// <summary>
    /// ターゲットから命令状態を決定する
    /// </summary>
    /// <returns>命令状態</returns>
    private ComStatus GetComStatusFromTarget() {

        // Maps the target's runtime type to a command, and the first match wins. No target, or a
        // type not listed, gives Invalid.
        TileObject targetTileObj = this.comControl.TargetTileObject;
        if (targetTileObj == null) {
            return ComStatus.Invalid;
        }
        if (targetTileObj is MyHouseFacility) {
            return ComStatus.EnterMyHouse;
        }
        if (targetTileObj is PlowFieldFacility) {
            return ComStatus.PlowField;
        }
        if (targetTileObj is NurseryFacility) {
            return ComStatus.Nursery;
        }
        if (targetTileObj is StockFarmFacility) {
            return ComStatus.StockFarm;
        }
        if (targetTileObj is ConstructionFacility) {
            return ComStatus.Construct;
        }
        if (targetTileObj is ManufacturerFacility) {
            var manuFac = (targetTileObj as ManufacturerFacility);
            // A ManufacturerFacility whose master record is in the FeedMill category gives
            // FeedMill; every other manufacturer gives Manufacturer.
            var fac = Model.MstFacility.FindByID(manuFac.Model.mstFacilityId);
            if (fac.Category == Model.FacilityCategory.FeedMill) {
                return ComStatus.FeedMill;
            }
            return ComStatus.Manufacturer;
        }
        if (targetTileObj is ApparelFacility) {
            return ComStatus.Apparel;
        }
        if (targetTileObj is SeaFacility) {
            return ComStatus.EnterFacility;
        }
        if (targetTileObj is ExplorationFacility) {
            return ComStatus.EnterFacility;
        }
        if (targetTileObj is ActionDecorationFacility) {
            return ComStatus.ActionDecoration;
        }
        if (targetTileObj is ShoppingCartFacility) {
            return ComStatus.GoToShopping;
        }
        if (targetTileObj is TradeShipHarbor) {
            // A harbor gives EnterVoyage only while the Voyage override is active, and the repair
            // work of Construct otherwise.
            return this.OverrideAnimationName == "Voyage" ? ComStatus.EnterVoyage : ComStatus.Construct;
        }
        return ComStatus.Invalid;
    }
    #endregion 命令状態の処理
    
    #region 移動状態の処理
    // 移動状態の初期化
    private void MoveInitialize() {
        this.moveControl = new MoveControl(this);
    }

    // 移動状態を更新する
    private void MoveUpdate() {
        // BeforeUpdate and then Update run on whichever mover isMoving selects.
        this.MoveState.BeforeUpdate();
        this.MoveState.Update();

        // 到着していればグリッド方向されたベクトルを渡され角度がおかしくなって下向きに向くので角度の判定を行わない
        if ( this.MoveState.IsArrivedTarget ) {
            return;
        }
        // While the avatar is still on its way, facing follows the velocity.
        this.MoveDirectionUpdate();
    }

    // 移動方向を更新する
    private void MoveDirectionUpdate() {
        // Each axis keeps its current facing unless its velocity component is larger than
        // DirectionThreshold.
        bool front = this.dirStatus.IsFront;
        bool left = this.dirStatus.IsLeft;

        // 移動ベクトル
        Vector2 vel = this.MoveState.Velocity;

        // 0.1より大きい時に方向を更新する
        if (Mathf.Abs(vel.y) > DirectionThreshold) {
            front = vel.y < 0f;
        }
        if (Mathf.Abs(vel.x) > DirectionThreshold) {
            left = vel.x < 0f;
        }

        // Writes dirStatus directly rather than calling SetDirection.
        this.dirStatus.Set(front, left);
    }
    #endregion 移動状態の処理

    #region 行動クラス
    /// <summary>
    /// 邸宅に入る待機測の行動クラス
    /// </summary>
    public class ActionStateEnterFacility : AvatarControl.ActionStateEnterBase {
        /// <summary>
        /// A moving action with the walk animation and no follow-up. ActionStateEnterBase adds the
        /// EnterFacility group plus the shrinking and fading.
        /// </summary>
        public ActionStateEnterFacility(AvatarControl avatarMain)
            : base(avatarMain, ActionStatus.EnterFacility,
            true, AnimationRequest.Avatar.Walk(), ActionStatus.Invalid) { }
    }

    /// <summary>
    /// 喜び行動クラス
    /// </summary>
    public class ActionStateHappy : AvatarControl.ActionStateBase {
        /// <summary>
        /// Stationary, and in the Unique group only, so a Happy avatar cannot be tapped.
        /// </summary>
        public ActionStateHappy(AvatarControl avatarMain)
            : base(avatarMain, ActionStatus.Happy,
            false, AnimationRequest.Avatar.Happy(), ActionStatus.Invalid) {
            this.groupList.Add(ActionGroup.Unique);
        }
    }
    
    /// <summary>
    /// 透明行動クラス
    /// </summary>
    public class ActionStateInvisible : AvatarControl.ActionStateBase {
        /// <summary>
        /// Stationary, and shown with the idle animation while Alpha is 0.
        /// </summary>
        public ActionStateInvisible(AvatarControl avatarMain)
            : base(avatarMain, ActionStatus.Invisible,
            false, AnimationRequest.Avatar.Idle(), ActionStatus.Invalid) { }

        /// <summary>
        /// Alpha is 0 while this action is active. LeaveAction sets it back to 1 for whatever comes
        /// next.
        /// </summary>
        public override void ChangeAction() {
            this.avatar.Alpha = 0f;
        }

        public override void LeaveAction(ActionStatus nextAction) {
            this.avatar.Alpha = 1f;
        }
    }

    /// <summary>
    /// 邸宅から出る待機測の行動クラス
    /// </summary>
    public class ActionStateLeaveFacility : AvatarControl.ActionStateLeaveBase {
        /// <summary>
        /// A moving action with the walk animation. ActionStateLeaveBase adds the LeaveFacility
        /// group and growth from 1% size.
        /// </summary>
        public ActionStateLeaveFacility(AvatarControl avatarMain)
            : base(avatarMain, ActionStatus.LeaveFacility,
            true, AnimationRequest.Avatar.Walk(), ActionStatus.Invalid) { }
    }

    /// <summary>
    /// 睡眠行動クラス
    /// </summary>
    public class ActionStateSleep : AvatarControl.ActionStateBase {
        /// <summary>
        /// Stationary and in the Unique group; set by the nursery helpers for an Angry child.
        /// </summary>
        public ActionStateSleep(AvatarControl avatarMain)
            : base(avatarMain, ActionStatus.Sleep,
            false, AnimationRequest.Avatar.Sleep(), ActionStatus.Invalid) {
            this.groupList.Add(ActionGroup.Unique);
        }
    }
    /// <summary>
    /// 疲労行動クラス
    /// </summary>
    public class ActionStateTired : AvatarControl.ActionStateBase {
        /// <summary>
        /// No groups, so a Tired avatar can neither be tapped nor counts as working.
        /// </summary>
        public ActionStateTired(AvatarControl avatarMain)
            : base(avatarMain, ActionStatus.Tired,
            false, AnimationRequest.Avatar.Tired(), ActionStatus.Invalid) { }
    }
    /// <summary>
    /// よろめく
    /// </summary>
    public class ActionStateTotter : AvatarControl.ActionStateBase {
        /// <summary>
        /// Connects to Wait once its animation has ended once. Its Working group makes CanStop in
        /// nearby field workers refuse to stop.
        /// </summary>
        public ActionStateTotter(AvatarControl avatarMain)
            : base(avatarMain, ActionStatus.Totter,
            false, AnimationRequest.Avatar.Totter(), ActionStatus.Wait) {
            this.groupList.Add(ActionGroup.Working);
        }
    }

    /// <summary>
    /// 待機行動クラス
    /// </summary>
    public class ActionStateWait : AvatarControl.ActionStateBase {
        /// <summary>
        /// Idle and tappable; this is the default action that PutToTarget and the return helpers
        /// set.
        /// </summary>
        public ActionStateWait(AvatarControl avatarMain)
            : base(avatarMain, ActionStatus.Wait,
            false, AnimationRequest.Avatar.Idle(), ActionStatus.Invalid) {
            this.groupList.Add(ActionGroup.CanTap);
        }
    }

    /// <summary>
    /// 移動行動クラス
    /// </summary>
    public class ActionStateWalk : AvatarControl.ActionStateBase {
        /// <summary>
        /// The basic moving action, tappable while walking.
        /// </summary>
        public ActionStateWalk(AvatarControl avatarMain)
            : base(avatarMain, ActionStatus.Walk,
            true, AnimationRequest.Avatar.Walk(), ActionStatus.Invalid) {
            this.groupList.Add(ActionGroup.CanTap);
        }
    }

    /// <summary>
    /// 作業行動1クラス
    /// </summary>
    public class ActionStateWorking : AvatarControl.ActionStateBase {
        /// <summary>
        /// Chosen by GetWorkingStatus when Working is raised without Down.
        /// </summary>
        public ActionStateWorking(AvatarControl avatarMain)
            : base(avatarMain, ActionStatus.Working,
            false, AnimationRequest.Avatar.Working(), ActionStatus.Invalid) {
            this.groupList.Add(ActionGroup.Working);
            this.groupList.Add(ActionGroup.CanTap);
        }
    }

    /// <summary>
    /// 作業行動2クラス
    /// </summary>
    public class ActionStateWorking2 : AvatarControl.ActionStateBase {
        public ActionStateWorking2(AvatarControl avatarMain)
            : base(avatarMain, ActionStatus.Working2,
            false, AnimationRequest.Avatar.Working2(), ActionStatus.Invalid) {
            this.groupList.Add(ActionGroup.Working);
            this.groupList.Add(ActionGroup.CanTap);
        }
    }

    /// <summary>
    /// 作業行動3クラス
    /// </summary>
    public class ActionStateWorking3 : AvatarControl.ActionStateBase {
        public ActionStateWorking3(AvatarControl avatarMain)
            : base(avatarMain, ActionStatus.Working3,
            false, AnimationRequest.Avatar.Working3(), ActionStatus.Invalid) {
            this.groupList.Add(ActionGroup.Working);
            this.groupList.Add(ActionGroup.CanTap);
        }
    }


    /// <summary>
    /// 行動クラスの抽象クラス
    /// </summary>
    public abstract class ActionStateBase {
        
        /// <summary>
        /// Owning avatar, used to read command state, position, scale and alpha.
        /// </summary>
        protected AvatarControl avatar = null;                  // AvatarMain用的な
        /// <summary>
        /// Decides which mover runs and whether SelectActionMove or SelectActionStop chooses the
        /// next action.
        /// </summary>
        protected readonly bool isMoveAction;                   // 移動するか
        protected readonly ActionStatus actStatus;    // 行動状態
        protected readonly AnimationRequest animRequest;    // アニメーション要求
        /// <summary>
        /// Action to switch to after the animation has ended once; Invalid means no automatic
        /// follow-up.
        /// </summary>
        protected readonly ActionStatus connectActStatus;   // 行動接続
        /// <summary>
        /// Groups queried by IsActionGroup. Subclasses add to it in their constructors.
        /// </summary>
        protected readonly List<ActionGroup> groupList;


        public ActionStateBase(AvatarControl avatar,
            ActionStatus actStatus, bool isMoveAction,
            AnimationRequest animRequest,
            ActionStatus connectStatus) {
                this.avatar = avatar;
                this.actStatus = actStatus;
                this.isMoveAction = isMoveAction;
                this.animRequest = animRequest;
                this.connectActStatus = connectStatus;
                this.groupList = new List<ActionGroup>();
        }

        #region properties
        public ActionStatus Status { get { return this.actStatus; } }
        public bool IsMoveAction { get { return this.isMoveAction; } }
        public AnimationRequest AnimRequest { get { return this.animRequest; } }
        public ActionStatus ConnectStatus { get { return this.connectActStatus; } }
        #endregion properties

        public bool IsGroup(ActionGroup group) {
            return this.groupList.Contains(group);
        }

        /// <summary>
        /// Called by SetActionStatus after the new state has become current.
        /// </summary>
        public virtual void ChangeAction() {
        }

        /// <summary>
        /// Called once per Update, after movement and facing have been updated.
        /// </summary>
        public virtual void StateUpdate() {
        }

        /// <summary>
        /// Called with the upcoming status before actStatus changes.
        /// </summary>
        public virtual void LeaveAction(ActionStatus nextAction) {
        }

        /// <summary>
        /// Returns null when the current command is not a T. The enter and leave bases use that to
        /// skip their scaling outside those commands.
        /// </summary>
        protected T currentComState<T>() where T : AvatarControl.ComStateBase {
            return this.avatar.ComState as T;
        }
    }

    /// <summary>
    /// 邸宅などに入る待機系の行動クラスの抽象クラス
    /// </summary>
    public abstract class ActionStateEnterBase : AvatarControl.ActionStateBase {
        protected const float epsilon = 0.5f;   // 小さな値
        /// <summary>
        /// Fraction of the last segment over which the fade happens. Alpha reaches 0 at the halfway
        /// point of that segment.
        /// </summary>
        protected const float vanishRate = 0.5f;

        protected const float minScale = 0.01f; // 縮小率の最低

        /// <summary>
        /// Size and alpha captured when the enter action begins; SetScale multiplies every factor
        /// by startScale.
        /// </summary>
        protected float startScale;
        protected float startAlpha;

        public ActionStateEnterBase(AvatarControl avatar,
            ActionStatus actStatus, bool isMoveAction,
            AnimationRequest animRequest,
            ActionStatus connectStatus)
            : base(avatar, actStatus, isMoveAction, animRequest, connectStatus) {
                this.groupList.Add(ActionGroup.EnterFacility);
        }

        public override void ChangeAction() {
            // Records the starting size (absolute x) and alpha when the enter action begins.
            this.startScale = Mathf.Abs(this.avatar.Scale.x);
            this.startAlpha = this.avatar.Alpha;
        }

        /// <summary>
        /// Scale follows the remaining fraction of the final segment, and alpha fades over its
        /// second half. With startScale 1, a last segment of 20 with 15 left gives scale 0.75 and
        /// alpha (15-10)/(20-10) = 0.5. With 8 left, scale is 0.4 and alpha clamps to 0.
        /// </summary>
        public override void StateUpdate() {
            var state = base.currentComState<AvatarControl.ComStateEnterBase>();

            //! 漁場にエンターしていない時は戻る
            if ( state == null ) {
                this.SetScale(this.startScale);
                return;
            }
        
            int max = state.PathCount;
            // A path with fewer than two points, a tracer not yet on the last index, or a segment
            // shorter than 0.5 means no shrinking.
            if ( max < 2 || state.CurrentPathIndex != max - 1 || state.CurrentPathDistance < epsilon ) { // 途中経路の場合や等倍で歩くと止まる
                this.SetScale(this.startScale);
                return;
            }

            float dist = state.CurrentPathDistance; // 最終区間の長さ
            float moveDist = Vector2.Distance(this.avatar.MoveState.Target, this.avatar.Position); // 残りの距離
            float scale = Mathf.Clamp01(moveDist / dist);   // 割合を割り出して0-1の割合に

            this.SetScale(Mathf.Max(scale, ActionStateEnterBase.minScale)); // 最小倍率設定
            
            var snapDist = dist * ActionStateEnterBase.vanishRate;    // 残り半分を切ったら
            this.avatar.Alpha = Mathf.Clamp01((moveDist - snapDist) / (dist - snapDist));
        }

        /// <summary>
        /// Multiplies the factor by startScale and keeps each axis's sign, so a mirrored avatar
        /// stays mirrored while it shrinks.
        /// </summary>
        protected void SetScale(float scale) {
            float signX = Mathf.Sign(this.avatar.Scale.x);
            float signY = Mathf.Sign(this.avatar.Scale.y);
            var val = scale * this.startScale;
            this.avatar.Scale = new Vector2(signX * val, signY * val);
        }
    }

    /// <summary>
    /// 離れる待機系の行動クラスの抽象クラス
    /// </summary>
    public abstract class ActionStateLeaveBase : AvatarControl.ActionStateBase {
        protected const float epsilon = 0.5f;
        protected const float minScale = 0.01f;
        protected const float defaultScale = 1f;

        public ActionStateLeaveBase(AvatarControl avatar,
            ActionStatus actStatus, bool isMoveAction,
            AnimationRequest animRequest,
            ActionStatus connectStatus)
            : base(avatar, actStatus, isMoveAction, animRequest, connectStatus) {
                this.groupList.Add(ActionGroup.LeaveFacility);
        }

        /// <summary>
        /// Starts at 1% size and fully visible, which also undoes the Alpha 0 of an Invisible
        /// action.
        /// </summary>
        public override void ChangeAction() {
            this.SetScale(ActionStateLeaveBase.minScale);
            this.avatar.Alpha = 1f;
        }

        /// <summary>
        /// Grows over the first segment only, while the tracer index is 1. Scale is 1 minus the
        /// remaining fraction: a segment of 20 with 15 left gives 0.25, with 5 left 0.75, and never
        /// less than 0.01. Outside that segment or outside a leave command, the avatar is full
        /// size.
        /// </summary>
        public override void StateUpdate() {
            var state = base.currentComState<AvatarControl.ComStateLeaveBase>();

            if ( state == null || state.CurrentPathIndex != 1 || state.CurrentPathDistance < epsilon ) {
                this.SetScale(ActionStateLeaveBase.defaultScale);
                return;
            }

            float dist = state.CurrentPathDistance;
            float moveDist = Vector2.Distance(avatar.MoveState.Target, avatar.Position);
            float scale = Mathf.Clamp01(1f - moveDist / dist);
            this.SetScale(Mathf.Max(scale, ActionStateLeaveBase.minScale));
        }

        /// <summary>
        /// Always leaves at full size, whichever action comes next.
        /// </summary>
        public override void LeaveAction(ActionStatus nextAction) {
            this.SetScale(ActionStateLeaveBase.defaultScale);
        }

        /// <summary>
        /// Scales against defaultScale (1) and keeps the sign of each axis.
        /// </summary>
        protected void SetScale(float scale) {
            float signX = Mathf.Sign(this.avatar.Scale.x);
            float signY = Mathf.Sign(this.avatar.Scale.y);
            var val = scale * ActionStateLeaveBase.defaultScale;
            this.avatar.Scale = new Vector2(signX * val, signY * val);
        }
    }
    #endregion 行動クラス

    /// <summary>
    /// 待機キャラ処理
    /// </summary>
    private class AssignProperty {
        /// <summary>
        /// Read through NeedHandoff; Assign and Unassign create and drop the holder.
        /// </summary>
        public bool needHandoff;    // 交代処理してから帰るキャラなのか
    }

    #region 移動系
    /// <summary>
    /// 移動系の管理
    /// </summary>
    private class MoveControl {
        /// <summary>
        /// Owning avatar, whose current mover receives each new target.
        /// </summary>
        private AvatarControl avatar = null;

        // ターゲット
        private Vector2 target;

        public MoveControl(AvatarControl control) {
            this.avatar = control;
        }

        #region properties
        public Vector2 Target { get { return this.target; } }
        #endregion properties


        /// <summary>
        /// 目的地の座標をセットする
        /// </summary>
        /// <param name="pos">目的地</param>
        public void SetTarget(Vector2 pos, float speedScale = 1f) {
            // Stores the target and passes it, with the speed scale, to the mover that is active
            // now. Callers that leave out speedScale set it back to 1, which ends a faster scale
            // such as ParadeCheer's 2.
            this.target = pos;
            this.avatar.MoveState.SetTarget(pos);
            this.avatar.MoveState.SpeedScale = speedScale;
        }
    }
    #endregion 移動系
    
    #region 命令状態
    /// <summary>
    /// 命令状態フラグ
    /// </summary>
    [System.Flags]
    private enum ComInput {
        /// <summary>
        /// Bit flags that command states raise each frame through SetInput and the action selectors
        /// read. Down together with Working selects Working2, and EnterTarget or LeaveTarget
        /// selects the facility actions.
        /// </summary>
        Invalid = 0,
        
        Up = 1 << 0,
        Down = 1 << 1,
        Left = 1 << 2,
        Right = 1 << 3,
        Walk = 1 << 4,
        Working = 1 << 5,
        EnterTarget = 1 << 6,
        LeaveTarget = 1 << 7,

        Bow = 1 << 8,
    }

    /// <summary>
    /// 命令管理の内部クラス
    /// </summary>
    [System.Serializable]
    private class ComControl {

        [SerializeField]
        private AvatarControl avatar = null;

        /// <summary>
        /// Seconds since the last SetComStatus; Update adds deltaTime every frame.
        /// </summary>
        public float timer;

        /// <summary>
        /// Flags raised during this frame's command update; ClearInput empties them at the start of
        /// each ComUpdate.
        /// </summary>
        [SerializeField]
        private AvatarControl.ComInput comInput = ComInput.Invalid;       // 命令したい状態

        // 移動先とタイルオブジェクト
        [SerializeField]
        private Vector2 targetPos;
        /// <summary>
        /// When set, path searches head for the object's entrance instead of targetPos.
        /// </summary>
        [SerializeField]
        private TileObject targetTileObject;
        /// <summary>
        /// Departure object read by the leave and return states to pick their path and input.
        /// </summary>
        [SerializeField]
        private TileObject fromTileObject;

        /// <summary>
        /// Seconds that leave and return states wait, measured with timer, before they move.
        /// </summary>
        [SerializeField]
        private float delaySeconds;  // タイルオブジェクトに入る時のディレイ秒数

        // コンストラクタ
        public ComControl(AvatarControl control) {
            this.avatar = control;
        }

        #region properties
        public Vector2 TargetPos { get { return this.targetPos; } }
        public TileObject TargetTileObject { get { return this.targetTileObject; } }
        public TileObject FromTileObject { get { return this.fromTileObject; } }

        public float DelaySeconds{
            get { return this.delaySeconds; }
            set { this.delaySeconds = value; }
        }
        #endregion properties


        // 移動先の登録
        public void SetTarget(Vector2 pos, TileObject from = null, float delay = 0f) {
            // A point target clears the tile object, so GetComStatusFromTarget later gives Invalid
            // for it.
            this.targetPos = pos;
            this.targetTileObject = null;
            this.fromTileObject = from;
            this.delaySeconds = delay;
        }

        public void SetTarget(TileObject targetTileObj, TileObject from = null, float delay = 0f) {
            // An object target stores the current position as targetPos; the object decides the
            // route.
            this.targetPos = this.avatar.Position;
            this.targetTileObject = targetTileObj;
            this.fromTileObject = from;
            this.delaySeconds = delay;
        }
        
        // 命令状態を登録
        public void SetInput(ComInput comInput) {
            // ORs the flags in, so several inputs can be raised in one frame, for example Working
            // and then Down.
            this.comInput |= comInput;
        }

        /// <summary>
        /// 命令状態を削除する
        /// </summary>
        public void ClearInput() {
            // Called at the start of every ComUpdate, so inputs never carry over from one frame to
            // the next.
            this.comInput = ComInput.Invalid;
        }

        /// <summary>
        /// 命令内容に含まれているか
        /// </summary>
        /// <param name="flags">指定命令</param>
        /// <returns>指定命令の情報を含む場合はtrueを返却</returns>
        public bool ContainsInput(ComInput flags) {
            // True only when every bit of flags is set. With Working and Down raised,
            // ContainsInput(Down) and ContainsInput(Working) are both true. Invalid has no bits,
            // so passing it gives true.
            if ((this.comInput & flags) != flags) {
                return false;
            }
            return true;
        }
    }
    #endregion 命令状態
    
    #region ComState

    /// <summary>
    /// アクションデコシプレイヤー
    /// </summary>
    public class ComStateActionDecoration : AvatarControl.ComStateBase {

        /// <summary>
        /// Facility read from the command target in Reset and told which avatar plays once the
        /// vertex is reached.
        /// </summary>
        private ActionDecorationFacility actionDecoFacility = null;

        private VertexProperty verProperty;
        private bool isArrived;
        protected ZaldeTia.PathTracer pathTracer = new ZaldeTia.PathTracer();

        public ComStateActionDecoration(AvatarControl avatarMain) : base(avatarMain) { }

        /// <summary>
        /// Reads the facility from the command target and the work vertex assigned to this avatar,
        /// then builds a two-point path in the facility's local space from the avatar to that
        /// vertex.
        /// </summary>
        public override void Reset() {
            this.isArrived = false;

            this.actionDecoFacility = avatar.comControl.TargetTileObject as ActionDecorationFacility;

            this.verProperty = this.actionDecoFacility.GetVertexProperty(avatar);

            // 一続きになるように移動．
            var myPos = (Vector2)this.actionDecoFacility.transform.InverseTransformPoint(avatar.Position);
            var path = new ZaldeTia.Path2D(myPos, this.verProperty.vertex);

            this.pathTracer.SetPath(this.actionDecoFacility.gameObject, path);
            this.avatar.moveControl.SetTarget(this.pathTracer.Point);
        }

        public override void ComUpdate() {

            // Once the avatar has arrived, Working is raised every frame so the work action
            // continues. On the final arrival the facility is told which avatar plays, and the
            // avatar turns the way the vertex says.
            if ( isArrived ) {
                this.avatar.comControl.SetInput(AvatarControl.ComInput.Working);
            } else {
                if ( avatar.MoveState.IsArrivedTarget ) {
                    if ( this.pathTracer.IsEndPoint ) {
                        this.actionDecoFacility.SetPlayingAvatar(avatar);

                        var front = GetAvatarFront();
                        var left = GetAvatarLeft();

                        avatar.SetDirection(front, left);
                        this.avatar.comControl.SetInput(AvatarControl.ComInput.Working);

                        this.isArrived = true;
                    } else {
                        this.pathTracer.Next();

                        this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                        this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                    }
                } else {
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                }
            }
        }

        /// <summary>
        /// A horizon of Left or Right fixes the side, and anything else keeps the current one. A
        /// back-facing facility whose animation includes the avatar mirrors the result.
        /// </summary>
        private bool GetAvatarLeft() {

            bool left = false;
            if ( this.verProperty.horizon == VertexProperty.Horizon.Left ) {
                left = true;
            } else if ( this.verProperty.horizon == VertexProperty.Horizon.Right ) {
                left = false;
            } else {
                left = avatar.IsLeft;
            }

            //! 奥向きでアバター込みのアニメーションならば反転する
            if ( this.actionDecoFacility.Direction == FacilityModel.Direction.Back && this.actionDecoFacility.IsAnimationWithAvatar ) {
                left = !left;
            }
            return left;
        }

        /// <summary>
        /// A vertical of Down faces front and Up faces back; anything else keeps the current
        /// facing.
        /// </summary>
        private bool GetAvatarFront() {
            bool front = false;
            if ( this.verProperty.vertical == VertexProperty.Vertical.Down ) {
                front = true;
            } else if ( this.verProperty.vertical == VertexProperty.Vertical.Up ) {
                front = false;
            } else {
                front = avatar.IsFront;
            }
            return front;
        }
    }

    /// <summary>
    /// アパレルプレイヤー
    /// </summary>
    public class ComStateApparel : AvatarControl.ComStateWorkingBase {
        public ComStateApparel(AvatarControl avatarMain) : base(avatarMain) { }

        private ApparelFacility apparel;

        /// <summary>
        /// The facility is fetched before base.Reset, because the base calls GetVertexPropertyCount
        /// and GetVertexProperty, which read it.
        /// </summary>
        public override void Reset() {
            this.apparel = this.avatar.comControl.TargetTileObject.GetComponent<ApparelFacility>();
            base.Reset();
        }

        protected override int GetVertexPropertyCount() {
            return apparel.GetVertexPropertyCount();
        }

        protected override VertexProperty GetVertexProperty(int index) {
            return apparel.GetVertexProperty(index);
        }
    }

    /// <summary>
    /// 施設建設プレイヤー
    /// </summary>
    public class ComStateConstruct : AvatarControl.ComStateWorkingBase {
        public ComStateConstruct(AvatarControl avatarMain) : base(avatarMain) { }

        /// <summary>
        /// This avatar's position among the construct avatars; it decides which block of work
        /// points it takes.
        /// </summary>
        private int assignNum;
        private TileObject target;

        private enum ConstructType {
            Sea,    // 漁場
            Mine,   // 掘っていく
            Mountain,   // 山登り
            TradeShip,  // 交易船
            Other
        }

        /// <summary>
        /// Splits the target's work points between the avatars there whose override is Construct,
        /// so each works its own block. CacheWorkPath runs first because the vertex lookups below
        /// depend on target.
        /// </summary>
        public override void Reset() {
            target = this.avatar.comControl.TargetTileObject;
            this.CacheWorkPath();
            // The LINQ filter keeps the order of target.AvatarControls, and that order defines
            // assignNum.
            var constructAvatars = 
                target.AvatarControls.Where((a)=>a.OverrideAnimationName == "Construct")
            .ToList();
            int avatarCount = constructAvatars.Count;
            this.assignNum = constructAvatars.IndexOf(this.avatar);

            //! ここでは 0,1,2と並んでいることが保障されていないので、上位処理でソートされていない場合は
            //  avatarCountの追加を行う
            if ( this.assignNum < 0 ) {
                // An avatar not yet in the list takes the next slot and counts itself in the
                // total.
                this.assignNum = avatarCount;
                ++avatarCount;
            }

            // アバターに割り当てていく
            if ( avatarCount <= 0 ) {
                this.vertexRangeMin = 0;
                this.vertexRangeMax = this.GetVertexPropertyCount();
            } else {
                int splitNum = this.GetSplitNumber(this.assignNum, avatarCount);
                
                // 頂点数
                int vertexCount = this.GetVertexPropertyCount();

                // 一個分の設定割合
                int baseLen = vertexCount / avatarCount;

                // baseLenで総頂点数を割った余り
                int overLength = vertexCount % avatarCount;

                // Blocks are vertexCount / avatarCount points long, and the first overLength
                // blocks get one extra point. Example: 10 points and 3 avatars give baseLen 3 and
                // overLength 1, so split 0 takes [0,4), split 1 takes [4,7) and split 2 takes
                // [7,10).
                if ( overLength <= 0 ) {
                    this.vertexRangeMin = (splitNum) * baseLen;
                    this.vertexRangeMax = (splitNum + 1) * baseLen;
                } else {
                    if ( splitNum < overLength ) {
                        this.vertexRangeMin = (splitNum) * baseLen + (splitNum);
                        this.vertexRangeMax = (splitNum + 1) * baseLen + (splitNum + 1);
                    } else {
                        this.vertexRangeMin = (splitNum) * baseLen + overLength;
                        this.vertexRangeMax = (splitNum + 1) * baseLen + overLength;
                    }
                }
            }
            
            // base.Reset is not called, so the range set above is the one SelectMovePath uses.
            this.timer = 0;
            var pTrans = this.GetVertexPropertyBase();
            this.pathTracer.SetPath(pTrans.gameObject, this.SelectMovePath(out targetIndex));
        }

        /// <summary>
        /// Harbors keep their repair points under a separate transform, and the path is built in
        /// that transform's space.
        /// </summary>
        protected override Transform GetVertexPropertyBase() {
            if ( this.target is TradeShipHarbor ) {
                var tradeShip = (TradeShipHarbor)this.target;
                return tradeShip.GetRepairWorkPointBase();
            } else {
                return base.GetVertexPropertyBase();
            }
        }

        /// <summary>
        /// Returns 0 for any other target, which SelectMovePath turns into a one-point path at the
        /// avatar.
        /// </summary>
        protected override int GetVertexPropertyCount() {
            if ( this.target is ConstructionFacility ) {
                var facility = (ConstructionFacility)this.target;
                return facility.GetVertexPropertyCount();
            } else if(this.target is TradeShipHarbor) {
                var tradeShip = (TradeShipHarbor)this.target;
                return tradeShip.GetRepairWorkPointCount();
            }
            return 0;
        }

        /// <summary>
        /// Returns a default VertexProperty for any other target.
        /// </summary>
        protected override VertexProperty GetVertexProperty(int index) {
            if ( this.target is ConstructionFacility ) {
                var facility = (ConstructionFacility)this.target;
                return facility.GetVertexProperty(index);
            } else if ( this.target is TradeShipHarbor ) {
                var tradeShip = (TradeShipHarbor)this.target;
                return tradeShip.GetRepairWorkPoint(index);
            }
            return new VertexProperty();
        }

        /// <summary>
        /// 施設によって掘るのに割り込みが可能な方法を割りたてる必要があります
        /// </summary>
        private int GetSplitNumber(int assignNumber, int avatarCount) {

            // Reorders which block each avatar takes, by facility kind. Sea keeps the order. Mine
            // and Mountain swap 0 and 1, and with three or more avatars every index from 2 up
            // takes block 2. TradeShip with three maps 0→2, 1→1, 2→0 and swaps with two. Others
            // with three map 0→0, 1→2, 2→1.
            ConstructType type = this.GetConstructType();
            switch ( type ) {
            case ConstructType.Sea:
                break;
            case ConstructType.Mine:
            case ConstructType.Mountain:
                if ( avatarCount >= 3 ) {
                    if ( assignNumber == 0 ) {
                        assignNumber = 1;
                    } else if ( assignNumber == 1 ) {
                        assignNumber = 0;
                    } else {
                        assignNumber = 2;
                    }
                } else if ( avatarCount >= 2 ) {
                    if ( assignNumber == 0 ) {
                        assignNumber = 1;
                    } else {
                        assignNumber = 0;
                    }
                }
                break;
            case ConstructType.TradeShip:
                if ( avatarCount >= 3 ) {
                    if ( assignNumber == 0 ) {
                        assignNumber = 2;
                    } else if ( assignNumber == 1 ) {
                        assignNumber = 1;
                    } else {
                        assignNumber = 0;
                    }
                } else if ( avatarCount >= 2 ) {
                    if ( assignNumber == 0 ) {
                        assignNumber = 1;
                    } else {
                        assignNumber = 0;
                    }
                }
                break;
            default:
                if ( avatarCount >= 3 ) {
                    if ( assignNumber == 0 ) {
                        assignNumber = 0;
                    } else if ( assignNumber == 1 ) {
                        assignNumber = 2;
                    } else {
                        assignNumber = 1;
                    }
                }
                break;
            }
            
            return assignNumber;
        }

        /// <summary>
        /// The category comes from the master record. A ConstructionFacility with no record, or
        /// with another category, counts as Other.
        /// </summary>
        private ConstructType GetConstructType() {
            if ( this.target is ConstructionFacility ) {
                var facility = (ConstructionFacility)this.target;
                var fModel = Model.MstFacility.FindByID(facility.Model.mstFacilityId);
                if ( fModel != null ) {
                    if ( fModel.Category == Model.FacilityCategory.Sea ) {
                        return ConstructType.Sea;
                    } else if ( fModel.Category == Model.FacilityCategory.Mine ) {
                        return ConstructType.Mine;
                    } else if ( fModel.Category == Model.FacilityCategory.Mountain ) {
                        return ConstructType.Mountain;
                    }
                }
            } else if ( this.target is TradeShipHarbor ) {
                return ConstructType.TradeShip;
            }
            return ConstructType.Other;
        }
    }

    /// <summary>
    /// 邸宅中に待機する命令クラス
    /// </summary>
    public class ComStateEnterFacility : AvatarControl.ComStateEnterBase {
        /// <summary>
        /// コンストラクター
        /// </summary>
        public ComStateEnterFacility(AvatarControl avatarMain)
            : base(avatarMain) { }

        // ターゲットGetを提供する
        protected override TileObject GetArriveTarget() {
            // Enters whatever object the command targets.
            return this.avatar.comControl.TargetTileObject;
        }
    }

    /// <summary>
    /// マイハウスに戻る命令クラス
    /// </summary>
    public class ComStateEnterMyHouse : AvatarControl.ComStateEnterBase {
        /// <summary>
        /// コンストラクター
        /// </summary>
        public ComStateEnterMyHouse(AvatarControl avatarMain)
            : base(avatarMain) { }

        // マイハウスオブジェクトを返却する
        protected override TileObject GetArriveTarget() {
            // Always enters the house, whatever the command target is.
            return FacilityManager.Instance.MyHouse;
        }
    }

    /// <summary>
    /// 入場する命令クラス
    /// </summary>
    public class ComStateEnterTrain : AvatarControl.ComStateEnterBase {
        public ComStateEnterTrain(AvatarControl avatarMain)
            : base(avatarMain) { }

        /// <summary>
        /// Replaces the base Reset. The path runs in world space from the avatar to the train's end
        /// position, and distance is its last segment, over which the entering action shrinks the
        /// avatar.
        /// </summary>
        public override void Reset() {
            // セット
            var train = FarmRoot.FixedObjects.GetTrain();
            var paths = new ZaldeTia.Path2D(this.avatar.Position, (Vector2)train.EndPos.position);

            // 移動距離を残距離の割合にする
            if ( paths.Count >= 2 ) {
                this.distance = Vector2.Distance(paths[paths.Count - 1], paths[paths.Count - 2]);
            } else {
                this.distance = Vector2.Distance(avatar.MoveState.Target, avatar.Position);
            }

            this.pathTracer.SetPath(null, paths);
            this.avatar.moveControl.SetTarget(this.pathTracer.Point);
        }

        public override void ComUpdate() {
            if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( !this.pathTracer.IsEndPoint ) {
                    this.pathTracer.Next();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.EnterTarget);
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                } else {
                    // 到着時のコールバックで命令状態を切り替える
                    this.avatar.OnArrivedTarget();
                    // OnArrivedTarget already cleared the field before invoking it; this second
                    // clear also removes any callback the invoked one registered.
                    this.avatar.onArrivedTarget = null;
                }
            } else {
                this.avatar.comControl.SetInput(AvatarControl.ComInput.EnterTarget);
            }
        }

        /// <summary>
        /// Not used by this class's own Reset; the train is found through FarmRoot instead.
        /// </summary>
        protected override TileObject GetArriveTarget() {
            return null;
        }
    }

    public class ComStateEnterVoyage : AvatarControl.ComStateEnterBase {
        public ComStateEnterVoyage( AvatarControl avatarMain )
            :base(avatarMain) { }

        /// <summary>
        /// Walks the harbor's leave path backwards. distance is its first stretch, path[0] to
        /// path[1], which is the last one walked.
        /// </summary>
        public override void Reset() {
            var tradeShip = this.GetArriveTarget() as TradeShipHarbor;
            var path = tradeShip.GetLeaveShipLocalPath();
            var startPos = tradeShip.transform.TransformPoint(path[0]);
            if ( path.Count >= 2 ) {
                this.distance = Vector2.Distance(path[0], path[1]);
            } else {
                this.distance = Vector2.Distance(avatar.MoveState.Target, avatar.Position);
            }

            this.pathTracer.SetPath(tradeShip.gameObject, path);
            this.pathTracer.Reverse();

            // 目標座標と近ければ、逆向きで初期化したために最初の地点が、
            // 乗船位置と近くなってしまったのでスキップ
            if ( Vector2.Distance(startPos, this.avatar.Position) < epsilon ) {
                // The avatar already stands within epsilon (0.5) of path[0] in world space, so the
                // tracer is advanced to its end.
                while(this.pathTracer.IsEndPoint == false) {
                    this.pathTracer.Next();
                }
            }

            this.avatar.moveControl.SetTarget(this.pathTracer.Point);
        }

        // ターゲットGetを提供する
        protected override TileObject GetArriveTarget() {
            return this.avatar.comControl.TargetTileObject;
        }
    }

    /// <summary>
    /// 牧草地プレイヤー
    /// </summary>
    public class ComStateFeedMill : AvatarControl.ComStateBase {
        protected ZaldeTia.PathTracer pathTracer = new ZaldeTia.PathTracer();

        public ComStateFeedMill(AvatarControl avatarMain) : base(avatarMain) { }

        /// <summary>
        /// Joins the entrance path at the point closest to the avatar and walks inward to the
        /// path's first point.
        /// </summary>
        public override void Reset() {
            var target = this.avatar.comControl.TargetTileObject;

            if ( target != null ) {
                var path = target.GetEntranceLocalPath(avatar);

                if ( VerifyPath(path) ) {
                    // 自分から一番近いインデックスを割り出して、省いたルートを使う
                    var pos = (Vector2)target.transform.InverseTransformPoint(this.avatar.Position);
                    var index = path.FindNearestIndex(pos);

                    Vector2 dir, nextDir;  // 移動ベクトル方向
                    // When the directions to path[index] and path[index-1] point apart (dot ≤ 0),
                    // the avatar lies between them and the join moves back one point.
                    if ( index > 0 ) {
                        dir = path[index] - pos;
                        nextDir = path[index - 1] - pos;
                        if ( Vector2.Dot(dir, nextDir) <= 0 ) {
                            --index;
                        }
                    }

                    // The avatar's own local position is appended and the list reversed, so the
                    // walk starts where the avatar stands.
                    var newPath = path.SubPath(0, index);
                    newPath.Add(pos);

                    newPath.Reverse();
                    this.pathTracer.SetPath(target.gameObject, newPath);
                }
            }

            // With no target, or a path under two points, the tracer is left as it was.
            this.avatar.moveControl.SetTarget(this.pathTracer.Point);
        }

        /// <summary>
        /// At the end the avatar faces back, and left unless the facility faces Back, and raises
        /// Working every frame.
        /// </summary>
        public override void ComUpdate() {
            if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( this.pathTracer.IsEndPoint ) {
                    // 向きだけ変えて作業状態になる
                    var facility = avatar.comControl.TargetTileObject as FacilityBase;
                    bool front = false;
                    bool left = facility == null || facility.Direction != FacilityModel.Direction.Back;
                    avatar.SetDirection(front, left);
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Working);
                } else {
                    this.pathTracer.Next();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                }
            } else {
                this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
            }
        }
    }

    /// <summary>
    /// 訓練所にある大学に行く命令クラス
    /// </summary>
    public class ComStateGotoUniversity : AvatarControl.ComStateSchoolBase {
        /// <summary>
        /// コンストラクター
        /// </summary>
        public ComStateGotoUniversity(AvatarControl avatarMain)
            : base(avatarMain) { }

        /// <summary>
        /// Uses the school's go path. When SetGotoPath sets nothing (returns true), the avatar
        /// path-finds to the command target instead.
        /// </summary>
        public override void Reset() {
            var school = FacilityManager.Instance.School;
            var arrived = this.SetGotoPath(school.GotoLocalPath, school.gameObject);

            if ( arrived ) {
                this.pathTracer.SetPath(null, SearchPathToComTarget());
                this.pathTracer.Next();
            }
            this.avatar.moveControl.SetTarget(this.pathTracer.Point);
        }

        /// <summary>
        /// At the end only Walk is raised; this command does not switch to another one by itself.
        /// </summary>
        public override void ComUpdate() {
            if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( this.pathTracer.IsEndPoint ) {
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                } else {
                    this.pathTracer.Next();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                }
            } else {
                this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
            }
        }
    }

    /// <summary>
    /// 子育て家に移動する命令クラス
    /// </summary>
    public class ComStateGotoPraingBaby : AvatarControl.ComStateBase {
        protected ZaldeTia.PathTracer pathTracer = new ZaldeTia.PathTracer();

        public ComStateGotoPraingBaby(AvatarControl avatarMain)
            : base(avatarMain) { }

        /// <summary>
        /// リセット
        /// </summary>
        public override void Reset() {

            //! 訓練所前の道に向かう
            this.avatar.moveControl.SetTarget(FarmRoot.FixedObjects.SchoolRoad);
        }

        /// <summary>
        /// Heads straight for SchoolRoad through the mover. On arrival, once the tracer reports its
        /// end, it switches to WaitPraingBaby.
        /// </summary>
        public override void ComUpdate() {

            if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( this.pathTracer.IsEndPoint ) {
                    this.avatar.SetComStatus(ComStatus.WaitPraingBaby);
                } else {
                    this.pathTracer.Next();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                }
            } else {
                this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
            }
        }

        /// <summary>
        /// Clears the tracer when the command changes.
        /// </summary>
        public override void LeaveCom(ComStatus nextSta) {
            this.pathTracer.Clear();
        }
    }

    /// <summary>
    /// 訓練所に行く命令クラス
    /// </summary>
    public class ComStateGotoSchool : AvatarControl.ComStateSchoolBase {
        /// <summary>
        /// コンストラクター
        /// </summary>
        public ComStateGotoSchool(AvatarControl avatarMain)
            : base(avatarMain) { }

        /// <summary>
        /// リセット
        /// </summary>
        public override void Reset() {
            // A target that is not a school skips the go path and path-finds to the command
            // target.
            var school = this.avatar.comControl.TargetTileObject as SchoolFacility;
            var arrived = true;
            if ( school != null ) {
                arrived = this.SetGotoPath(school.GotoLocalPath, school.gameObject);
            }

            if ( arrived ) {
                this.pathTracer.SetPath(null, SearchPathToComTarget());
                this.pathTracer.Next();
            }

            this.avatar.moveControl.SetTarget(this.pathTracer.Point);
        }

        /// <summary>
        /// 更新
        /// </summary>
        public override void ComUpdate() {
            if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( this.pathTracer.IsEndPoint ) {
                    // The status becomes Invalid before the callback runs, so a callback that sets
                    // a new command is not overwritten.
                    this.avatar.SetComStatus(ComStatus.Invalid);
                    this.avatar.OnArrivedTarget();
                } else {
                    this.pathTracer.Next();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                }
            } else {
                this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
            }
        }
    }

    /// <summary>
    /// ショッピングカートに向かう
    /// </summary>
    public class ComStateGotoShopping : AvatarControl.ComStateSchoolBase {
        private bool cartArrived;

        public ComStateGotoShopping(AvatarControl avatarMain) : base(avatarMain) { }

        /// <summary>
        /// Returns without touching the tracer when the target or its assigned cart is missing. The
        /// path is in the facility's local space: the cart position first, then the facility's go
        /// path.
        /// </summary>
        public override void Reset() {
            var target = this.avatar.comControl.TargetTileObject as ShoppingCartFacility;
            if ( target == null ) {
                return;
            }

            var cart = target.GetAssignedCart(this.avatar.ModelData);
            if ( cart == null ) {
                return;
            }

            // カートに移動し、その後施設に向かう地点を作る
            var cartPos = new ZaldeTia.Path2D();
            cartPos.Add(cart.transform.localPosition);
            cartPos.AddRange(target.GotoLocalPath);

            // カートのオフセットでアバターを動かすアニメーションと、
            // 施設の入り口前まで移動して見えなくすることの二つ別けて移動させる
            this.pathTracer.SetPath(target.gameObject, cartPos);
            this.cartArrived = false;

            this.avatar.moveControl.SetTarget(this.pathTracer.Point);
        }

        /// <summary>
        /// Finishes as soon as the avatar has been put on the facility's restore position, for
        /// example by PutToTarget.
        /// </summary>
        public override void ComUpdate() {
            //! 既に復帰位置に戻されていれば終了する
            if ( this.IsRestore() ) {
                this.avatar.SetComStatus(ComStatus.Invalid);
                return;
            }

            if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( this.pathTracer.IsEndPoint ) {
                    this.avatar.SetComStatus(ComStatus.Invalid);
                } else {
                    // The first waypoint reached is the cart. It is notified once, the Shopping
                    // override is applied and the cart sound plays; later waypoints skip this.
                    this.pathTracer.Next();  

                    //! カートに到着したらカートに通知する
                    if (!this.cartArrived) {
                        var target = this.avatar.comControl.TargetTileObject as ShoppingCartFacility;
                        var cart = target.GetAssignedCart(this.avatar.ModelData);
                        cart.OnAvatarArrived();
                        this.avatar.OverrideAnimation("Shopping");

                        //! ここで荷台（自立ショッピングカートの時）オブジェクトの移動音を流したいので、、、音を流す
                        SoundManager.Instance.PlaySound("se_etc_shopping_cart");

                    }

                    this.cartArrived = true;

                    // Called at every waypoint, but the callback clears itself, so each assignment
                    // runs only once.
                    this.avatar.OnArrivedTarget();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                }
            } else {
                this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
            }
        }

        /// <summary>
        /// Unity's Vector2 equality allows only a very small tolerance, so this is true only when
        /// the avatar stands on the restore position.
        /// </summary>
        private bool IsRestore() {
            var target = this.avatar.comControl.TargetTileObject as ShoppingCartFacility;
            var param = target.GetRestoreAvatarParameter(this.avatar);
            return this.avatar.Position == param.Position;
        }
    }

    /// <summary>
    /// 列車に向かう命令クラス
    /// </summary>
    public class ComStateGotoTrain : AvatarControl.ComStateBase {
        private Train train;

        protected ZaldeTia.PathTracer pathTracer = new ZaldeTia.PathTracer();

        public ComStateGotoTrain(AvatarControl avatarMain)
            : base(avatarMain) { }

        /// <summary>
        /// Builds the path from the world positions of the train's path transforms, in their order.
        /// </summary>
        public override void Reset() {
            this.train = FarmRoot.FixedObjects.GetTrain();

            var paths = new ZaldeTia.Path2D();
            foreach ( var trans in this.train.Paths ) {
                paths.Add(trans.position);
            }

            this.pathTracer.SetPath(null, paths);
            this.avatar.moveControl.SetTarget(this.pathTracer.Point);
        }

        public override void ComUpdate() {
            if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( this.pathTracer.IsEndPoint ) {
                    // At the end EnterTrain takes over and walks to the train's end position.
                    this.avatar.SetComStatus(ComStatus.EnterTrain);
                } else {
                    this.pathTracer.Next();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                }
            } else {
                this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
            }
        }
    }

    /// <summary>
    /// 徒歩で移動する命令クラス
    /// </summary>
    public class ComStateGotoWalk : AvatarControl.ComStateBase {
        protected ZaldeTia.PathTracer pathTracer = new ZaldeTia.PathTracer();

        public ComStateGotoWalk(AvatarControl avatarMain)
            : base(avatarMain) { }

        /// <summary>
        /// A school target is passed on to GotoSchool. The return is needed because that nested
        /// SetComStatus has already run GotoSchool's Reset.
        /// </summary>
        public override void Reset() {
            if ( this.avatar.comControl.TargetTileObject is SchoolFacility ) {
                this.avatar.SetComStatus(ComStatus.GotoSchool);
                return;
            }

            var path = SearchPathToComTarget();
            if ( this.avatar.comControl.TargetTileObject is PlowFieldFacility ) {
                // For a plow field, the last point moves to a corner of its tile that faces the
                // approach. Arriving downward (last segment with negative y) uses TileTop, upward
                // uses TileBottom, a level approach toward negative x uses TileRight, and any
                // other uses TileLeft.
                if ( path.Count > 1 ) {

                    //! ワークポイントに行く前に行きたい所まで到着しないように、一番近そうな畑メッシュの頂点に向かう
                    var dst = path[path.Count - 1];
                    var orgUV = FarmRoot.Territory.Tiles.WorldToUV(dst);
                    Vector2 newTarget;
                    Vector2 diff = path[path.Count - 1] - path[path.Count - 2];
                    float upDown = Vector2.Dot(diff, Vector2.up);
                    if ( upDown < 0f ) {
                        newTarget = (Vector2)FarmRoot.Territory.Tiles.TileTop(orgUV);
                    } else if ( upDown > 0f ) {
                        newTarget = (Vector2)FarmRoot.Territory.Tiles.TileBottom(orgUV);
                    } else {
                        float leftRight = Vector2.Dot(diff, Vector2.right);
                        if ( leftRight < 0f ) {
                            newTarget = (Vector2)FarmRoot.Territory.Tiles.TileRight(orgUV);
                        } else {
                            newTarget = (Vector2)FarmRoot.Territory.Tiles.TileLeft(orgUV);
                        }
                    }
                    path[path.Count - 1] = newTarget;
                } else {
                    //! 経路が1点しかない時はそのタイルの上端に向かわせる
                    var orgUV = FarmRoot.Territory.Tiles.WorldToUV(path[0]);
                    // With a single-point path, the target becomes the top corner of that tile.
                    path[0] = FarmRoot.Territory.Tiles.TileTop(orgUV);
                }
            }

            this.pathTracer.SetPath(null, path);
            // Next is called once before the first target is taken, as in most path-following
            // states here.
            this.pathTracer.Next();
            this.avatar.moveControl.SetTarget(this.pathTracer.Point);
        }

        public override void ComUpdate() {
            if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( this.pathTracer.IsEndPoint ) {
                    // The next command is derived from the target first, and the callback fires
                    // afterwards, so the callback runs after that command's Reset.
                    var comStatus = this.avatar.GetComStatusFromTarget();
                    this.avatar.SetComStatus(comStatus);
                    this.avatar.OnArrivedTarget();
                } else {
                    this.pathTracer.Next();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                }
            } else {
                this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
            }
        }

        public override void LeaveCom(ComStatus nextSta) {
            this.pathTracer.Clear();
        }
    }

    public class ComStateJoinFarm : ComStateBase {
        public ComStateJoinFarm( AvatarControl avatarMain ) : base(avatarMain) { }

        private ZaldeTia.PathTracer pathTracer = new ZaldeTia.PathTracer();

        private bool isArrived;
        private float timer = 0f;
        /// <summary>
        /// Straight two-point path from where PutToTarget placed the avatar to moveControl.Target,
        /// which JoinFarm sets before this Reset runs.
        /// </summary>
        public override void Reset() {

            // 現在地から目的地まで真っ直ぐ歩いて行って立ち止まってからお辞儀する
            var path = new ZaldeTia.Path2D(avatar.Position, avatar.moveControl.Target);
            this.pathTracer.SetPath(null, path);
            this.pathTracer.Next();

            this.isArrived = false;
            this.timer = 0f;
        }

        /// <summary>
        /// Three phases: walk, a half-second pause, then the bow. The pause branch runs while timer
        /// &gt; 0, and once it reaches 0 the bow phase watches the animation.
        /// </summary>
        public override void ComUpdate() {
            if ( !this.isArrived ) {
                ComUpdateMove();
            } else if ( timer > 0 ) {
                ComUpdateWait();
            } else {
                ComUpdateBow();
            }
        }

        private void ComUpdateMove() {
            if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( this.pathTracer.IsEndPoint ) {
                    // Faces front and left before pausing.
                    this.avatar.SetDirection(true, true);

                    timer = 0.5f;
                    this.isArrived = true;
                } else {
                    this.pathTracer.Next();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                }
            } else {
                this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
            }
        }

        private void ComUpdateWait() {
            this.timer -= Time.deltaTime;
            if ( this.timer <= 0 ) {
                // Raised only on the frame the timer runs out. Afterwards the stopped avatar keeps
                // the Working action, because SelectActionStop returns Invalid when no flags are
                // raised.
                this.avatar.comControl.SetInput(AvatarControl.ComInput.Working);
            }
        }

        private void ComUpdateBow() {
            // Finishes once the animation controller's CountOfPlayLoop is above zero.
            if ( this.avatar.animControl.CountOfPlayLoop > 0 ) {
                OnFinished();
            }
        }

        private void OnFinished() {
            avatar.OnArrivedTarget();
            // ReturnToStartPoint changes the command, and this class's LeaveCom then resets the
            // animator, which drops the Bow override.
            avatar.ReturnToStartPoint(null);
        }

        public override void LeaveCom( ComStatus nextSta ) {
            this.pathTracer.Clear();
            avatar.ResetAnimator();
        }
    }

    /// <summary>
    /// 邸宅から離れる命令クラス
    /// </summary>
    public class ComStateLeaveFacility : AvatarControl.ComStateLeaveBase {

        /// <summary>
        /// コンストラクター
        /// </summary>
        public ComStateLeaveFacility(AvatarControl avatarMain)
            : base(avatarMain) { }

        /// <summary>
        /// Redirects by departure object: a school goes to ReturnSchool, a shopping cart to
        /// ReturnShopping, and a harbor with the last override Voyage to LeaveVoyage. Otherwise the
        /// base builds the exit path.
        /// </summary>
        public override void Reset() {
            var target = this.GetDepartureTileObject();
            if ( target is SchoolFacility ) {
                this.avatar.SetComStatus(ComStatus.ReturnSchool);
                return;
            }
            if ( target is ShoppingCartFacility ) {
                this.avatar.SetComStatus(ComStatus.ReturnShopping);
                return;
            }
            if ( target is TradeShipHarbor && this.avatar.LastOverrideAnimationName == "Voyage" ) {
                this.avatar.SetComStatus(ComStatus.LeaveVoyage);
                return;
            }
            base.Reset();
        }

        /// <summary>
        /// While inside the departure object, the base walks the exit path. Once outside,
        /// ReturnWalk starts as soon as comControl.timer, counted from SetComStatus, reaches
        /// DelaySeconds.
        /// </summary>
        public override void ComUpdate() {

            //! 漁場、プッシュアウト判定は別途処理
            if ( this.InFacility() ) {
                base.ComUpdate();
            } else if ( this.avatar.comControl.timer >= this.avatar.comControl.DelaySeconds ) {   // アバターがタイルオブジェクトから出たディレイ秒経過した
                this.ArrivedEndPoint();
            }
        }

        public override void LeaveCom(ComStatus nextSta) {
            this.pathTracer.Clear();
            this.ResetScale();
            // Alpha is left alone when the next command is LeaveVoyage.
            if ( nextSta != ComStatus.LeaveVoyage && this.avatar.Alpha != 1f ) {
                this.avatar.Alpha = 1f;
            }
        }

        #region Abstract変数の適応
        protected override TileObject GetDepartureTileObject() {
            return this.avatar.comControl.FromTileObject;
        }

        /// <summary>
        /// Walks back toward the stored target, the house or a point.
        /// </summary>
        protected override void ArrivedEndPoint() {
            this.avatar.SetComStatus(ComStatus.ReturnWalk);
        }
        #endregion Abstract変数の適応

        /// <summary>
        /// 施設内部に存在しているかの判定
        /// </summary>
        /// <returns>施設内部に存在しているか</returns>
        private bool InFacility() {

            //! 岩場やダンジョンを抜けるタイミングは特殊なので別途送り出す
            TileObject fromObj = this.GetDepartureTileObject();
            // For sea and exploration facilities, the avatar is inside while it is on the side of
            // entrance tile center A that faces the current path point B, that is, while the dot
            // product is non-negative.
            if ( fromObj is SeaFacility || fromObj is ExplorationFacility ) {
                Vector2 A = (Vector2)FarmRoot.Territory.Tiles.TileCenter(fromObj.GetEntranceTile(avatar));// From
                Vector2 B = (Vector2)pathTracer.Point;

                //! 入口から見て次の地点側にいる間は施設内部とみなす
                return Vector2.Dot(avatar.Position - A, B - A) >= 0;
            }

            //! そもそも畑等の施設内部から始まっていたりする施設
            if ( fromObj is PlowFieldFacility ) {
                // A plow field never counts as inside, so ReturnWalk starts as soon as the delay
                // has passed.
                return false;
            }

            //! 現在地のタイルが出発したタイルオブジェクトか判定する
            GridUV uv = FarmRoot.Territory.Tiles.WorldToUV(avatar.Position);
            TerritoryAttribute attr = FarmRoot.Territory.GetAttribute(uv);
            // For other objects, the avatar is inside while the tile under it belongs to the
            // departure object.
            if ( attr == null ) {
                return false;
            }

            if ( attr.TileObj == null ) {
                return false;
            }

            if ( attr.TileObj != fromObj ) {
                return false;
            }
            return true;
        }
    }

    public class ComStateLeaveMyHouse : AvatarControl.ComStateLeaveBase {
        public ComStateLeaveMyHouse( AvatarControl avatarMain )
            : base(avatarMain) { }
        
        protected override TileObject GetDepartureTileObject() {
            return FacilityManager.Instance.MyHouse;
        }

        /// <summary>
        /// Continues to the stored object target if there is one, and to TargetPos otherwise,
        /// through the usual GotoWalk.
        /// </summary>
        protected override void ArrivedEndPoint() {
            var tileObject = this.avatar.comControl.TargetTileObject;
            if ( tileObject != null ) {
                this.avatar.MoveToTarget(tileObject);
            } else {
                this.avatar.MoveToTarget(this.avatar.comControl.TargetPos);
            }
        }
    }

    /// <summary>
    /// 列車から出る命令クラス
    /// </summary>
    public class ComStateLeaveTrain : AvatarControl.ComStateLeaveBase {
        public ComStateLeaveTrain( AvatarControl avatarMain )
            : base(avatarMain) { }

        /// <summary>
        /// Replaces the base Reset. An avatar not in the Wait action is taken as already off the
        /// train and goes straight to ReturnTrain. Otherwise it walks in world space to the train's
        /// wait position.
        /// </summary>
        public override void Reset() {

            // 列車から降りていなかったら即座にリターン状態へアップデートをまわす
            if ( !this.InTrain() ) {
                this.ArrivedEndPoint();
                return;
            }

            var train = FarmRoot.FixedObjects.GetTrain();
            var paths = new ZaldeTia.Path2D(this.avatar.Position, (Vector2)train.WaitPos);
            this.pathTracer.SetPath(null, paths);
            this.avatar.moveControl.SetTarget(this.pathTracer.Point);

            if ( paths.Count >= 2 ) {
                this.distance = Vector2.Distance(paths[0], paths[1]);
            } else {
                this.distance = Vector2.Distance(this.avatar.MoveState.Target, this.avatar.Position);
            }
        }

        /// <summary>
        /// Waits DelaySeconds so that several avatars leave one after another, and always raises
        /// LeaveTarget while moving.
        /// </summary>
        public override void ComUpdate() {

            // 複数が被った時に同時出発にならないように、順で出発できるようにする
            if ( this.avatar.comControl.timer < this.avatar.comControl.DelaySeconds ) {
                return;
            }

            // 歩き切った
            if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( this.pathTracer.IsEndPoint ) {
                    this.ArrivedEndPoint();
                } else {
                    this.pathTracer.Next();
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.LeaveTarget);
                }
            } else {
                this.avatar.comControl.SetInput(AvatarControl.ComInput.LeaveTarget);
            }
        }
        
        #region Abstract変数の適応
        protected override TileObject GetDepartureTileObject() {
            return null;
        }

        protected override void ArrivedEndPoint() {
            this.avatar.SetComStatus(ComStatus.ReturnTrain);
        }
        #endregion Abstract変数の適応

        /// <summary>
        /// The Wait action is what marks an avatar still on the train.
        /// </summary>
        private bool InTrain() {
            return this.avatar.ActState.Status == ActionStatus.Wait;
        }
    }

    //! 交易船から出ていく
    public class ComStateLeaveVoyage : AvatarControl.ComStateLeaveBase {
        public ComStateLeaveVoyage( AvatarControl avatarMain )
            : base(avatarMain) { }

        /// <summary>
        /// The harbor's leave path, with the entrance tile center converted into harbor-local space
        /// appended as its last point. distance is the first segment, over which the leave action
        /// grows the avatar.
        /// </summary>
        public override void Reset() {
            var harbor = this.GetDepartureTileObject() as TradeShipHarbor;
            var newPath = harbor.GetLeaveShipLocalPath();
            var entranceUV = harbor.GetEntranceTile(avatar);
            var entrancePos = FarmRoot.Territory.Tiles.TileCenter(entranceUV);
            newPath.Add(harbor.transform.InverseTransformPoint(entrancePos));
            this.pathTracer.SetPath(harbor.gameObject, newPath);
            this.avatar.moveControl.SetTarget(this.pathTracer.Point);

            if ( newPath.Count >= 2 ) {
                this.distance = Vector2.Distance(newPath[0], newPath[1]);
            } else {
                this.distance = Vector2.Distance(this.avatar.MoveState.Target, this.avatar.Position);
            }
        }

        /// <summary>
        /// Walks the path while in the harbor; after leaving, ReturnWalk starts once the delay has
        /// passed.
        /// </summary>
        public override void ComUpdate() {

            if ( this.InHarbor() ) {
                base.ComUpdate();
            } else if ( this.avatar.comControl.timer >= this.avatar.comControl.DelaySeconds ) {   // アバターが交易船から出たディレイ秒経過した
                this.ArrivedEndPoint();
            }
        }

        #region Abstract変数の適応
        protected override TileObject GetDepartureTileObject() {
            return this.avatar.comControl.FromTileObject;
        }

        protected override void ArrivedEndPoint() {
            this.avatar.SetComStatus(ComStatus.ReturnWalk);
        }
        #endregion Abstract変数の適応


        /// <summary>
        /// 施設内部に存在しているかの判定
        /// </summary>
        /// <returns>施設内部に存在しているか</returns>
        private bool InHarbor() {
            // During the Voyage sequence, the avatar counts as inside while its tile u is not
            // above the entrance tile's u. Otherwise it counts as inside while its tile belongs to
            // the harbor.
            TileObject fromObj = this.GetDepartureTileObject();

            //! 交易船の出発演出中はU座標だけで判定する
            if ( this.avatar.LastOverrideAnimationName == "Voyage" ) {
                GridUV entrance = fromObj.GetEntranceTile(avatar);
                GridUV uv = FarmRoot.Territory.Tiles.WorldToUV(avatar.Position);
                return entrance.u >= uv.u;
            }

            //! 現在地のタイルが出発したタイルオブジェクトか判定する
            GridUV current = FarmRoot.Territory.Tiles.WorldToUV(avatar.Position);
            TerritoryAttribute attr = FarmRoot.Territory.GetAttribute(current);
            if ( attr == null ) {
                return false;
            }

            if ( attr.TileObj == null ) {
                return false;
            }

            if ( attr.TileObj != fromObj ) {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// メイドに向かう命令クラス
    /// </summary>
    public class ComStateMaidWalk : AvatarControl.ComStateBase {
        protected ZaldeTia.PathTracer pathTracer = new ZaldeTia.PathTracer();

        public ComStateMaidWalk(AvatarControl avatarMain)
            : base(avatarMain) { }

        /// <summary>
        /// Path-finds to the nursery's entrance and then appends the nursery's MaidPos as the final
        /// point.
        /// </summary>
        public override void Reset() {
            var nursery = this.avatar.comControl.TargetTileObject as NurseryFacility;
            var path = this.SearchPathToTileObject(nursery);
            path.Add(nursery.MaidPos);
            this.pathTracer.SetPath(null, path);
            this.avatar.moveControl.SetTarget(this.pathTracer.Point);
            this.pathTracer.Next();
        }

        public override void ComUpdate() {  // ほとんど同じだが、割り込んだ時に行動を終了できないためComStateGotoWalkとは別クラスにした
            if ( this.avatar.MoveState.IsArrivedTarget ) {
                // Fires the callback before the command drops to Invalid.
                if ( this.pathTracer.IsEndPoint ) {
                    this.avatar.OnArrivedTarget();
                    this.avatar.SetComStatus(ComStatus.Invalid);
                } else {
                    this.pathTracer.Next();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                }
            } else {
                this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
            }
        }

        public override void LeaveCom(ComStatus nextSta) {
            this.pathTracer.Clear();
        }
    }

    /// <summary>
    /// 加工品工場を利用する命令クラス
    /// </summary>
    public class ComStateManufacturer : AvatarControl.ComStateWorkingBase {
        private ManufacturerFacility manufacturer;

        public ComStateManufacturer(AvatarControl avatarMain) : base(avatarMain) { }

        /// <summary>
        /// The facility is fetched before base.Reset, which reads vertex data through it.
        /// </summary>
        public override void Reset() {
            manufacturer = this.avatar.comControl.TargetTileObject.GetComponent<ManufacturerFacility>();
            base.Reset();
        }

        protected override int GetVertexPropertyCount() {
            return manufacturer.GetVertexPropertyCount();
        }

        protected override VertexProperty GetVertexProperty(int index) {
            return manufacturer.GetVertexProperty(index);
        }
    }

    /// <summary>
    /// 保育所を利用する命令クラス
    /// </summary>
    public class ComStateNursery : AvatarControl.ComStateBase {
        private const float waitTime = 1f;   // 待ち時間
        private const float HappyTime = 5f; // 喜び時間

        protected float timer = 0;   // タイマー

        public ComStateNursery(AvatarControl avatarMain)
            : base(avatarMain) { }


        /// <summary>
        /// Idle cycle. While stopped, not sleeping and with no NurseryChild UI open, the timer
        /// counts down, and when it crosses zero the child walks to a random free spot. A timer
        /// already at or below zero restarts through Reset. While moving, Walk is raised until
        /// arrival; the child then drops to Wait and the cycle repeats.
        /// </summary>
        public override void ComUpdate() {
            if ( !this.avatar.ActState.IsMoveAction ) {
                if ( this.avatar.ActStatus != ActionStatus.Sleep ) {
                    NurseryChild child = this.avatar.GetComponent<NurseryChild>();
                    //! UIを開いている間は更新を止める
                    if ( child == null || !child.IsOpenUI ) {
                        if ( this.timer > 0 ) {
                            this.timer -= Time.deltaTime;
                            if ( this.timer <= 0 ) {
                                this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                                this.avatar.moveControl.SetTarget(this.SelectMoveTarget());
                            }
                        } else {
                            // タイマーを初期化
                            this.Reset();
                        }
                    }
                }
            } else {    // 移動状態
                // 到着していなければ歩き続ける
                if ( !this.avatar.MoveState.IsArrivedTarget ) {
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                }
            }
        }

        // タイマーのリセット
        public override void Reset() {
            // Waits 1 second, or 5 when the avatar is Happy at the time of the reset.
            this.timer = (this.avatar.ActStatus != ActionStatus.Happy) ? waitTime : HappyTime;
        }

        protected bool IsExpressionless() {
            NurseryChild child = this.avatar.GetComponent<NurseryChild>();
            if ( child == null ) {
                return false;
            }

            return child.IsExpressionless;
        }

        /// <summary>
        /// 移動目標を確定する
        /// </summary>
        protected virtual Vector2 SelectMoveTarget() {
            // Returns the current position when the target is not a facility or has no
            // FreeWalkArea. The move targets of the facility's avatars are passed to
            // GetRandomTargetPos, and its local result is converted to world space.
            var facility = this.avatar.comControl.TargetTileObject as FacilityBase;
            if ( facility == null ) {
                return this.avatar.Position;
            }

            var freeWalkArea = this.GetFreeWalkArea();
            if ( freeWalkArea == null ) {
                return this.avatar.Position;
            }

            List<Vector2> avatarPosList = new List<Vector2>();
            foreach ( AvatarControl avatar in facility.AvatarControls ) {
                if ( avatar == null ) {
                    continue;
                }

                avatarPosList.Add(avatar.moveControl.Target);
            }

            Vector2 localTargetPos = freeWalkArea.GetRandomTargetPos(avatarPosList, facility.transform);
            return facility.transform.TransformPoint(localTargetPos);
        }

        protected virtual FreeWalkArea GetFreeWalkArea() {
            return this.avatar.comControl.TargetTileObject.GetComponent<FreeWalkArea>();
        }
    }

    public class ComStateParadeAssign : ComStateParadeBase {
        public ComStateParadeAssign( AvatarControl avatar )
            : base(avatar) { }

        /// <summary>
        /// Slot numbers come from positions within 5 units of a slot. An avatar already on its
        /// target slot finishes at once. Otherwise a new tracer is built for a walk behind the row.
        /// </summary>
        public override void Reset() {
            int fromNumber = this.SearchNumber(this.avatar.Position);
            int toNumber = SearchNumber(this.avatar.comControl.TargetPos);

            // 既に立ち位置にいるなら即終了
            if ( fromNumber >= 0 && fromNumber == toNumber ) {
                this.Arrived();
                return;
            }

            // 立ち位置へ移動する
            base.pathTracer = new ZaldeTia.PathTracer();
            base.pathTracer.SetPath(null, this.CreateMovePath(fromNumber, toNumber));
            this.avatar.moveControl.SetTarget(this.pathTracer.Point);
        }

        public override void ComUpdate() {
            if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( this.pathTracer.IsEndPoint ) {
                    this.Arrived();
                } else {
                    this.pathTracer.Next();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                }
            } else {
                this.ComUpdateNotArrive();
            }
        }

        /// <summary>
        /// Turns the collider back on and switches to ParadeNoisy; when called from Reset this is a
        /// nested SetComStatus.
        /// </summary>
        private void Arrived() {
            var collider = this.avatar.GetComponent<Collider2D>();
            if ( collider != null ) {
                collider.SetEnabled(true, null);
            }
            this.avatar.ParadeStatusNoisy();
        }
    }

    // 応援ウィンドウで生徒キャラが行列に向かうための命令クラス
    public abstract class ComStateParadeCheerBase : ComStateParadeBase {
        /// <summary>
        /// Twice the normal speed for marching moves, passed to MoveControl.SetTarget.
        /// </summary>
        protected const float moveSpeedScale = 2f;    // 移動通常より速くする

        public ComStateParadeCheerBase( AvatarControl avatar )
            : base(avatar) { }
    }

    // 応援ウィンドウで生徒がとりあえず行進する命令クラス
    public class ComStateParadeCheer : ComStateParadeCheerBase {
        /// <summary>
        /// Smallest number of slots a single march advances.
        /// </summary>
        private const int minMoveNumber = 15;   //! 最低行進移動量

        private int membersCount;
        private int moveAmount; // 移動量
        private int startNumber;
        private int currentNumber;  // 現在の番号
        private int maxMoveCount;
        private int currentMoveCount;

        public ComStateParadeCheer( AvatarControl avatar )
            : base(avatar) { }

        /// <summary>
        /// moveAmount is at least 15 slots, and maxMoveCount is 33 divided by it with integer
        /// division. Five members give 15 and 2, twenty give 20 and 1, forty give 40 and 0.
        /// </summary>
        public override void Reset() {
            this.membersCount = ParadeManager.Instance.MembersCount;

            //! 生徒の数が極端に少ない時は代替処理して一定の距離、画面外にはみ出るまで移動させる為の処理
            moveAmount = Mathf.Max(this.membersCount, ComStateParadeCheer.minMoveNumber);
            this.startNumber = this.SearchNumber(this.avatar.Position);
            this.currentNumber = this.startNumber;
            this.maxMoveCount = 33 / this.moveAmount;
            this.currentMoveCount = 0;
        }

        /// <summary>
        /// A null tracer means waiting in place, and a set tracer means marching.
        /// </summary>
        public override void ComUpdate() {
            if ( this.pathTracer == null ) {
                this.ComUpdateWait();
            } else {
                this.ComUpdateMove();
            }
        }

        /// <summary>
        /// Moves on only when the avatar is past 95% of the camera's viewport width and is not
        /// Happy. Each move advances moveAmount slots, or membersCount once the move count reaches
        /// maxMoveCount. Example with 5 members from slot 3: the first move goes to 18, the second
        /// to 18+5 = 23.
        /// </summary>
        private void ComUpdateWait() {
            var viewPos = SingletonBehaviour<IngameCamera>.Instance.Camera.WorldToViewportPoint(this.avatar.Position);
            if ( viewPos.x <= 0.95f ) {
                return;
            }

            //! 喜んでいる間は移動しない
            if ( this.avatar.ActStatus == ActionStatus.Happy ) {
                return;
            }

            ++this.currentMoveCount;
            int nextNumber = (this.currentMoveCount >= this.maxMoveCount) ?
                this.currentNumber + this.membersCount : this.currentNumber + this.moveAmount;
            // Targets at slot 34 or above are dropped. The move count was already increased, so a
            // dropped move still counts toward maxMoveCount.
            if ( nextNumber >= 34 ) {
                return;
            }

            // 移動開始
            this.pathTracer = new ZaldeTia.PathTracer();
            this.pathTracer.SetPath(null, this.CreateMovePath(this.currentNumber, nextNumber));
            // Marches at twice normal speed. The collider is off while marching, and bonus chances
            // are cancelled.
            this.avatar.moveControl.SetTarget(this.pathTracer.Point, ComStateParadeCheer.moveSpeedScale);
            this.currentNumber = nextNumber;

            var collider = this.avatar.GetComponent<Collider2D>();
            if ( collider != null ) {
                collider.SetEnabled(false, null);
            }

            var controller = this.avatar.GetComponent<ParadeCheerController>();
            if ( controller != null ) {
                controller.InvalidateBonusChance();
            }
        }

        private void ComUpdateMove() {
            if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( this.pathTracer.IsEndPoint ) {
                    // Clearing the tracer returns to the waiting phase. The avatar faces back and
                    // left, and its collider is turned back on.
                    this.pathTracer = null;

                    this.avatar.SetDirection(false, true);

                    var collider = this.avatar.GetComponent<Collider2D>();
                    if ( collider != null ) {
                        collider.SetEnabled(true, null);
                    }
                } else {
                    this.pathTracer.Next();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point, ComStateParadeCheer.moveSpeedScale);
                }
            } else {
                this.ComUpdateNotArrive();
            }
        }
    }

    // 応援ウィンドウで生徒が立ち位置に戻る命令クラス
    public class ComStateParadeCheerReset : ComStateParadeCheerBase {
        public ComStateParadeCheerReset( AvatarControl avatar )
            : base(avatar) { }

        /// <summary>
        /// Unlike ParadeAssign, two results of -1 also count as equal, so an avatar on no slot
        /// whose target is on no slot finishes at once.
        /// </summary>
        public override void Reset() {
            int fromNumber = this.SearchNumber(this.avatar.Position);
            int toNumber = SearchNumber(this.avatar.comControl.TargetPos);

            // 既に立ち位置にいるなら即終了
            if ( fromNumber == toNumber ) {
                this.Arrived();
                return;
            }

            // 立ち位置へ移動する
            this.pathTracer = new ZaldeTia.PathTracer();
            this.pathTracer.SetPath(null, this.CreateMovePath(fromNumber, toNumber));
            this.avatar.moveControl.SetTarget(this.pathTracer.Point);
        }

        public override void ComUpdate() {
            if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( this.pathTracer.IsEndPoint ) {
                    this.Arrived();
                } else {
                    this.pathTracer.Next();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                }
            } else {
                this.ComUpdateNotArrive();
            }
        }

        private void Arrived() {
            var collider = this.avatar.GetComponent<Collider2D>();
            if ( collider != null ) {
                collider.SetEnabled(true, null);
            }
            this.avatar.ParadeStatusNoisy();
        }
    }

    // 応援ウィンドウで生徒キャラがうるさい状態になるアニメーションを流す命令クラス
    public class ComStateParadeNoisy : ComStateParadeBase {
        /// <summary>
        /// Number of animation variants, sampled as 0 or 1.
        /// </summary>
        private const int WorkingCount = 2;
        private int currentWorking;
        private int remainLoop;
        private int prevCountLoop;

        public ComStateParadeNoisy( AvatarControl avatar ) : base(avatar) { }

        /// <summary>
        /// Picks variant 0 or 1 and a loop count: 2 to 5 for variant 0 and 1 to 3 for variant 1,
        /// since Random.Range with int arguments excludes the maximum.
        /// </summary>
        public override void Reset() {
            this.currentWorking = this.SamplingWorking();
            this.remainLoop = this.SamplingLoop(this.currentWorking);
            this.prevCountLoop = 0;

            this.avatar.SetDirection(false, true);
        }

        /// <summary>
        /// Each change of CountOfPlayLoop uses up one loop, and when none are left the variant is
        /// sampled again. Working is raised every frame, with Down added for variant 1, so the
        /// action is Working or Working2.
        /// </summary>
        public override void ComUpdate() {

            // アニメーションのループをカウントする
            int countLoop = this.avatar.animControl.CountOfPlayLoop;
            if ( countLoop != this.prevCountLoop ) {
                --this.remainLoop;
                if ( this.remainLoop <= 0 ) {
                    this.Reset();
                }
            }
            this.prevCountLoop = countLoop;
            
            this.avatar.comControl.SetInput(AvatarControl.ComInput.Working);
            if ( this.currentWorking > 0 ) {
                this.avatar.comControl.SetInput(AvatarControl.ComInput.Down);
            }
        }

        private int SamplingWorking() {
            return UnityEngine.Random.Range(0, ComStateParadeNoisy.WorkingCount);
        }

        private int SamplingLoop( int working ) {
            if ( working <= 0 ) {
                return UnityEngine.Random.Range(2, 6);
            }
            return UnityEngine.Random.Range(1, 4);
        }
    }

    // 応援ウィンドウで生徒が元の位置に戻る命令クラス
    public class ComStateParadeUnassign : ComStateParadeBase {
        public ComStateParadeUnassign( AvatarControl avatar )
            : base(avatar) { }

        /// <summary>
        /// Uses -1 for both ends. The walk starts from the nearest point on the line behind the row
        /// and ends at GetMembersPoint(-1).
        /// </summary>
        public override void Reset() {
            // 元の地点を待機地点にしているため-1
            this.pathTracer = new ZaldeTia.PathTracer();
            this.pathTracer.SetPath(null, this.CreateMovePath(-1, -1));
            this.avatar.moveControl.SetTarget(this.pathTracer.Point);
        }

        public override void ComUpdate() {
            if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( this.pathTracer.IsEndPoint ) {
                    this.Arrived();
                } else {
                    this.pathTracer.Next();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                }
            } else {
                this.ComUpdateNotArrive();
            }
        }

        /// <summary>
        /// Fires the callback ParadeStateReturn set; the command itself stays ParadeUnassign.
        /// </summary>
        private void Arrived() {
            this.avatar.OnArrivedTarget();
        }
    }

    /// <summary>
    /// 畑で作業する命令クラス
    /// </summary>
    public class ComStatePlowField : AvatarControl.ComStateBase {
        private const float changeTime = 1f;    // 方向切り替え間隔

        private float timer = changeTime;   // 時間

        // コンストラクター
        public ComStatePlowField(AvatarControl avatarMain)
            : base(avatarMain) { }

        /// <summary>
        /// リセット
        /// </summary>
        public override void Reset() {
            // Restarts the 1-second pause before the next walk.
            timer = changeTime;
        }

        /// <summary>
        /// 更新
        /// </summary>
        public override void ComUpdate() {
    #region アバターが歩き回る動作をちょっとスマートにする処理
            // While stopped, the timer counts down 1 second and then the avatar walks to a new
            // field point. On arrival, if CanStop allows, a 50% roll starts Working facing the
            // field side; otherwise the avatar walks on. While moving, Walk is kept raised.
            if ( !avatar.ActState.IsMoveAction ) {
                if ( timer > 0 ) {
                    timer -= Time.deltaTime;
                    if ( timer <= 0 ) {
                        avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                        avatar.moveControl.SetTarget(SelectMoveTarget());
                    }
                } else {
                    // タイマーを初期化して移動状態に戻る
                    Reset();
                }
            } else if ( avatar.MoveState.IsArrivedTarget ) {   // 到着した
                
                bool isWorking = false;
                if ( CanStop() ) {
                    const int threshold = 50;   // 50%の確率
                    int rate = UnityEngine.Random.Range(0, 100);
                    isWorking = rate < threshold;
                }
                if ( isWorking ) {

                    //! 作業状態に入る直前で畑のある方向に向きを調整しておく。
                    bool left = this.SearchPlowFieldForAction() < 0;
                    // Faces left when the field was found at negative x, and keeps front/back.
                    avatar.SetDirection(avatar.IsFront, left);

                    avatar.comControl.SetInput(AvatarControl.ComInput.Working);
                } else {
                    avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                    avatar.moveControl.SetTarget(this.SelectMoveTarget());
                }
            } else {
                avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
            }
    #endregion
        }

        /// <summary>
        /// その場で止まって作業を出来るか
        /// </summary>
        /// <returns>できるならtrue</returns>
        private bool CanStop() {
            // Refuses when any other avatar within 16 units is in the Working group (a tottering
            // avatar counts too), or when no field lies 5 units to either side.
            const float distance = 16f;

            foreach ( AvatarControl avatar in AvatarManager.Avatars.Controllers ) {
                if ( this.avatar == avatar ) {
                    continue;
                }

                // 範囲内にいなければ関係ない
                var diff = avatar.Position - this.avatar.Position;
                if ( diff.magnitude > distance ) {
                    continue;
                }

                // 作業中なら止まれる状態ではない
                if ( avatar.IsActionGroup(ActionGroup.Working) ) {
                    return false;
                }
            }

            // 近くに畑がないと作業しても変なので拒否
            if ( SearchPlowFieldForAction() == 0 ) {
                return false;
            }

            return true;
        }

        // 近くに畑の施設が満たされているか確認する
        private int SearchPlowFieldForAction() {
            // Checks 5 units toward the side the avatar faces first, then the other side. Returns
            // -1 for a field at negative x, 1 for positive x, and 0 when neither tile is a
            // PlowFieldFacility.
            float[] checkDist;
            if ( this.avatar.IsLeft ) {
                checkDist = new float[] { -5f, 5f };
            } else {
                checkDist = new float[] { 5f, -5f };
            }
            
            foreach ( var distRaw in checkDist ) {
                var dist = (float)distRaw;
                var checkPos = avatar.Position;
                checkPos.x += dist;

                var uv = FarmRoot.Territory.Tiles.WorldToUV(checkPos);
                var attr = FarmRoot.Territory.GetAttribute(uv);
                if ( attr == null ) {
                    continue;
                }

                if ( attr.Facility is PlowFieldFacility ) {
                    return Mathf.Sign(dist) < 0 ? -1 : 1;
                }
            }
            return 0;
        }

        // 移動目標を確定する
        private Vector2 SelectMoveTarget() {
            
            // アバターが畑メッシュ上にいるか
            List<Vector3> checkPointList = new List<Vector3>();
            // Looks for a field tile under the avatar or within 1.5 units of it. If none is found,
            // it logs a warning and returns the facility position.
            GridUV currentUV = this.CheckAvatarInPlowField(this.avatar.Position, 1.5f);
            if ( currentUV.u < 0 ) {
                Debug.LogWarning("Not Avatar in plowfield");
                return (Vector2)this.avatar.Facility.Position;    // 畑メッシュ上にいないので施設の座標を差し出す
            }

            // 畑の座標中心地あたりにいるか
            Direction dir = this.CheckDirectionFromTileCenter(currentUV);

            // The candidates are corners of the current tile, chosen across the avatar's offset:
            // Left or Right gives the top and bottom corners, Top or Bottom gives the right and
            // left corners.
            switch ( dir ) {
            case Direction.Left:
            case Direction.Right:
                checkPointList.Add(FarmRoot.Territory.Tiles.TileTop(currentUV));
                checkPointList.Add(FarmRoot.Territory.Tiles.TileBottom(currentUV));
                break;
            case Direction.Bottom:
            case Direction.Top:
                checkPointList.Add(FarmRoot.Territory.Tiles.TileRight(currentUV));
                checkPointList.Add(FarmRoot.Territory.Tiles.TileLeft(currentUV));
                break;
            }

            // 隣接する畑のタイルを確認して移動先の候補を追加する
            List<GridUV> nextCheckUVList = new List<GridUV>();  //  UVの次のチェック座標

            int min_u = 0;
            int max_u = FarmRoot.Territory.Tiles.UCount - 1;
            int min_v = 0;
            int max_v = FarmRoot.Territory.Tiles.VCount - 1;

            // Two neighbours are checked for each side, within the grid bounds, and each neighbour
            // that is a field adds its corner on the same side. Example: Right from tile (4,6)
            // checks (3,6) and (4,7) and adds their TileRight corners.
            switch ( dir ) {
            case Direction.Right:
                if ( currentUV.u > min_u ) {
                    nextCheckUVList.Add(new GridUV(currentUV.u - 1, currentUV.v));
                }
                if ( currentUV.v < max_v ) {
                    nextCheckUVList.Add(new GridUV(currentUV.u, currentUV.v + 1));
                }
                break;
            case Direction.Left:
                if ( currentUV.u < max_u ) {
                    nextCheckUVList.Add(new GridUV(currentUV.u + 1, currentUV.v));
                }
                if ( currentUV.v > min_v ) {
                    nextCheckUVList.Add(new GridUV(currentUV.u, currentUV.v - 1));
                }
                break;
            case Direction.Top:
                if ( currentUV.u > min_u ) {
                    nextCheckUVList.Add(new GridUV(currentUV.u - 1, currentUV.v));
                }
                if ( currentUV.v > min_v ) {
                    nextCheckUVList.Add(new GridUV(currentUV.u, currentUV.v - 1));
                }
                break;
            case Direction.Bottom:
                if ( currentUV.u < max_u ) {
                    nextCheckUVList.Add(new GridUV(currentUV.u + 1, currentUV.v));
                }
                if ( currentUV.v < max_v ) {
                    nextCheckUVList.Add(new GridUV(currentUV.u, currentUV.v + 1));
                }
                break;
            }

            foreach ( var checkUV in nextCheckUVList ) {
                var attr = FarmRoot.Territory.GetAttribute(checkUV);
                if ( !this.IsPlowField(attr) ) {
                    continue;
                }

                switch ( dir ) {
                case Direction.Right:
                    checkPointList.Add(FarmRoot.Territory.Tiles.TileRight(checkUV));
                    break;
                case Direction.Left:
                    checkPointList.Add(FarmRoot.Territory.Tiles.TileLeft(checkUV));
                    break;
                case Direction.Top:
                    checkPointList.Add(FarmRoot.Territory.Tiles.TileTop(checkUV));
                    break;
                case Direction.Bottom:
                    checkPointList.Add(FarmRoot.Territory.Tiles.TileBottom(checkUV));
                    break;
                }
            }

            // Picks one of the two to four candidates uniformly at random.
            int randIndex = UnityEngine.Random.Range(0, checkPointList.Count);
            return checkPointList[randIndex];
        }

        // メッシュ上のアバターを確認する
        private GridUV CheckAvatarInPlowField(Vector2 checkPos, float checkRange = 0.25f) {
            
            // 自身の座標から周辺の色々を確認する
            Vector2[] checkList = new Vector2[] {
                checkPos,
                checkPos - new Vector2(checkRange, 0f),
                checkPos + new Vector2(checkRange, 0f),
                checkPos - new Vector2(0f, checkRange),
                checkPos + new Vector2(0f, checkRange),
            };

            // Checks the center first, then left, right, down and up at checkRange; the first
            // field tile found wins. (-1,-1) means none was found.
            foreach ( Vector2 checkV in checkList ) {

                var attr = AvatarControl.GetTerritoryAttribute(checkV);
                if ( !this.IsPlowField(attr) ) {
                    continue;
                }

                // 到達
                return FarmRoot.Territory.Tiles.WorldToUV(checkV);
            }

            return new GridUV(-1, -1);
        }

        // この属性は畑か
        private bool IsPlowField(TerritoryAttribute attr) {
            // A tile counts when its facility exists and is in the Field category, which is not
            // limited to PlowFieldFacility.
            if ( attr == null ) {
                return false;
            }

            if ( attr.Facility == null ) {
                return false;
            }

            if ( attr.Facility.Category != Model.FacilityCategory.Field ) {
                return false;
            }

            return true;
        }

        // 畑のタイル中心からどちらにいるか
        private Direction CheckDirectionFromTileCenter(GridUV uv) {
            // The larger axis of the offset from the tile center decides the result, and ties go
            // to the vertical axis.
            var targetPos = (Vector2)FarmRoot.Territory.Tiles.TileCenter(uv);
            Vector2 diff = this.avatar.Position - targetPos;
            if ( Mathf.Abs(diff.x) > Mathf.Abs(diff.y) ) {
                return (diff.x > 0) ? Direction.Right : Direction.Left;
            }
            
            return (diff.y > 0) ? Direction.Top : Direction.Bottom;
        }

        private enum Direction {
            Bottom, Top, Left, Right
        }
    }


    public class ComStateReturnPraingBaby : ComStateBase {
        protected ZaldeTia.PathTracer pathTracer = new ZaldeTia.PathTracer();

        public ComStateReturnPraingBaby( AvatarControl avatarMain )
            : base(avatarMain) { }

        /// <summary>
        /// Builds a way back along the school's return path. Near a segment (within 60 local
        /// units), the avatar joins it at the nearest point. Far from it, an avatar with a larger u
        /// walks the whole path in world space, and one with v at or beyond the second point
        /// path-finds to a midpoint first. In every other case it path-finds to the command target.
        /// </summary>
        public override void Reset() {
            var school = FacilityManager.Instance.School;
            var arrived = true;
            if ( school != null ) {
                var path = school.ReturnLocalPath;
                if ( this.VerifyPath(path) ) {
                    // 切り出した訓練所付近の道筋の自分が一番近い線の判定
                    var schoolPos = (Vector2)school.transform.InverseTransformPoint(this.avatar.Position);
                    var index = this.AnalyzePosRelation(path, schoolPos);
                    if ( index >= 0 ) { // 訓練所近くにいたので最寄り線と訓練所までの道に入れる
                        arrived = false;
                        var pathA = new ZaldeTia.Path2D();

                        var pos1 = path[index];
                        var pos2 = path[index + 1];

                        var segment = new ZaldeTia.Segment2D(pos1, pos2);
                        var nearest = ZaldeTia.Geometry.GetNearestPoint(segment, schoolPos);
                        pathA.Add(nearest);

                        pathA.AddRange(path.SubPath(index + 1));
                        this.pathTracer.SetPath(school.gameObject, pathA);
                    } else { // 最寄り線がないので訓練所の端かと再度検索する
                        // 座標を取り出し
                        var firstPos = school.transform.TransformPoint(path[0]);
                        var secondPos = school.transform.TransformPoint(path[1]);
                        var firstUV = FarmRoot.Territory.Tiles.WorldToUV(firstPos);
                        var secondUV = FarmRoot.Territory.Tiles.WorldToUV(secondPos);
                        var current = FarmRoot.Territory.Tiles.WorldToUV(this.avatar.Position);

                        // 端 → 訓練所付近が縦方向
                        if ( current.u > firstUV.u ) {
                            arrived = false;
                            var pathA = new ZaldeTia.Path2D();
                            for ( int i = 0; i < path.Count; ++i ) {
                                var orgPos = school.transform.TransformPoint(path[i]);
                                pathA.Add(orgPos);
                            }
                            this.pathTracer.SetPath(null, pathA);
                        } else if ( current.v >= secondUV.v ) { // 端 → 訓練所付近が横方向
                            arrived = false;

                            // 縦ブレを考慮して安全領域をクランプして横位置保管して位置まで移動する
                            var uMin = Mathf.Min(firstUV.u, secondUV.u);
                            var uMax = Mathf.Max(firstUV.u, secondUV.u);
                            var nextCheck = new GridUV(
                                Mathf.Clamp(current.u, uMin, uMax),
                                secondUV.v
                            );
                            // The midpoint, as GridUV arithmetic gives it, between the clamped
                            // tile and the second point's tile.
                            var middleUV = (nextCheck + secondUV) / 2;

                            var pathA = this.SearchPathToTarget(middleUV);
                            pathA.Add(secondPos);
                            for ( int i = 2; i < path.Count; ++i ) {
                                var orgPos = school.transform.TransformPoint(path[i]);
                                pathA.Add(orgPos);
                            }
                            this.pathTracer.SetPath(null, pathA);
                            this.pathTracer.Next();
                        }
                    }
                }
            }

            if ( arrived ) {
                this.pathTracer.SetPath(null, SearchPathToComTarget());
                this.pathTracer.Next();
            }
            this.avatar.moveControl.SetTarget(this.pathTracer.Point);
        }

        public override void ComUpdate() {
            if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( this.pathTracer.IsEndPoint ) {
                    // Head avatars finish here. Others walk on into the house target that
                    // ComStateWaitPraingBaby set, and are destroyed when the entering action ends.
                    if ( this.avatar.ModelData.IsHead ) {
                        this.avatar.OnArrivedToHome();
                        this.avatar.SetComStatus(ComStatus.Invalid);
                    } else {
                        this.avatar.MoveToTarget(this.avatar.comControl.TargetTileObject);
                        this.avatar.onArrivedToHome = (AvatarControl a) => { AvatarManager.Avatars.DestroyControl(a); };
                    }
                } else {
                    this.pathTracer.Next();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                }
            } else {
                this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
            }
        }

        public override void LeaveCom(ComStatus nextSta) {
            this.pathTracer.Clear();
        }

        /// <summary>
        /// 経路のどの部分にいるか確認する（遠い場合は -1を返却）
        /// </summary>
        /// <param name="path">反応するルート地点</param>
        /// <param name="pos">現在の座標</param>
        protected int AnalyzePosRelation(ZaldeTia.Path2D path, Vector2 pos) {
            // Returns the first segment whose nearest point lies within 60 units of pos, in the
            // path's space; -1 if there is none or the path has fewer than two points.
            if ( path.Count < 2 ) {
                return -1;
            }

            const float threshold = 60f;

            for ( int i = 0 ; i < path.Count - 1 ; ++i ) {
                var start = path[i];
                var end = path[i + 1];
                var segment = new ZaldeTia.Segment2D(start, end);
                var nearestPoint = ZaldeTia.Geometry.GetNearestPoint(segment, pos);
                if ( (nearestPoint - pos).magnitude < threshold ) {
                    return i;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// 訓練所に帰る命令クラス
    /// </summary>
    public class ComStateReturnSchool : AvatarControl.ComStateSchoolBase {
        /// <summary>
        /// コンストラクター
        /// </summary>
        public ComStateReturnSchool(AvatarControl avatarMain)
            : base(avatarMain) { }

        /// <summary>
        /// リセット
        /// </summary>
        public override void Reset() {
            // Leaves along the school's return path and then walks to the command target through
            // MoveToTarget.
            var school = this.avatar.comControl.FromTileObject as SchoolFacility;
            var arrived = true;
            if ( school != null ) {
                arrived = this.SetReturnPath(school.ReturnLocalPath, school.gameObject);
            }

            if ( arrived ) {
                this.pathTracer.SetPath(null, SearchPathToComTarget());
                this.pathTracer.Next();
            }
            this.avatar.moveControl.SetTarget(this.pathTracer.Point);
        }

        /// <summary>
        /// 更新
        /// </summary>
        public override void ComUpdate() {
            if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( this.pathTracer.IsEndPoint ) {
                    // The end of the return path hands over to GotoWalk toward the stored target
                    // object.
                    this.avatar.MoveToTarget(this.avatar.comControl.TargetTileObject);
                } else {
                    this.pathTracer.Next();
                    this.avatar.comControl.SetInput((AvatarControl.ComInput.Walk));
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                }
            } else {
                this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
            }
        }
    }

    /// <summary>
    /// ショッピングカートから帰る
    /// </summary>
    public class ComStateReturnShopping : AvatarControl.ComStateSchoolBase {
        public ComStateReturnShopping(AvatarControl avatarMain) : base(avatarMain) { }

        /// <summary>
        /// Here arrived means a path was found, the opposite meaning from the school states. The
        /// path is the facility's return path, then the cart position (the origin when there is no
        /// cart), then the entrance tile center, all in facility-local space.
        /// </summary>
        public override void Reset() {
            var target = this.avatar.comControl.FromTileObject as ShoppingCartFacility;
            var arrived = false;
            if ( target != null ) {

                // カートの座標を取得する
                Vector2 cartPos;
                var cart = target.GetAssignedCart(this.avatar.ModelData);
                if ( cart != null ) {
                    cartPos = cart.transform.localPosition;
                } else {
                    cartPos = Vector2.zero;
                }

                // 入口タイルの中心に戻る
                var entranceUV = target.GetEntranceTile(this.avatar);
                var center = FarmRoot.Territory.Tiles.TileCenter(entranceUV);
                var start = target.transform.InverseTransformPoint(center);

                // リターン地点にプラスしてあげる
                var path = new ZaldeTia.Path2D(target.ReturnLocalPath);
                path.Add(cartPos);
                path.Add(start);
                
                if ( this.VerifyPath(path) ) {
                    var pos = (Vector2)target.transform.InverseTransformPoint(this.avatar.Position);
                    var index = AnalyzePosRelation(path, pos);
                    if ( index >= 0 ) {
                        arrived = true;

                        var pathA = new ZaldeTia.Path2D();
                        var segment = new ZaldeTia.Segment2D(path[index], path[index + 1]);
                        var nearestPoint = ZaldeTia.Geometry.GetNearestPoint(segment, pos);
                        pathA.Add(nearestPoint);
                        pathA.AddRange(path.SubPath(index + 1));
                        this.pathTracer.SetPath(target.gameObject, pathA);
                    }
                }
            }

            if ( arrived ) {
                this.avatar.moveControl.SetTarget(this.pathTracer.Point);
            } else {
                // The avatar is not within 60 units of that path, so the callback fires and the
                // trip home starts from inside Reset.
                this.avatar.OnArrivedTarget();

                // 元の場所に待機コールバックを用意して待機する
                this.avatar.ReturnToStartPoint(null);
            }
        }

        public override void ComUpdate() {
            if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( this.pathTracer.IsEndPoint ) {
                    // 元の場所に待機コールバックを用意して待機する
                    this.avatar.OnArrivedTarget();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                    // The callback runs first, then ReturnToStartPoint starts the trip home, which
                    // replaces this command.
                    this.avatar.ReturnToStartPoint(null);
                } else {
                    // Once the tracer reaches the last segment, the cart is handed back and the
                    // Shopping override is removed.
                    this.pathTracer.Next();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);

                    // 最後の区間に入ったらカートを戻してアニメーションを元に戻す
                    if ( pathTracer.CurrentIndex >= pathTracer.PathCount - 1 ) {
                        var target = this.avatar.comControl.FromTileObject as ShoppingCartFacility;
                        var cart = target.GetAssignedCart(this.avatar.ModelData);
                        cart.OnAvatarReturned();
                        this.avatar.ResetAnimator();
                    }
                }
            } else {
                this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
            }
        }
    }

    /// <summary>
    /// 列車から帰る
    /// </summary>
    public class ComStateReturnTrain : AvatarControl.ComStateSchoolBase {
        public ComStateReturnTrain(AvatarControl avatarMain)
            : base(avatarMain) { }

        /// <summary>
        /// Walks the train path backwards in train-local space, joining at the nearest segment
        /// within 60 units. Otherwise it path-finds to the command target.
        /// </summary>
        public override void Reset() {
            var arrived = true;

            var train = FarmRoot.FixedObjects.GetTrain();
            if ( train != null ) {
                var path = new ZaldeTia.Path2D();
                foreach ( var trans in train.Paths ) {
                    path.Add(trans.localPosition);
                }
                // The train path transforms lead toward the train, so they are reversed for the
                // way out.
                path.Reverse();

                var pos = (Vector2)train.transform.InverseTransformPoint(this.avatar.Position);
                var index = this.AnalyzePosRelation(path, pos);
                if ( index >= 0 ) {
                    arrived = false;
                    var pathA = new ZaldeTia.Path2D();
                    var segment = new ZaldeTia.Segment2D(path[index], path[index + 1]);
                    var nearestPoint = ZaldeTia.Geometry.GetNearestPoint(segment, pos);
                    pathA.Add(nearestPoint);
                    pathA.AddRange(path.SubPath(index + 1));
                    this.pathTracer.SetPath(train.gameObject, pathA);
                }
            }

            if ( arrived ) {
                this.pathTracer.SetPath(null, SearchPathToComTarget());
                this.pathTracer.Next();
            }
            this.avatar.moveControl.SetTarget(this.pathTracer.Point);
        }

        public override void ComUpdate() {
            if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( this.pathTracer.IsEndPoint ) {
                    // 元の場所に待機コールバックを用意して待機する
                    this.avatar.OnArrivedTarget();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                    this.avatar.ReturnToStartPoint(null);
                } else {
                    this.pathTracer.Next();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                }
            } else {
                this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
            }
        }
    }

    /// <summary>
    /// 訓練所にある大学から帰る命令クラス
    /// </summary>
    public class ComStateReturnUniversity : AvatarControl.ComStateSchoolBase {
        /// <summary>
        /// コンストラクター
        /// </summary>
        public ComStateReturnUniversity(AvatarControl avatarMain)
            : base(avatarMain) { }

        /// <summary>
        /// リセット
        /// </summary>
        public override void Reset() {
            // Joins the school's return path the same way ReturnSchool does, but departure waits
            // for DelaySeconds.
            var school = FacilityManager.Instance.School;
            var arrived = this.SetReturnPath(school.ReturnLocalPath, school.gameObject);

            if ( arrived ) {
                this.pathTracer.SetPath(null, SearchPathToComTarget());
                this.pathTracer.Next();
            }
            this.avatar.moveControl.SetTarget(this.pathTracer.Point);
        }

        /// <summary>
        /// 更新
        /// </summary>
        public override void ComUpdate() {

            // ディレイ秒経過するまで出発しない
            if ( this.avatar.comControl.timer < this.avatar.comControl.DelaySeconds ) {
                return;
            }

            // Only after the delay does the avatar follow the path, ending in GotoWalk toward the
            // target.
            if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( this.pathTracer.IsEndPoint ) {
                    this.avatar.MoveToTarget(this.avatar.comControl.TargetTileObject);
                } else {
                    this.pathTracer.Next();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                }
            } else {
                this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
            }
        }
    }

    /// <summary>
    /// 徒歩で帰る命令クラス
    /// </summary>
    public class ComStateReturnWalk : AvatarControl.ComStateBase {
        protected ZaldeTia.PathTracer pathTracer = new ZaldeTia.PathTracer();

        public ComStateReturnWalk(AvatarControl avatarMain)
            : base(avatarMain) { }

        /// <summary>
        /// From a plow field, the first path point may be replaced by a corner of its tile and then
        /// walked to, with no Next. In every other case Next passes over the first point as usual.
        /// </summary>
        public override void Reset() {
            var arrived = false;
            var path = SearchPathToComTarget();

            //! 畑の施設で直近の畑メッシュの位置の端にワークポイントがあるような施設では、畑メッシュに埋まる
            Vector2 adjustPos;
            // The adjustment is tried only when the departure object is a PlowFieldFacility.
            if ( this.avatar.comControl.FromTileObject is PlowFieldFacility && this.AdjustFirstPosForPlowField(path, out adjustPos) ) {
                arrived = true;
                path[0] = adjustPos;
                this.pathTracer.SetPath(null, path);
            }

            if ( !arrived ) {
                this.pathTracer.SetPath(null, path);
                this.pathTracer.Next();
                
            }
            this.avatar.moveControl.SetTarget(this.pathTracer.Point);
        }

        public override void ComUpdate() {
            if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( this.pathTracer.IsEndPoint ) {
                    // Arrival derives the next command from the target: EnterMyHouse for the
                    // house, Invalid for a point.
                    var comStatus = this.avatar.GetComStatusFromTarget();
                    this.avatar.SetComStatus(comStatus);
                } else {
                    this.pathTracer.Next();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                }
            } else {
                this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
            }
        }

        public override void LeaveCom(ComStatus nextSta) {
            this.pathTracer.Clear();
        }

        /// <summary>
        /// 畑の施設に向かう時に異常終了してしまうので初期地点に調整を加える
        /// </summary>
        /// <param name="path">パス</param>
        /// <param name="adjustPos">調整する座標</param>
        /// <returns>畑メッシュ上調整を加えたらtrue</returns>
        private bool AdjustFirstPosForPlowField(ZaldeTia.Path2D path, out Vector2 adjustPos) {

            // Acts only on the main direction of the first segment: vertical when |dy| is larger
            // than 3, horizontal otherwise. When the avatar is behind the first point along that
            // direction, a side corner of that point's tile is chosen on the second point's side.
            // Example: first (0,10), second (0,20), avatar (-2,5) give dy 10, first above the
            // avatar, and second x 0 > -2, so TileLeft.
            adjustPos = path[0];

            //! 通そうとしている頂点数が足りないので処理から抜ける
            if ( path.Count <= 1 ) {
                return false;
            }

            var firstPos = path[0];
            var secondPos = path[1];

            // 相対的に上か下か左か右
            var plowUV = FarmRoot.Territory.Tiles.WorldToUV(firstPos);
            var judgeRange = 3f;
            var avatarPos = this.avatar.Position;   // 呼び出し前の方角立ち位置
            var moveVelocity = secondPos - firstPos;
            var adjust = false;

            //! 上下か左右の移動の優先度でさぼると正方形から二つ岐路のような地点で、外に向いて移動することがあるので
            //! 優先度が高い方で片方向のみ処理を走らせる。
            if ( Mathf.Abs(moveVelocity.y) > judgeRange ) {  // 上下の判定

                // isDown is true when y grows along the segment.
                var isDown = moveVelocity.y > 0;
                if ( isDown ) {
                    if ( firstPos.y > avatarPos.y ) {
                        adjust = true;
                        if ( secondPos.x > avatarPos.x ) {
                            adjustPos = FarmRoot.Territory.Tiles.TileLeft(plowUV);
                        } else {
                            adjustPos = FarmRoot.Territory.Tiles.TileRight(plowUV);
                        }
                    }
                } else {
                    if ( firstPos.y < avatarPos.y ) {    // 上にいる
                        adjust = true;
                        if ( secondPos.x > avatarPos.x ) {    // 右側優先
                            adjustPos = FarmRoot.Territory.Tiles.TileLeft(plowUV);
                        } else {
                            adjustPos = FarmRoot.Territory.Tiles.TileRight(plowUV);
                        }
                    }
                }
            } else {
                var isLeft = moveVelocity.x < 0;
                if ( isLeft ) {
                    if ( firstPos.x < avatarPos.x ) {
                        adjust = true;
                        if ( secondPos.y > avatarPos.y ) {
                            adjustPos = FarmRoot.Territory.Tiles.TileBottom(plowUV);
                        } else {
                            adjustPos = FarmRoot.Territory.Tiles.TileTop(plowUV);
                        }
                    }
                } else {
                    if ( firstPos.x > avatarPos.x ) {
                        adjust = true;
                        if ( secondPos.y > avatarPos.y ) {
                            adjustPos = FarmRoot.Territory.Tiles.TileBottom(plowUV);
                        } else {
                            adjustPos = FarmRoot.Territory.Tiles.TileTop(plowUV);
                        }
                    }
                }
            }

            if ( !adjust ) {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// 牧場プレイヤー
    /// </summary>
    public class ComStateStockFarm : AvatarControl.ComStateWorkingBase {
        private StockFarmFacility stockFarm;

        public ComStateStockFarm(AvatarControl avatarMain) : base(avatarMain) { }

        /// <summary>
        /// The stock farm is fetched before base.Reset, which reads vertex data through it.
        /// </summary>
        public override void Reset() {
            this.stockFarm = this.avatar.comControl.TargetTileObject.GetComponent<StockFarmFacility>();
            base.Reset();
        }

        protected override int GetVertexPropertyCount() {
            return this.stockFarm.GetVertexPropertyCount();
        }

        protected override VertexProperty GetVertexProperty(int index) {
            return this.stockFarm.GetVertexProperty(index);
        }
    }

    /// <summary>
    /// 家庭教師に向かう命令クラス
    /// </summary>
    public class ComStateTutor : AvatarControl.ComStateBase {
        protected ZaldeTia.PathTracer pathTracer = new ZaldeTia.PathTracer();

        public ComStateTutor( AvatarControl avatarMain )
            : base(avatarMain) { }

        /// <summary>
        /// リセット
        /// </summary>
        public override void Reset() {
            // The subclass supplies the route; Next passes over its first point.
            this.pathTracer.SetPath(null, this.SearchTargetPath());
            this.pathTracer.Next();
            this.avatar.moveControl.SetTarget(this.pathTracer.Point);
        }

        /// <summary>
        /// 更新
        /// </summary>
        public override void ComUpdate() {
            if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( this.pathTracer.IsEndPoint ) {
                    // Arrival runs the overridable hook; the command does not change here.
                    this.OnArrivedTarget();
                } else {
                    this.pathTracer.Next();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                }
            } else {
                this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
            }
        }

        public override void LeaveCom( ComStatus nextSta ) {
            this.pathTracer.Clear();
        }

        #region Virtual変数の適応
        /// <summary>
        /// Returns an empty path by default, so the base class alone has no route.
        /// </summary>
        protected virtual ZaldeTia.Path2D SearchTargetPath() {
            return new ZaldeTia.Path2D();
        }

        protected virtual void OnArrivedTarget() {
            this.avatar.OnArrivedTarget();
        }
        #endregion Virtual変数の適応
    }

    public class ComStateGotoTutor : ComStateTutor {

        public ComStateGotoTutor( AvatarControl avatarMain )
            : base(avatarMain) { }

        #region Virtual変数の適応
        protected override ZaldeTia.Path2D SearchTargetPath() {
            // Path-finds to the nursery entrance.
            return this.SearchPathToTileObject(FacilityManager.Instance.Nursery);
        }

        protected override void OnArrivedTarget() {
            // Fires the callback, then walks into the nursery through GotoWalk.
            base.OnArrivedTarget();
            this.avatar.MoveToTarget(FacilityManager.Instance.Nursery);
        }
        #endregion Virtual変数の適応
    }

    public class ComStateLeaveTutor : ComStateLeaveFacility {
        public ComStateLeaveTutor( AvatarControl avatarMain )
            : base(avatarMain) { }

        #region Abstract変数の適応
        /// <summary>
        /// Departure is always the nursery, whatever comControl holds.
        /// </summary>
        protected override TileObject GetDepartureTileObject() {
            return FacilityManager.Instance.Nursery;
        }

        protected override void ArrivedEndPoint() {
            // Goes on to ReturnTutor instead of ReturnWalk.
            this.avatar.SetComStatus(ComStatus.ReturnTutor);
        }
        #endregion Abstract変数の適応
    }

    public class ComStateReturnTutor : ComStateTutor {
        public ComStateReturnTutor( AvatarControl avatarMain )
            : base(avatarMain) { }

        #region Virtual変数の適応
        protected override ZaldeTia.Path2D SearchTargetPath() {
            // Path-finds to the farm entrance tile. Arrival fires only the callback, and the
            // command stays ReturnTutor.
            return this.SearchPathToTarget(FarmRoot.FixedObjects.FarmEntranceUV);
        }
        #endregion Virtual変数の適応
    }

    /// <summary>
    /// 遊びに来た人間の状態移管するクラス
    /// </summary>
    public class ComStateVisitedNeighbor : AvatarControl.ComStateBase {
        private const float changeTime = 1f;    // 方向切り替え間隔
        /// <summary>
        /// Margin kept from each edge of the visiting area.
        /// </summary>
        private const float threshold = 30f;    // 端からの閾値
        private float timer = changeTime;   // 時間

        // コンストラクター
        public ComStateVisitedNeighbor(AvatarControl avatarMain)
            : base(avatarMain) { }

        /// <summary>
        /// 更新
        /// </summary>
        public override void ComUpdate() {
            // Same idle cycle as the nursery: a 1-second pause, a random walk, then Wait on
            // arrival.
            if ( !avatar.ActState.IsMoveAction ) {
                if ( timer > 0 ) {
                    timer -= Time.deltaTime;
                    if ( timer <= 0 ) {
                        avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                        avatar.moveControl.SetTarget(SelectMoveTarget());
                    }
                } else {
                    // タイマーを初期化して移動状態に戻る
                    Reset();
                }
            } else {    // 移動状態
                // 到着していなければ歩き続ける
                if ( !avatar.MoveState.IsArrivedTarget ) {
                    avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                }
            }
        }

        /// <summary>
        /// リセット
        /// </summary>
        public override void Reset() {
            timer = changeTime;
        }

        // 移動目標を確定する（畑と同様 AvatarManager側から座標を持ってきても良いかもですね）
        private Vector2 SelectMoveTarget() {
            // Picks a point uniformly inside the area, inset by threshold on both axes; AreaSizeU
            // 200 gives u in [30,170]. Returns the current position when the avatar is not
            // registered as a visitor.
            Vector2 axisU = FarmRoot.Territory.Tiles.AxisU;
            Vector2 axisV = FarmRoot.Territory.Tiles.AxisV;

            VisitedAvatar visited = AvatarManager.VisitedAvatars.FindByControl(this.avatar);
            if ( visited == null ) {
                return avatar.Position;
            }

            float randU = UnityEngine.Random.Range(threshold, visited.AreaSizeU - threshold);
            float randV = UnityEngine.Random.Range(threshold, visited.AreaSizeV - threshold);

            return visited.AreaStartPos + randU * axisU + randV * axisV;
        }
    }

    /// <summary>
    /// 遊びに来た買い物客
    /// </summary>
    public class ComStateVisitedShopper : AvatarControl.ComStateBase {
        protected const float changeTime = 1f;    // 方向切り替え間隔
        protected const float threshold = 30f;    // 端からの閾値
        private VisitedShoppingAvatar shopper;
        private float timer = changeTime;   // 時間

        public ComStateVisitedShopper( AvatarControl avatarMain ) : base(avatarMain) { }

        public override void ComUpdate() {
            if ( !avatar.ActState.IsMoveAction ) {
                if ( this.timer > 0 ) {
                    this.timer -= Time.deltaTime;
                    if ( this.timer <= 0 ) {
                        this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                        this.avatar.moveControl.SetTarget(this.SelectMoveTarget());
                    }
                } else {
                    // タイマーを初期化して移動状態に戻る
                    this.Reset();
                }
            } else {    // 移動状態
                // 到着していなければ歩き続ける
                if ( !avatar.MoveState.IsArrivedTarget ) {
                    avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                }
            }
        }

        public override void Reset() {
            this.timer = ComStateVisitedShopper.changeTime;
            // The shopper record is looked up at each Reset and cached for choosing targets.
            this.shopper = AvatarManager.VisitedAvatars.FindByControl<VisitedShoppingAvatar>(this.avatar);
        }

        // 移動目標を確定する（畑と同様 AvatarManager側から座標を持ってきても良いかもですね）
        private Vector2 SelectMoveTarget() {
            Vector2 axisU = FarmRoot.Territory.Tiles.AxisU;
            Vector2 axisV = FarmRoot.Territory.Tiles.AxisV;

            if ( this.shopper == null ) {
                return this.avatar.Position;
            }

            float randU = UnityEngine.Random.Range(ComStateVisitedShopper.threshold, shopper.AreaSizeU - ComStateVisitedShopper.threshold);
            float randV = UnityEngine.Random.Range(ComStateVisitedShopper.threshold, shopper.AreaSizeV - ComStateVisitedShopper.threshold);

            return shopper.AreaStartPos + randU * axisU + randV * axisV;
        }
    }

    /// <summary>
    /// 保育キッズ用：復帰コールバックを用意するために待機する命令クラス
    /// </summary>
    public class ComStateWaitPraingBaby : AvatarControl.ComStateBase {
        private Coroutine waitCoroutine;

        public ComStateWaitPraingBaby( AvatarControl avatarMain )
            : base(avatarMain) { }

        /// <summary>
        /// The 30-second wait starts only once per state instance. Later resets leave the running
        /// coroutine alone.
        /// </summary>
        public override void Reset() {
            base.Reset();

            if ( this.waitCoroutine == null ) {
                // Runs on the avatar itself, so Unity stops it if the avatar's GameObject is
                // deactivated.
                this.waitCoroutine = this.avatar.StartCoroutine(this.WaitRoutine());
            }
        }

        public override void ComUpdate() {
            // Walk is raised every frame, so the stopped avatar takes the Walk action where it
            // stands.
            this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
        }

        private IEnumerator WaitRoutine() {
            yield return new WaitForSeconds(30f);

            // After 30 seconds the house becomes the target and ReturnPraingBaby takes over.
            this.avatar.comControl.SetTarget(FacilityManager.Instance.MyHouse);
            this.avatar.SetComStatus(ComStatus.ReturnPraingBaby);
        }
    }
    #endregion ComState

    /// <summary>
    /// 命令クラスの抽象クラス
    /// </summary>
    public abstract class ComStateBase {
        
        protected AvatarControl avatar = null;                  // AvatarMain用的な

        // コンストラクター
        public ComStateBase(AvatarControl avatarMain) {
            this.avatar = avatarMain;
        }

        /// <summary>
        /// Called by SetComStatus and by SignalToCom(Reset). Subclasses build their paths here.
        /// </summary>
        public virtual void Reset() {
        }
        /// <summary>
        /// Called once per frame from ComUpdate, right after the input flags are cleared.
        /// </summary>
        public virtual void ComUpdate() {
        }
        /// <summary>
        /// Called with the upcoming status before comStatus changes.
        /// </summary>
        public virtual void LeaveCom(ComStatus nextSta) {
        }


        #region 経路検索のメソッド群
        // 対象のタイルまで移動する
        protected ZaldeTia.Path2D SearchPathToTarget(GridUV target) {
            // Path-finds from the avatar's grid cell. An empty result falls back to a straight
            // two-point line to the tile center.
            GridUV start = this.avatar.GetGridPoint();
            ZaldeTia.Path2D path = TerritoryPath.SearchPath(start, target);
            if ( path.Count <= 0 ) {
                path = this.DefaultPath(target);
            }
            return path;
        }

        // 対象のタイルオブジェクトに向かう
        protected ZaldeTia.Path2D SearchPathToTileObject(TileObject tileObj) {
            // An empty search result falls back to a straight line to the center of the object's
            // entrance tile.
            ZaldeTia.Path2D path = TerritoryPath.SearchPath(tileObj, this.avatar);
            if ( path.Count <= 0 ) {
                path = this.DefaultPath(tileObj.GetEntranceTile(this.avatar));
            }
            return path;
        }

        // ターゲットまで移動する
        protected ZaldeTia.Path2D SearchPathToComTarget() {
            
            //タイルオブジェクトが存在すればオブジェクトに
            TileObject target = this.avatar.comControl.TargetTileObject;
            // An object target takes priority over TargetPos.
            if ( target != null ) {
                return this.SearchPathToTileObject(target);
            }
            
            // タイルに対して移動する
            GridUV tile = FarmRoot.Territory.Tiles.WorldToUV(this.avatar.comControl.TargetPos);
            return this.SearchPathToTarget(tile);
        }

        // デフォルトの経路
        private ZaldeTia.Path2D DefaultPath(GridUV target) {
            // Starts at the avatar's world position, so the fallback path is in world space.
            return new ZaldeTia.Path2D(avatar.Position, FarmRoot.Territory.Tiles.TileCenter(target));
        }

        /// <summary>
        /// A usable path has at least two points.
        /// </summary>
        protected bool VerifyPath(ZaldeTia.Path2D path) {
            if ( path == null ) {
                return false;
            }

            if ( path.Count < 2 ) {
                return false;
            }

            return true;
        }
        #endregion 経路検索のメソッド群

    }

    /// <summary>
    /// 施設などに入る命令クラスの抽象クラス
    /// </summary>
    public abstract class ComStateEnterBase : AvatarControl.ComStateBase {
        /// <summary>
        /// Length of the stretch over which ActionStateEnterBase shrinks and fades the avatar.
        /// </summary>
        protected float distance;   // 最終区間の長さ
        protected ZaldeTia.PathTracer pathTracer = new ZaldeTia.PathTracer();

        public ComStateEnterBase(AvatarControl avatarMain)
            : base(avatarMain) { }

        #region properties
        /// <summary>
        /// Exposed so ActionStateEnterBase can tell when the final segment has been reached.
        /// </summary>
        public int PathCount { get { return this.pathTracer.PathCount; } }
        public int CurrentPathIndex { get { return this.pathTracer.CurrentIndex; } }
        public float CurrentPathDistance { get { return this.distance; } }
        #endregion properties

        /// <summary>
        /// The entrance path is walked in reverse, so path[0] to path[1], stored as distance, is
        /// the final stretch. With fewer than two points, distance falls back to the gap between
        /// the avatar and its current move target.
        /// </summary>
        public override void Reset() {
            var target = this.GetArriveTarget();
            var path = target.GetEntranceLocalPath(this.avatar);

            // 入口の区間の長さを保持する
            if ( path.Count >= 2 ) {
                this.distance = Vector2.Distance(path[0], path[1]);
            } else {
                this.distance = Vector2.Distance(this.avatar.MoveState.Target, this.avatar.Position);
            }

            // 入口の経路を逆にたどる
            this.pathTracer.SetPath(target.gameObject, path);
            this.pathTracer.Reverse();
            this.avatar.moveControl.SetTarget(this.pathTracer.Point);
        }

        /// <summary>
        /// At the final point no input is raised. The moving EnterFacility action then drops to
        /// Wait, and that is when onArrivedToHome fires if the avatar has no TileObject.
        /// </summary>
        public override void ComUpdate() {
            if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( !this.pathTracer.IsEndPoint ) {
                    this.pathTracer.Next();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.EnterTarget);
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                }
            } else {
                this.avatar.comControl.SetInput(AvatarControl.ComInput.EnterTarget);
            }
        }

        /// <summary>
        /// Clears the tracer so the next entry starts from a fresh path.
        /// </summary>
        public override void LeaveCom(ComStatus nextSta) {
            this.pathTracer.Clear();
        }

        // 入る先のタイルオブジェクト
        protected abstract TileObject GetArriveTarget();
    }

    /// <summary>
    /// 施設などから離れる命令クラスの抽象クラス
    /// </summary>
    public abstract class ComStateLeaveBase : AvatarControl.ComStateBase {
        /// <summary>
        /// Length of the stretch over which ActionStateLeaveBase grows the avatar.
        /// </summary>
        protected float distance;   // 最初の区間の長さ
        protected ZaldeTia.PathTracer pathTracer = new ZaldeTia.PathTracer();

        public ComStateLeaveBase(AvatarControl avatarMain)
            : base(avatarMain) { }

        #region properties
        public int CurrentPathIndex { get { return this.pathTracer.CurrentIndex; } }
        public float CurrentPathDistance { get { return this.distance; } }
        #endregion properties

        /// <summary>
        /// With no departure object, the avatar stays put and distance is zero. Without a usable
        /// entrance path, a two-point path runs from the avatar to the entrance tile center in the
        /// object's local space. distance is the first segment, matching the growth on tracer index
        /// 1.
        /// </summary>
        public override void Reset() {
            var departure = this.GetDepartureTileObject();
            if ( departure == null ) {
                this.avatar.moveControl.SetTarget(this.avatar.Position);
                this.distance = 0f;
                return;
            }

            var path = departure.GetEntranceLocalPath(this.avatar);
            if ( this.VerifyPath(path) ) {
                this.pathTracer.SetPath(departure.gameObject, path);
            } else {
                // 入口の経路がない時は現在地から入口タイルの中心に向かう
                var entrancePos = FarmRoot.Territory.Tiles.TileCenter(departure.GetEntranceTile(this.avatar));
                path = new ZaldeTia.Path2D(
                    (Vector2)departure.transform.InverseTransformPoint(this.avatar.Position),
                    (Vector2)departure.transform.InverseTransformPoint(entrancePos)
                );
                this.pathTracer.SetPath(departure.gameObject, path);
            }
            this.avatar.moveControl.SetTarget(this.pathTracer.Point);

            if ( path.Count >= 2 ) {
                this.distance = Vector2.Distance(path[0], path[1]);
            } else {
                this.distance = Vector2.Distance(this.avatar.MoveState.Target, this.avatar.Position);
            }
        }

        /// <summary>
        /// Waits until comControl.timer reaches DelaySeconds; a delay of 0.5, for example, holds
        /// this avatar back half a second after the command starts.
        /// </summary>
        public override void ComUpdate() {

            // ディレイ秒経過するまで出発しない
            if ( this.avatar.comControl.timer < this.avatar.comControl.DelaySeconds ) {
                return;
            }

            if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( this.pathTracer.IsEndPoint ) {
                    this.ArrivedEndPoint();
                } else {
                    this.pathTracer.Next();
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                    // LeaveTarget keeps the leave action for houses, sea, exploration and voyage
                    // departures; any other departure walks with Walk.
                    this.avatar.comControl.SetInput(this.CheckLeaveActionFacility() ? AvatarControl.ComInput.LeaveTarget : AvatarControl.ComInput.Walk);
                }
            } else {
                this.avatar.comControl.SetInput(this.CheckLeaveActionFacility() ? AvatarControl.ComInput.LeaveTarget : AvatarControl.ComInput.Walk);
            }
        }

        /// <summary>
        /// Restores full size and alpha whatever the next command is.
        /// </summary>
        public override void LeaveCom(ComStatus nextSta) {
            this.pathTracer.Clear();
            this.ResetScale();
            if ( this.avatar.Alpha != 1f ) {
                this.avatar.Alpha = 1f;
            }
        }

        // 向きを保ったまま等倍に戻す
        protected void ResetScale() {
            // Full size, with the sign of each axis kept.
            float signX = Mathf.Sign(this.avatar.Scale.x);
            float signY = Mathf.Sign(this.avatar.Scale.y);
            this.avatar.Scale = new Vector2(signX, signY);
        }

        // 出てくる演出を行う施設か
        private bool CheckLeaveActionFacility() {
            // Reads the departure from comControl, not from GetDepartureTileObject.
            TileObject fromObj = this.avatar.comControl.FromTileObject;
            if ( fromObj != null ) {
                if ( fromObj is MyHouseFacility ) {
                    return true;
                }
                if ( fromObj is SeaFacility ) {
                    return true;
                }
                if ( fromObj is ExplorationFacility ) {
                    return true;
                }
                if ( fromObj is TradeShipHarbor && this.avatar.ComStatus == ComStatus.LeaveVoyage ) {
                    return true;
                }
            }
            return false;
        }

        // 出発するタイルオブジェクト
        protected abstract TileObject GetDepartureTileObject();
        // 最後の地点に着いた時の処理
        protected abstract void ArrivedEndPoint();
    }

    /// <summary>
    /// パレードの命令クラスの抽象クラス
    /// </summary>
    public abstract class ComStateParadeBase : AvatarControl.ComStateBase {
        /// <summary>
        /// Distance within which a position counts as standing on a member slot.
        /// </summary>
        protected const float pointExistDist = 5f;  // 立ち位置にいるとみなす距離
        /// <summary>
        /// SearchNumber checks slots 0 to 33, and ParadeCheer drops targets at 34 or above.
        /// </summary>
        protected const int maxNumber = 34;         // 立ち位置の数
        private const float epsilon = 1f;
        /// <summary>
        /// Look-ahead distance for ExistFrontAvatar.
        /// </summary>
        private const float distInterval = 50f;     // 前にいるアバターとの間隔
        /// <summary>
        /// Angle in degrees within which another avatar counts as ahead.
        /// </summary>
        private const float angleMoveDir = 5f;      // 前にいるとみなす角度

        /// <summary>
        /// Not created in the constructor. Subclasses create it when a move starts, and ParadeCheer
        /// uses null to mean waiting.
        /// </summary>
        protected ZaldeTia.PathTracer pathTracer;

        public ComStateParadeBase(AvatarControl avatar)
            : base(avatar) { }

        // 座標から立ち位置の番号を探す（見つからなければ -1）
        protected int SearchNumber(Vector2 point) {
            // Returns the first slot within 5 units of the point, or -1 if none.
            for ( int i = 0; i < maxNumber; ++i ) {
                Vector2 memberPos = FarmRoot.ParadeGuide.GetMembersPoint(i);
                if ( Vector2.Distance(memberPos, point) <= pointExistDist ) {
                    return i;
                }
            }
            return -1;
        }

        // 立ち位置の間を移動する経路を作る
        protected ZaldeTia.Path2D CreateMovePath(int fromNumber, int toNumber) {
            // Every path runs behind the row, offset half a tile along AxisV. It starts behind the
            // from slot, or near the avatar on the line behind the row when there is no from slot,
            // then goes behind the target slot, then to the slot itself. Index 1 is therefore the
            // stretch behind the row.
            if ( toNumber < 0 ) {
                toNumber = -1;
            }

            // 行列の後ろ側を通る
            Vector2 offset = 0.5f * FarmRoot.Territory.Tiles.TileLength * (Vector2)FarmRoot.Territory.Tiles.AxisV;
            Vector2 toPos = FarmRoot.ParadeGuide.GetMembersPoint(toNumber);
            Vector2 toBackPos = toPos + offset;

            var path = new ZaldeTia.Path2D();
            if ( fromNumber >= 0 ) {
                Vector2 fromPos = FarmRoot.ParadeGuide.GetMembersPoint(fromNumber);
                path.Add(fromPos + offset);
            } else {
                var line = new ZaldeTia.Line2D(FarmRoot.ParadeGuide.MembersOrigin + offset, FarmRoot.ParadeGuide.MembersDirection);
                Vector2 nearest = ZaldeTia.Geometry.GetNearestPoint(line, this.avatar.Position);
                // Joins the back line at the nearest point when more than 1 unit away from it.
                // Already on it, the avatar steps 1 unit against the row direction, or goes to the
                // midpoint when it is already at the target's back point.
                if ( (nearest - this.avatar.Position).magnitude > epsilon ) {
                    path.Add(nearest);
                } else if ( (toBackPos - this.avatar.Position).magnitude > epsilon ) {
                    path.Add(this.avatar.Position + epsilon * -FarmRoot.ParadeGuide.MembersDirection);
                } else {
                    path.Add(Vector2.Lerp(this.avatar.Position, toBackPos, 0.5f));
                }
            }
            path.Add(toBackPos);
            path.Add(toPos);
            return path;
        }

        // 進む方向の近くに他のアバターがいるか
        protected bool ExistFrontAvatar() {
            // Blocked when another avatar is within 50 units and within 5 degrees of the heading
            // to the current path point. Within 1 unit of the point, the avatar is never blocked.
            Vector2 toTarget = this.pathTracer.Point - this.avatar.Position;
            if ( toTarget.magnitude < epsilon ) {
                return false;
            }

            Vector2 dir = toTarget.normalized;
            return AvatarManager.Avatars.Controllers.Exists((other) => {
                Vector2 diff = other.Position - this.avatar.Position;
                return other != this.avatar && diff.magnitude < distInterval && Vector2.Angle(dir, diff) < angleMoveDir;
            });
        }

        // 到着していない時の更新
        protected void ComUpdateNotArrive() {
            // Only the stretch behind the row waits for the way ahead to clear; other stretches
            // always walk.
            if ( this.pathTracer.CurrentIndex == 1 ) {
                // 行列の後ろを通る間は前が詰まっていたら待つ
                if ( !this.ExistFrontAvatar() ) {
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                }
            } else {
                this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
            }
        }
    }

    /// <summary>
    /// 訓練所などの決まった経路を通る命令クラスの抽象クラス
    /// </summary>
    public abstract class ComStateSchoolBase : AvatarControl.ComStateBase {
        protected ZaldeTia.PathTracer pathTracer = new ZaldeTia.PathTracer();

        public ComStateSchoolBase(AvatarControl avatarMain)
            : base(avatarMain) { }

        /// <summary>
        /// Clears the tracer when the command changes.
        /// </summary>
        public override void LeaveCom(ComStatus nextSta) {
            this.pathTracer.Clear();
        }

        /// <summary>
        /// 経路のどの部分にいるか確認する（遠い場合は -1を返却）
        /// </summary>
        /// <param name="path">反応するルート地点</param>
        /// <param name="pos">現在の座標</param>
        protected int AnalyzePosRelation(ZaldeTia.Path2D path, Vector2 pos) {
            // Returns the first segment whose nearest point lies within 60 units of pos, in the
            // path's space; -1 if there is none or the path has fewer than two points.
            if ( path.Count < 2 ) {
                return -1;
            }

            const float threshold = 60f;

            for ( int i = 0 ; i < path.Count - 1 ; ++i ) {
                var start = path[i];
                var end = path[i + 1];
                var segment = new ZaldeTia.Segment2D(start, end);
                var nearestPoint = ZaldeTia.Geometry.GetNearestPoint(segment, pos);
                if ( (nearestPoint - pos).magnitude < threshold ) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// 行きの経路をセットする
        /// </summary>
        /// <returns>経路をセットしなかった場合はtrue</returns>
        protected bool SetGotoPath(ZaldeTia.Path2D gotoPath, GameObject target) {
            // Returns true when no path was set. Near the path (within 60 units) the avatar joins
            // at the nearest point in target-local space. Far from it, the avatar path-finds to a
            // via tile and continues in world space from the second point.
            var arrived = true;
            if ( this.VerifyPath(gotoPath) ) {
                var localPos = (Vector2)target.transform.InverseTransformPoint(this.avatar.Position);
                var index = this.AnalyzePosRelation(gotoPath, localPos);
                if ( index >= 0 ) { // 経路の近くにいたので最寄り線から経路に入る
                    arrived = false;
                    var pathA = new ZaldeTia.Path2D();
                    var segment = new ZaldeTia.Segment2D(gotoPath[index], gotoPath[index + 1]);
                    pathA.Add(ZaldeTia.Geometry.GetNearestPoint(segment, localPos));
                    pathA.AddRange(gotoPath.SubPath(index + 1));
                    this.pathTracer.SetPath(target, pathA);
                } else { // 経路から遠いので経路の入口まで探索する
                    Vector2 firstPos = target.transform.TransformPoint(gotoPath[0]);
                    Vector2 secondPos = target.transform.TransformPoint(gotoPath[1]);
                    var firstUV = FarmRoot.Territory.Tiles.WorldToUV(firstPos);
                    var secondUV = FarmRoot.Territory.Tiles.WorldToUV(secondPos);
                    var current = FarmRoot.Territory.Tiles.WorldToUV(this.avatar.Position);

                    GridUV viaUV;
                    // The via tile is the first point's tile when the current u is not above it.
                    // Otherwise it is the midpoint between the second point's tile and the current
                    // u clamped to the first two points' u range at the first point's v.
                    if ( current.u <= firstUV.u ) {
                        viaUV = firstUV;
                    } else {
                        var uMin = Mathf.Min(firstUV.u, secondUV.u);
                        var uMax = Mathf.Max(firstUV.u, secondUV.u);
                        var nextCheck = new GridUV(
                            Mathf.Clamp(current.u, uMin, uMax),
                            firstUV.v
                        );
                        viaUV = (nextCheck + secondUV) / 2;
                    }

                    var pathA = this.SearchPathToTarget(viaUV);
                    pathA.Add(secondPos);
                    for ( int i = 2; i < gotoPath.Count; ++i ) {
                        pathA.Add((Vector2)target.transform.TransformPoint(gotoPath[i]));
                    }
                    arrived = false;
                    this.pathTracer.SetPath(null, pathA);
                    this.pathTracer.Next();
                }
            }
            return arrived;
        }

        /// <summary>
        /// 帰りの経路をセットする
        /// </summary>
        /// <returns>経路をセットしなかった場合はtrue</returns>
        protected bool SetReturnPath(ZaldeTia.Path2D returnPath, GameObject target) {
            // Same join when near. When far, an avatar with a larger u than the first point walks
            // the whole path in world space without skipping a point. One with v at or beyond the
            // second point path-finds to a midpoint and continues from the second point. Otherwise
            // nothing is set and true is returned.
            var arrived = true;
            if ( this.VerifyPath(returnPath) ) {
                var localPos = (Vector2)target.transform.InverseTransformPoint(this.avatar.Position);
                var index = this.AnalyzePosRelation(returnPath, localPos);
                if ( index >= 0 ) { // 経路の近くにいたので最寄り線から経路に入る
                    arrived = false;
                    var pathA = new ZaldeTia.Path2D();
                    var segment = new ZaldeTia.Segment2D(returnPath[index], returnPath[index + 1]);
                    pathA.Add(ZaldeTia.Geometry.GetNearestPoint(segment, localPos));
                    pathA.AddRange(returnPath.SubPath(index + 1));
                    this.pathTracer.SetPath(target, pathA);
                } else {
                    Vector2 firstPos = target.transform.TransformPoint(returnPath[0]);
                    Vector2 secondPos = target.transform.TransformPoint(returnPath[1]);
                    var firstUV = FarmRoot.Territory.Tiles.WorldToUV(firstPos);
                    var secondUV = FarmRoot.Territory.Tiles.WorldToUV(secondPos);
                    var current = FarmRoot.Territory.Tiles.WorldToUV(this.avatar.Position);

                    // 端 → 経路付近が縦方向
                    if ( current.u > firstUV.u ) {
                        arrived = false;
                        var pathA = new ZaldeTia.Path2D();
                        for ( int i = 0; i < returnPath.Count; ++i ) {
                            pathA.Add((Vector2)target.transform.TransformPoint(returnPath[i]));
                        }
                        this.pathTracer.SetPath(null, pathA);
                    } else if ( current.v >= secondUV.v ) { // 端 → 経路付近が横方向
                        arrived = false;
                        var uMin = Mathf.Min(firstUV.u, secondUV.u);
                        var uMax = Mathf.Max(firstUV.u, secondUV.u);
                        var nextCheck = new GridUV(
                            Mathf.Clamp(current.u, uMin, uMax),
                            secondUV.v
                        );
                        var middleUV = (nextCheck + secondUV) / 2;

                        var pathA = this.SearchPathToTarget(middleUV);
                        pathA.Add(secondPos);
                        for ( int i = 2; i < returnPath.Count; ++i ) {
                            pathA.Add((Vector2)target.transform.TransformPoint(returnPath[i]));
                        }
                        this.pathTracer.SetPath(null, pathA);
                        this.pathTracer.Next();
                    }
                }
            }
            return arrived;
        }
    }

    /// <summary>
    /// 作業地点を巡って作業する命令クラスの抽象クラス
    /// </summary>
    public abstract class ComStateWorkingBase : AvatarControl.ComStateBase {
        /// <summary>
        /// Seconds spent working at each point before moving on.
        /// </summary>
        protected const float waitTime = 3f;    // 作業時間

        /// <summary>
        /// Half-open range [min, max) of work points this avatar may pick.
        /// </summary>
        protected int vertexRangeMin;   // 担当する作業地点の範囲
        protected int vertexRangeMax;
        /// <summary>
        /// Index of the point being walked to, read on arrival for its facing and options.
        /// </summary>
        protected int targetIndex;      // 向かっている作業地点
        protected float timer;
        protected ZaldeTia.Path2D workPath;
        protected ZaldeTia.PathTracer pathTracer = new ZaldeTia.PathTracer();

        public ComStateWorkingBase(AvatarControl avatarMain)
            : base(avatarMain) { }

        /// <summary>
        /// By default the avatar may use every work point of the target.
        /// </summary>
        public override void Reset() {
            this.CacheWorkPath();
            this.vertexRangeMin = 0;
            this.vertexRangeMax = this.GetVertexPropertyCount();
            this.timer = 0f;
            var baseTrans = this.GetVertexPropertyBase();
            this.pathTracer.SetPath(baseTrans.gameObject, this.SelectMovePath(out targetIndex));
        }

        /// <summary>
        /// If the target is gone, the command ends (Invalid). While stopped, the timer runs down,
        /// then a new path leads to another work point. At the last point the avatar faces as the
        /// vertex says, raises Working with Up or Down, and waits 3 seconds.
        /// </summary>
        public override void ComUpdate() {
            if ( this.avatar.comControl.TargetTileObject == null ) {
                this.avatar.SetComStatus(ComStatus.Invalid);
                return;
            }

            if ( !this.avatar.ActState.IsMoveAction ) {
                if ( this.timer <= 0f ) {
                    // 次の作業地点に向かう
                    var baseTrans = this.GetVertexPropertyBase();
                    this.pathTracer.SetPath(baseTrans.gameObject, this.SelectMovePath(out targetIndex));
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                } else {
                    this.timer -= Time.deltaTime;
                }
            } else if ( this.avatar.MoveState.IsArrivedTarget ) {
                if ( this.pathTracer.IsEndPoint ) {
                    // 作業地点の指定に従って向きを変えて作業する
                    var property = this.GetVertexProperty(this.targetIndex);
                    // Keep keeps the current facing; otherwise Down means front and Left means
                    // left.
                    bool front = (property.vertical == VertexProperty.Vertical.Keep) ? this.avatar.IsFront : property.vertical == VertexProperty.Vertical.Down;
                    bool left = (property.horizon == VertexProperty.Horizon.Keep) ? this.avatar.IsLeft : property.horizon == VertexProperty.Horizon.Left;
                    this.avatar.SetDirection(front, left);

                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Working);
                    if ( property.ContainsOption(VertexProperty.Option.UpOnly) ) {
                        this.avatar.comControl.SetInput(AvatarControl.ComInput.Up);
                    } else if ( property.ContainsOption(VertexProperty.Option.DownOnly) ) {
                        this.avatar.comControl.SetInput(AvatarControl.ComInput.Down);
                    } else {
                        var input = UnityEngine.Random.Range(0, 2) != 0 ? AvatarControl.ComInput.Up : AvatarControl.ComInput.Down;
                        this.avatar.comControl.SetInput(input);
                    }
                    // Working with Down gives Working2 and with Up gives Working. Without UpOnly
                    // or DownOnly the choice is a 50/50 roll.
                    this.timer = waitTime;
                } else {
                    this.pathTracer.Next();
                    this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
                    this.avatar.moveControl.SetTarget(this.pathTracer.Point);
                }
            } else {
                this.avatar.comControl.SetInput(AvatarControl.ComInput.Walk);
            }
        }

        /// <summary>
        /// 次の作業地点を選んでそこまでの経路を作る
        /// </summary>
        /// <param name="selectIndex">選んだ作業地点</param>
        protected ZaldeTia.Path2D SelectMovePath(out int selectIndex) {
            // An empty range gives a one-point path at the avatar, and a single point is walked to
            // directly. Otherwise a random allowed point other than the nearest is chosen, and the
            // work points are walked in index order toward it.
            int rangeCount = this.vertexRangeMax - this.vertexRangeMin;
            if ( rangeCount <= 0 ) {
                selectIndex = -1;
                return new ZaldeTia.Path2D(new Vector2[] { this.avatar.Position }, false);
            }
            if ( rangeCount <= 1 ) {
                selectIndex = this.vertexRangeMin;
                return new ZaldeTia.Path2D(new Vector2[] { this.GetVertexProperty(selectIndex).vertex }, false);
            }

            // 一番近い地点以外から候補を集める
            int nearestIndex = this.FindNearestIndex();
            var candidates = new List<int>();
            for ( int i = this.vertexRangeMin; i < this.vertexRangeMax; ++i ) {
                if ( i == nearestIndex ) {
                    continue;
                }
                var property = this.GetVertexProperty(i);
                if ( property.ContainsOption(VertexProperty.Option.WorkSkip) ) {
                    continue;
                }
                if ( (this.avatar.Position - property.vertex).magnitude < 0.001f ) {
                    continue;
                }
                candidates.Add(i);
            }
            // The candidates exclude the nearest point, WorkSkip points and any point at the
            // avatar's own position.
            selectIndex = candidates.Sample();

            // 近い地点から選んだ地点まで順にたどる
            int startIndex = nearestIndex;
            // Example: nearest 2 and chosen 5 give step +1. When the direction from the avatar to
            // point 2 and the direction from point 2 to point 3 agree (dot ≥ 0), the walk starts
            // at 3 and visits 3, 4, 5; otherwise it visits 2, 3, 4, 5.
            int step = (int)Mathf.Sign((float)(selectIndex - startIndex));
            int nextIndex = startIndex + step;
            Vector2 startPos = this.GetVertexProperty(startIndex).vertex;
            Vector2 nextPos = this.GetVertexProperty(nextIndex).vertex;
            if ( Vector2.Dot(startPos - this.avatar.Position, nextPos - startPos) >= 0f ) {
                startIndex = nextIndex;
            }

            // One slot per point from startIndex to selectIndex inclusive. The loop fills all but
            // the last, which is set after it.
            var points = new Vector2[Mathf.Abs(selectIndex - startIndex) + 1];
            for ( int i = startIndex; i != selectIndex; i += step ) {
                points[Mathf.Abs(i - startIndex)] = this.GetVertexProperty(i).vertex;
            }
            points[points.Length - 1] = this.GetVertexProperty(selectIndex).vertex;
            return new ZaldeTia.Path2D(points, false);
        }

        // 一番近い作業地点のインデックス
        protected int FindNearestIndex() {
            // Searches all cached work points in the base transform's local space, not only this
            // avatar's range.
            var baseTrans = this.GetVertexPropertyBase();
            var localPos = (Vector2)baseTrans.InverseTransformPoint(this.avatar.Position);
            return this.workPath.FindNearestIndex(localPos);
        }

        // 作業地点の経路を保持する
        protected void CacheWorkPath() {
            // Caches every work point's vertex in index order for FindNearestIndex.
            var path = new ZaldeTia.Path2D();
            int count = this.GetVertexPropertyCount();
            for ( int i = 0; i < count; ++i ) {
                path.Add(this.GetVertexProperty(i).vertex);
            }
            this.workPath = path;
        }

        /// <summary>
        /// Work points are in the target object's local space unless a subclass names another
        /// transform.
        /// </summary>
        protected virtual Transform GetVertexPropertyBase() {
            return this.avatar.comControl.TargetTileObject.transform;
        }

        protected abstract int GetVertexPropertyCount();
        protected abstract VertexProperty GetVertexProperty(int index);
    }

    /// <summary>
    /// 命令以外の信号を送る時に使うクラス
    /// </summary>
    private enum ComSignal {
        /// <summary>
        /// The only signal; SignalToCom maps it to the current command's Reset.
        /// </summary>
        Reset,
    }
}
