/*
 * Drives the in-game field scene for the player's home or a visited neighbor. A nested SceneState
 * machine records what the field is doing, and every real transition runs OnStateChanged, which
 * adjusts the camera, closes UIs, cancels facility moves and switches field events on or off.
 * LoadSceneRoutine loads the scene. It can re-initialise the game or redirect to the terms or
 * tutorial scene, and it downloads home or neighbor data into private fields that it then hands to
 * facility, farm and manager singletons. Tap and long-press handlers read the current state to
 * choose their action. Reward helpers credit the play user and start level-up or rank-up
 * sequences.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UniLinq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniPromise;
using UniRx;
using Debug = UnityEngine.Debug;

using Data;
using Model;

/// <summary>
/// IngameSceneを制御します。
/// </summary>
public class IngameController : SceneController
{
  /// <summary>
  /// Applied to Application.targetFrameRate in Awake, before base initialisation runs.
  /// </summary>
  [SerializeField] private int fps = 30;
  [SerializeField] private IngameUIRoot ingameUIRoot;
  /// <summary>
  /// Started in StartIngame only at home, and stopped again in OnMoveScene.
  /// </summary>
  [SerializeField] private PollingController pollingController = null;
  /// <summary>
  /// Setup is awaited during home loading and Execute runs in OnSceneLoaded. The flow's GameObject
  /// is destroyed once Execute resolves.
  /// </summary>
  [SerializeField] private AfterLoadFlow afterLoadFlow = null;
  /// <summary>
  /// Activated in OnSceneLoaded, so it does not run during loading.
  /// </summary>
  [SerializeField] private GameObject suspendTimeChecker;

  // Managers
  [SerializeField] private Prefab tradeManagerPrefab;
  /// <summary>
  /// Each event manager prefab (parade, balloon, business) is instantiated under this transform
  /// only while its event exists.
  /// </summary>
  [SerializeField] private Prefab paradeManagerPrefab;
  [SerializeField] private Prefab balloonManagerPrefab;
  [SerializeField] private Prefab businessManagerPrefab;
  /// <summary>
  /// Instantiated at most once and kept in the static Layout property across reloads of the home
  /// scene.
  /// </summary>
  [SerializeField] private Prefab layoutManagerPrefab;

  /// <summary>
  /// Static so it survives Restart. While true it forces ShouldReload to return true, and
  /// LoadSceneRoutine clears it once GameController reports ready.
  /// </summary>
  private static bool shouldReload = false;

  /// <summary>
  /// The ReactiveProperty inside starts at default(State), which is Loading (0). Awake's
  /// Change(Loading) is therefore a no-op and does not invoke OnStateChanged.
  /// </summary>
  private SceneState state = new SceneState();
  /// <summary>
  /// Non-null only while a facility move or placement UI is shown. OnEndFacilityTransfer clears it
  /// through the UI's OnDisappearing callback.
  /// </summary>
  private TransferUI transferUI = null;
  /// <summary>
  /// The charge indicator shown during a long press, before a facility move starts. It is created
  /// by FacilityChargeStart and closed by FacilityChargeEnd.
  /// </summary>
  private TransferDelayUI transferDelayUI = null;
  /// <summary>
  /// Both values are seconds of long-press ElapsedTime. With 0.01 and 0.3, the indicator may appear
  /// once ElapsedTime exceeds 0.01, and the move starts once ElapsedTime - 0.01 exceeds 0.3, that
  /// is after about 0.31 s.
  /// </summary>
  private float chargeDelay = 0.01f;
  private float chargeTime = 0.3f;

  // タップ判定用
  private bool fingerUp = true;

  // 初期位置
  public readonly Vector3 startCameraPos = new Vector3(995, 272);
  /// <summary>
  /// Used by InitializeCamera instead of startCameraPos when the scene is not the home.
  /// </summary>
  private readonly Vector3 startNeighborCameraPos = new Vector3(2369, -473);

  /// <summary>
  /// Null whenever the current scene controller is not an IngameController, because of the as cast.
  /// </summary>
  public static IngameController Instance
  {
    get { return SceneController.Current as IngameController; }
  }

  /// <summary>
  /// Static so the layout manager outlives scene reloads. SetupLayoutManager sets it at home and
  /// destroys it and sets it to null when visiting.
  /// </summary>
  public static LayoutManager Layout { get; private set; }

  public IngameUIRoot IngameUIRoot { get { return this.ingameUIRoot; } }
  /// <summary>
  /// Always the logged-in player (Game.User). Rewards, achievements and crystals are credited here
  /// even while visiting.
  /// </summary>
  public UserModel PlayUser { get { return Game.User; } }
  /// <summary>
  /// The owner of the field being shown. At home this is Game.User; when visiting, LoadNeighborData
  /// sets it to the neighbor's user.
  /// </summary>
  public UserModel User { get; private set; }

  /// <summary>
  /// Assigned only by LoadUserData, so it is filled at home only.
  /// </summary>
  public UniversityCollection Universities { get; private set; }

  /// <summary>
  /// The fields from here to visitorBundle are filled by LoadUserData or LoadNeighborData and read
  /// once in LoadSceneRoutine. The neighbor path never assigns orders, schoolStudents or weeds.
  /// Orders and schoolStudents are only read in the home branch.
  /// </summary>
  private List<NurseryFacilityStudentModel> students;
  private TutorLesson tutorLesson;
  private List<OrderModel> orders;
  private List<Model.RemovedObstacle> obstacles;
  private List<TappedLandModel> tappedLands;
  private SchoolFacilityStudentModel[] schoolStudents;
  private List<WeedModel> weeds;
  private Model.VisitorBundle visitorBundle;

  /// <summary>
  /// Times LoadSceneRoutine from LoadingIntervalBegin to LoadingIntervalEnd for the processing-time
  /// log.
  /// </summary>
  private readonly Stopwatch stopwatch = new Stopwatch();

  protected override void Awake()
  {
    Application.targetFrameRate = this.fps;
    // Hooked before any Change call, so every later real transition reaches OnStateChanged.
    this.state.OnStateChanged = OnStateChanged;
    this.state.Change(SceneState.State.Loading);
    base.Awake();
  }

  /// <summary>
  /// After the base error handling, this pauses field events, stops the remaining-time executer and
  /// disposes network timeout handling.
  /// </summary>
  public override void OnError()
  {
    base.OnError();
    this.DeactivateFieldEvent();
    RemainingTimeExecuter.StopExecuter();
    NetworkTimeoutHandler.DisposeIfExists();
  }

  /// <summary>
  /// Called once loading finishes. It moves to FirstNews (fixed camera, field events off at home)
  /// and then runs the after-load flow.
  /// </summary>
  protected override void OnSceneLoaded()
  {
    this.state.Change(SceneState.State.FirstNews);

    this.afterLoadFlow.Execute()
                      .Done(_ =>
                      {
                        // Destroying the flow before StartIngame means it exists only for this
                        // first run. AddTo(this) ties the promise chain to this component's
                        // lifetime.
                        Destroy(this.afterLoadFlow.gameObject);
                      })
                      .Done(_ =>
                      {
                        this.StartIngame();
                      })
                      .AddTo(this);

    // Activated right away, without waiting for the after-load flow to finish.
    suspendTimeChecker.SetActive(true);
  }

  /// <summary>
  /// Leaves FirstNews. WaitStateChange(null) waits one end-of-frame and then picks Event, UI,
  /// LayoutEdit or Normal from what is currently running.
  /// </summary>
  private void StartIngame()
  {
    this.StartCoroutine(this.WaitStateChange(null));

    // Only the home field polls the server. Visited fields never start polling.
    if (SceneContext.IsHome)
    {
      this.pollingController.StartPolling();
    }

    if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
    {
      SingletonBehaviour<TutorialManager>.Instance.EnterTutorialStep();
    }
  }

  /// <summary>
  /// Sets the static flag before Restart, so the next LoadSceneRoutine does a full GameController
  /// initialisation even when ShouldReload would otherwise skip it.
  /// </summary>
  public void RestartAndReload()
  {
    IngameController.shouldReload = true;
    this.Restart();
  }

  protected override void OnMoveScene()
  {
    // Returning to Loading makes any pending WaitStateChange coroutine end without changing state
    // after its frame wait.
    this.state.Change(SceneState.State.Loading);
    this.pollingController.StopPolling();
    RemainingTimeExecuter.StopExecuter();
  }

  /// <summary>
  /// A coroutine run before leaving the scene. It drains slot requests and waits for avatars, then
  /// unregisters this controller from singleton events so they stop calling into it.
  /// </summary>
  protected override IEnumerator BeforeSceneMove()
  {
    // The facility manager is notified even when the scene never finished loading.
    SingletonBehaviour<FacilityManager>.Instance.BeforeSceneMove();

    // When not loaded, the state events were never registered, so the waits and the unregistering
    // are skipped.
    if (!this.Loaded) yield break;

    // Polls once per frame until the slot request queue is empty and the avatar manager is ready.
    // Only then are avatar teardown and unregistering safe to run.
    while (SlotRequestQueue.RequestCount > 0)
    {
      yield return null;
    }

    while (!SingletonBehaviour<AvatarManager>.Instance.IsReady)
    {
      yield return null;
    }

    SingletonBehaviour<AvatarManager>.Instance.BeforeSceneMove();
    this.UnregisterStateEvent();
  }

  /// <summary>
  /// Always instantiated, for both home and visits. It is initialised with the shown field's owner
  /// and the home flag.
  /// </summary>
  private void SetupTradeManager()
  {
    tradeManagerPrefab.InstantiateTo(transform);
    TradeManager.Instance.Initialize(User, SceneContext.IsHome);
  }

  /// <summary>
  /// Returns without instantiating anything when no parade event exists. ParadeManager.Instance is
  /// then left to whatever it already was.
  /// </summary>
  private void SetupParadeManager()
  {
    if (!EvtParade.Exist)
    {
      return;
    }

    paradeManagerPrefab.InstantiateTo(transform);
    ParadeManager.Instance.Initialize(User.ParadeBundle, SceneContext.IsHome);
  }

  private void SetupBalloonManager()
  {
    if (!EvtBalloon.Exist)
    {
      return;
    }

    balloonManagerPrefab.InstantiateTo(transform);
    BalloonManager.Instance.Initialize(SceneContext.IsHome);
  }

  private void SetupBusinessManager()
  {
    if (!EvtBusiness.Exist)
    {
      return;
    }

    businessManagerPrefab.InstantiateTo(transform);
    BusinessManager.Instance.Initialize(User);
  }

  /// <summary>
  /// At home the static instance is reused or created, re-initialised on every load, and its
  /// panel-tap callback is rebound to cancel any facility move in progress.
  /// </summary>
  private void SetupLayoutManager()
  {
    if (SceneContext.IsHome)
    {
      if (IngameController.Layout == null)
      {
        IngameController.Layout = this.layoutManagerPrefab.InstantiateTo<LayoutManager>(transform);
      }

      IngameController.Layout.Initialize();
      // The lambda captures this controller. Rebinding it on every home load keeps it pointing at
      // the current scene's controller.
      IngameController.Layout.onTapPanelUI = () =>
      {
        if (this.transferUI != null)
        {
          this.transferUI.OnMoveCancel();
        }
      };
    }
    else
    {
      // When visiting, the layout manager is destroyed and the static reference cleared.
      // Layout-dependent code therefore finds it null outside the home.
      if (IngameController.Layout != null)
      {
        Destroy(IngameController.Layout);
        IngameController.Layout = null;
      }
    }
  }

  public void MoveDNAReference()
  {
    this.MoveScene("DNAReference");
  }

  public void MoveDNAManipulate()
  {
    this.MoveScene("DNAManipulate");
  }

  public void VisitFriend(AvatarModel avatar, int toUserId)
  {
    // LoadSceneRoutine reads these SceneContext values after the reload. userId and type drive
    // LoadNeighborData, and isUserChanged together with IsSamePrevious decides whether unused
    // assets are unloaded.
    SceneContext.isUserChanged = true;
    SceneContext.userId = toUserId;
    SceneContext.visitingAvatar = avatar;
    SceneContext.type = SceneContext.Type.Friend;

    this.MoveScene("Ingame");
  }

  /// <summary>
  /// Identical to VisitFriend except that SceneContext.type is Guest, which LoadNeighborData passes
  /// to the visit API.
  /// </summary>
  public void VisitStranger(AvatarModel avatar, int toUserId)
  {
    SceneContext.isUserChanged = true;
    SceneContext.userId = toUserId;
    SceneContext.visitingAvatar = avatar;
    SceneContext.type = SceneContext.Type.Guest;

    this.MoveScene("Ingame");
  }

  /// <summary>
  /// Marks a user change and resets SceneContext before reloading the Ingame scene, so the next
  /// load takes the home branch.
  /// </summary>
  public void BackToHome()
  {
    SceneContext.isUserChanged = true;
    SceneContext.Reset();

    this.MoveScene("Ingame");
  }

  /// <summary>
  /// Dispatches tutorial steps by EventTag. Tags other than BringFriend and Marriage are ignored.
  /// </summary>
  public void OnEnterTutorial(Tutorial.Event e)
  {
    switch (e.stepGroup.EventTag)
    {
      // おともだち誘導ステップ
      case "BringFriend":
      {
        // Presents the bring-friend window set up around the family head avatar.
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<BringFriendWindow>();
        window.InitializeForTutorial(SingletonBehaviour<AvatarManager>.Instance.FamilyHead);
        break;
      }

      // 結婚ステップ
      case "Marriage":
      {
        // 初めてのメッセージ連続表示を許可
        SingletonBehaviour<SimpleMessageNotifier>.Instance.Activate();

        // 結婚するアバターを作る
        var workers = SingletonBehaviour<AvatarManager>.Instance.Workers;
        // Sorts the workers by birthday, moves the head to the front, and then takes the last
        // element as the marriage candidate. At least one worker is required, since with an empty
        // list the index is -1.
        workers.SortBirthday(true);
        workers.HeadToFirst();
        var avatar = workers[workers.Count - 1];
        SingletonBehaviour<SimpleMessageNotifier>.Instance.AddWithAvatarCategory(avatar.id.Value, Localization.Format("SimpleMessage.MarriageOffer", avatar.name));
        // The dummy proposal is added only when no proposal has been received, so entering this
        // step again does not add a second one.
        if (this.User.Proposals.Received.Count == 0)
        {
          this.User.Proposals.Received.Add(ProposalModel.CreateTutorialDummyModel(avatar));
        }
        // UIをロック
        SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Transparent);

        // 2秒進める
        var counter = new RemainingCounter();
        // The counter spans two seconds of GameTime. When RemainingTimeExecuter reports
        // completion, the UI lock taken above is released and then the tutorial step is completed,
        // in that order.
        counter.Initialize(GameTime.Now, GameTime.Now + TimeSpan.FromSeconds(2));
        counter.OnCompleted = () =>
        {
          // UIロックを解除
          SingletonBehaviour<UIManager>.Instance.Unlock();

          // ステップ完了
          SingletonBehaviour<TutorialManager>.Instance.CompleteOneStep();
        };
        // Depends on the executer running. OnMoveScene and OnError stop it, and LoadSceneRoutine
        // starts it only at home.
        RemainingTimeExecuter.StartTimer(counter);
        break;
      }
    }
  }

  /// <summary>
  /// Refreshes the crystal sale display when operation data changes, but only while the UI root
  /// reference is set.
  /// </summary>
  public override void OnUpdatedOperationData()
  {
    if (this.IngameUIRoot != null)
    {
      this.IngameUIRoot.UpdateCrystalSale();
    }
  }

  /// <summary>
  /// Routes the back key by state. Shop, facility move and layout edit each get their own handler,
  /// Normal asks to exit the app, and Loading, FirstNews, UI and Event ignore the key.
  /// </summary>
  protected override void OnEscapeKeyPress()
  {
    // The shop's own handler is used only if the shop object exists. Otherwise the branches below
    // are not tried either, because this chain is exclusive.
    if (CurrentState == SceneState.State.Shop && this.IngameUIRoot.Shop != null)
    {
      IngameUIRoot.Shop.OnEscapeKeyPress();
    }
    else if (CurrentState == SceneState.State.FacilityMove && this.transferUI != null)
    {
      this.transferUI.OnEscapeKeyPress();
    }
    else if (CurrentState == SceneState.State.LayoutEdit)
    {
      IngameUIRoot.IngamePanel.LayoutEdit.OnEscapeKeyPress();
    }
    else if (IsNormalState)
    {
      ApplicationExit.ConfirmExit();
    }
  }

  /// <summary>
  /// Passes the tracker result through unchanged. The visual effect and sound play only at home and
  /// only when the tracker returns true.
  /// </summary>
  public bool Achieve(Model.MstAchievement.Categories category, int amount = 1, Int32? targetId = null)
  {
    var ret = this.PlayUser.achievementTrackers.Achieve(category, amount, targetId);
    if (SceneContext.IsHome && ret)
    {
      this.ingameUIRoot.AchievementChangeEffect(true);

      SingletonBehaviour<SoundManager>.Instance.PlaySoundImmediate("se_etc_achievement");
    }

    return ret;
  }

  /// <summary>
  /// The icon is only visual. The crystal balance is raised immediately, not when the icon arrives.
  /// </summary>
  public HomingIcon ObtainCrystalWithHomingIcon(Int32 crystal, Vector3 pos)
  {
    var icon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingCrystalIcon(pos, crystal);
    this.PlayUser.Crystal += crystal;

    return icon;
  }

  /// <summary>
  /// Same pattern as the crystal version: an item icon is launched and the items are added at once
  /// by master id.
  /// </summary>
  public HomingIcon ObtainItemWithHomingIcon(Model.MstItem mstItem, int amount, Vector3 pos)
  {
    var icon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingProductIcon(pos, mstItem, amount);
    this.PlayUser.Items.ObtainItem(mstItem.Id, amount);

    return icon;
  }

  /// <summary>
  /// Uses the apparel icon but credits the item inventory exactly like ObtainItemWithHomingIcon.
  /// </summary>
  public HomingIcon ObtainCostumePatternWithHomingIcon(Model.MstItem mstItem, int amount, Vector3 pos)
  {
    var icon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingApparelIcon(pos, mstItem, amount);
    this.PlayUser.Items.ObtainItem(mstItem.Id, amount);

    return icon;
  }

  /// <summary>
  /// Costume stock is counted per costume and colour pair.
  /// </summary>
  public HomingIcon ObtainCostumeWithHomingIcon(Model.MstCostume mstCostume, Model.MstCostumeColor mstColor, int amount, Vector3 pos)
  {
    var icon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingCostumeIcon(pos, mstCostume, mstColor, amount);
    this.PlayUser.Costumes.IncreaseAmount(mstCostume, mstColor, amount);

    return icon;
  }

  public ShoppingCartModel[] ShoppingCarts { get; private set; }

  /// <summary>
  /// Replaces ShoppingCarts when the API resolves and returns the promise, so callers can chain on
  /// the fresh carts. LoadUserData also fills this property during home loading.
  /// </summary>
  public UniPromise.Promise<ShoppingCartModel[]> ReloadShoppingCart()
  {
    return Api.ShoppingCartApi.Index()
              .Done(shoppingCarts => { this.ShoppingCarts = shoppingCarts; });
  }

  /// <summary>
  /// Copies the five popularity counters from the polling result into the play user and then
  /// refreshes the labels. The friend request count shown is read back from the play user's
  /// popularity data.
  /// </summary>
  public void UpdateUserPopularity(PollingResult.Popularity popularity)
  {
    var user = this.PlayUser;
    user.popularity.friendCount = popularity.friendCount;
    user.popularity.bookmarkedCount = popularity.bookmarkedCount;
    user.popularity.visitorCount = popularity.visitorCount;
    user.popularity.receivedGameFriendRequestCount = popularity.receivedGameFriendRequestCount;
    user.popularity.receivedRealFriendRequestCount = popularity.receivedRealFriendRequestCount;

    this.IngameUIRoot.UpdatePopularityLabel();
    this.IngameUIRoot.RefreshReceivedFriendRequestCount(user.popularity.ReceivedFriendRequestCount);
  }

  public BusinessModel Business { get; private set; }

  /// <summary>
  /// Stores the created model and then pushes it to BusinessManager. AsUnit discards the value for
  /// callers.
  /// </summary>
  public UniPromise.Promise<UniRx.Unit> CreateBusiness()
  {
    return BusinessModel.Create()
                        .Done(business => { this.Business = business; })
                        .Done(_ => BusinessManager.Instance.SyncBusinessModel(this.Business))
                        .AsUnit();
  }

  /// <summary>
  /// Requires Business to be set. The resolved model replaces it before the manager sync.
  /// </summary>
  public UniPromise.Promise<UniRx.Unit> StartBusiness()
  {
    return this.Business.Start()
               .Done(business => { this.Business = business; })
               .Done(_ => BusinessManager.Instance.SyncBusinessModel(this.Business))
               .AsUnit();
  }

  /// <summary>
  /// After the assignment resolves, this stores the business argument that was passed in, not the
  /// promise value, and syncs that to BusinessManager. BusinessAssignOB and BusinessUnassign work
  /// the same way.
  /// </summary>
  public UniPromise.Promise<UniRx.Unit> BusinessAssign(BusinessModel business, BusinessRequestModel request, AvatarModel avatar)
  {
    return request.Assign(business, avatar)
                  .Done(_ => { this.Business = business; })
                  .Done(_ => BusinessManager.Instance.SyncBusinessModel(this.Business))
                  .AsUnit();
  }

  public UniPromise.Promise<UniRx.Unit> BusinessAssignOB(BusinessModel business, BusinessRequestModel request)
  {
    return request.OBAssign(business)
                  .Done(_ => { this.Business = business; })
                  .Done(_ => BusinessManager.Instance.SyncBusinessModel(this.Business))
                  .AsUnit();
  }

  public UniPromise.Promise<UniRx.Unit> BusinessUnassign(BusinessModel business, BusinessRequestModel request)
  {
    return request.Unassign(business)
                  .Done(_ => { this.Business = business; })
                  .Done(_ => BusinessManager.Instance.SyncBusinessModel(this.Business))
                  .AsUnit();
  }

  /// <summary>
  /// Updates only this controller's reference. Unlike the promise-based methods above, it does not
  /// forward the model to BusinessManager.
  /// </summary>
  public void SyncBusinessModel(BusinessModel business)
  {
    this.Business = business;
  }

  /// <summary>
  /// 経験値を追加します
  /// </summary>
  public SequenceLevelUp AddExp(int exp, Vector3 iconPos, IconLauncher.Type iconType = IconLauncher.Type.Homing)
  {
    // Zero or negative experience does nothing: no icon, no change, and the result is null.
    if (exp <= 0)
    {
      return null;
    }

    // The level is captured before the experience is added, so a level change can be detected
    // afterwards. The level is read back from the play user after ExpPoint changes.
    var beforeLevel = this.PlayUser.Level;

    if (iconType == IconLauncher.Type.Popup)
    {
      SingletonBehaviour<IconLauncher>.Instance.CreatePopExpIcon(iconPos, exp);
    }
    else
    {
      SingletonBehaviour<IconLauncher>.Instance.CreateHomingExpIcon(iconPos, exp);
    }

    // Example: at level 5, adding enough experience to reach level 7 leads to
    // ShopStorage.Refresh(5, 7), RecipeStorage.CreateRecords(5, 7) and a level-up sequence from 5
    // to 7.
    this.PlayUser.ExpPoint += exp;

    // レベル変化時
    if (PlayUser.Level > beforeLevel)
    {
      // アイテムショップ表示データの更新
      ShopStorage.Refresh(beforeLevel, this.PlayUser.Level);

      // アイテム合成表示データの更新
      RecipeStorage.CreateRecords(beforeLevel, this.PlayUser.Level);

      //レベルアップ演出を出す
      var seq = SingletonBehaviour<SequenceManager>.Instance.Interrupt<SequenceLevelUp>();
      // The sequence is interrupted in, given its range and started immediately. It is returned so
      // the caller can follow it, and null is returned when the level did not change.
      seq.SetParameters(beforeLevel, PlayUser.Level);
      SingletonBehaviour<SequenceManager>.Instance.StartSequence();

      return seq;
    }

    return null;
  }

  /// <summary>
  /// ランクポイントを追加します
  /// その結果ランクアップした場合は自動でランクアップ演出を出す
  /// </summary>
  /// <returns>ランクアップ演出のSequenceがあればそれを、ない場合はnull</returns>
  public SequenceRankUp AddRankPoint(int rankPoint, Vector3 iconPos, IconLauncher.Type iconType = IconLauncher.Type.Homing)
  {
    // Zero or negative rank points are ignored and the result is null.
    if (rankPoint <= 0)
    {
      return null;
    }

    // The rank level and university availability are captured before the points are added, so the
    // code below can detect a rank-up and a newly unlocked university.
    var beforeRank = this.PlayUser.Rank.Level;

    if (iconType == IconLauncher.Type.Popup)
    {
      SingletonBehaviour<IconLauncher>.Instance.CreatePopRankIcon(iconPos, rankPoint);
    }
    else
    {
      SingletonBehaviour<IconLauncher>.Instance.CreateHomingRankIcon(iconPos, rankPoint);
    }

    var wasUniAvailable = this.PlayUser.IsUniversityAvailable();

    // Adding points may raise Rank.Level, which is read back from the play user.
    this.PlayUser.RankPoint += rankPoint;

    // ランクがアップ
    if (this.PlayUser.Rank.Level > beforeRank)
    {
      // Three analytics helpers each receive the new rank level once per rank-up.
      MetapsHelper.TrackEventArrivalRank(PlayUser.Rank.Level);
      FaceBookHelper.AppEventArrivalRank(PlayUser.Rank.Level);
      AdjustHelper.AppEventArrivalRank(PlayUser.Rank.Level);

      var seq = SingletonBehaviour<SequenceManager>.Instance.Interrupt<SequenceRankUp>();
      seq.SetParameters(beforeRank, PlayUser.Rank.Level);
      SingletonBehaviour<SequenceManager>.Instance.StartSequence();

      // The university label is refreshed only when the rank-up switches availability from false
      // to true, not on every rank-up.
      if (PlayUser.IsUniversityAvailable() && !wasUniAvailable)
      {
        this.IngameUIRoot.UpdateUniversityTopCountLabel();
      }

      // The harbor receives the previous rank, not the new one.
      SingletonBehaviour<FacilityManager>.Instance.Harbor.NoticeRankLevelUp(beforeRank);

      return seq;
    }

    return null;
  }

  /// <summary>
  /// ランクアップ時のフィールド演出
  /// </summary>
  public void PlayRankUpField(Action onFinish)
  {
    // Uses the rank already reached. This is meant to run after AddRankPoint has raised it.
    var rank = this.PlayUser.Rank.Level;

    // The field effect runs only when CalcRankStarValue(rank) equals 1 and the rank is not 1.
    // Every other rank calls onFinish at once without locking input.
    if (Model.MstRank.CalcRankStarValue(rank) != 1 || rank == 1)
    {
      if (onFinish != null)
      {
        onFinish();
      }

      return;
    }

    // Input stays locked through the camera focus and the effects, and it is released only at the
    // end of ChangeBGMRoutine.
    this.LockInput();
    SingletonBehaviour<BgmManager>.Instance.Stop();

    // Focuses the house facility at zoom 43. Once the camera arrives, every RankUpFacilityBase
    // shows its effect for this rank and the BGM routine starts.
    this.FocusFacility(FacilityCategory.House, 43, () =>
    {
      //ここでランクアップ演出
      foreach (var f in SingletonBehaviour<FacilityManager>.Instance.FindAll<RankUpFacilityBase>())
      {
        f.ShowLevelUpEffect(rank);
      }

      this.StartCoroutine(this.ChangeBGMRoutine(onFinish));
    });
  }

  /// <summary>
  /// Waits two seconds, plays the preloaded BGM, returns the camera to drag mode, unlocks input and
  /// only then calls onFinish, so the callback runs with input enabled.
  /// </summary>
  private IEnumerator ChangeBGMRoutine(Action onFinish)
  {
    // 遅延させてBGMが切り替わるのをユーザーに気づかせる
    yield return new WaitForSeconds(2);

    //bgm再生
    SingletonBehaviour<BgmManager>.Instance.PlayPreloadedBgm(true);

    // カメラを元に戻す
    SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera(NormalCamera.Mode.Drag, true);

    //カメラを戻した後に入力解除
    this.UnlockInput();

    if (onFinish != null)
    {
      onFinish();
    }
  }

  public void PlayCostumeShipArrivingFirst()
  {
    this.StartCoroutine(ArriveCostumeShipRoutine());
  }

  /// <summary>
  /// Waits each frame while a sequence is running, because the ship arrival does not start its
  /// sequence at once. The code then locks input, plays the first arrival, waits 1.5 s and focuses
  /// the harbor's category.
  /// </summary>
  private IEnumerator ArriveCostumeShipRoutine()
  {
    // shipが到着後はすぐにシークエンスを開始しないためここでも同様に待つ必要あり
    while (SingletonBehaviour<SequenceManager>.Instance.IsStarted)
    {
      yield return null;
    }

    this.LockInput();

    var harbor = SingletonBehaviour<FacilityManager>.Instance.Harbor;
    // The harbor is fetched from the facility manager. Its MstData category is used for the camera
    // focus below.
    harbor.FirstArriveShip();

    // 再生成演出時間分待つ
    yield return new WaitForSeconds(1.5f);

    // 造船所にフォーカス
    this.FocusFacility(harbor.MstData.Category, -9999, () =>
    {
      // Runs when the camera reaches the harbor. It restores the drag camera and releases the
      // input lock taken above.
      SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera(NormalCamera.Mode.Drag, true);
      this.UnlockInput();
    });
  }

  /// <summary>
  /// カメラが施設にフォーカスする
  /// </summary>
  public void FocusFacility(FacilityCategory category, Action onFinish)
  {
    // Locks input but never unlocks it. The caller's onFinish must do that. Find returns a
    // facility of the category, and one must exist because its transform is read without a null
    // check.
    this.LockInput();

    // カテゴリが一致する施設
    var facility = SingletonBehaviour<FacilityManager>.Instance.Find((FacilityBase f) => f.Category == category);
    // onFinish runs when the follow camera has reached the facility, not right away.
    SingletonBehaviour<IngameCamera>.Instance.ToFollowCamera(facility.transform, () =>
    {
      if (onFinish != null)
      {
        onFinish();
      }
    });
  }

  /// <summary>
  /// カメラが施設にフォーカスする
  /// </summary>
  public void FocusFacility(FacilityCategory category, float idealZoom, Action onFinish)
  {
    // Same as the two-argument overload, but the follow camera is also given a target zoom.
    this.LockInput();

    // カテゴリが一致する施設
    var facility = SingletonBehaviour<FacilityManager>.Instance.Find((FacilityBase f) => f.Category == category);
    SingletonBehaviour<IngameCamera>.Instance.ToFollowCamera(facility.transform, idealZoom, () =>
    {
      if (onFinish != null)
      {
        onFinish();
      }
    });
  }

  // 指離し通知
  private void OnFingerUp(FingerUpEvent e)
  {
    // Re-arms the charge indicator. FacilityChargeStart is only reached while fingerUp is true and
    // sets it false, so each press shows at most one indicator.
    this.fingerUp = true;
  }

  // 指集中状態の通知（主に長押し）
  private void OnFingerConcentration(FingerConcentrationEvent e)
  {
    // Unity's overloaded null check catches a destroyed controller that still receives the event.
    // Long presses are then accepted only at home, outside the tutorial, in Normal or LayoutEdit,
    // and only for finger index 0.
    if (this == null)
    {
      return;
    }

    // ゲスト、新婚旅行は長押しを無効にする
    if (!SceneContext.IsHome)
    {
      return;
    }

    // チュートリアル中は長押しを無効にする
    if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
    {
      return;
    }

    // Ingame状態の場合をのみ配置オブジェクトの移動が可能にする
    if (!IsNormalState && CurrentState != SceneState.State.LayoutEdit)
    {
      return;
    }

    // その他の指ではコントロールを行わない
    if (e.Finger.Index != 0)
    {
      return;
    }

    // Set by the Updated branch when the finger leaves the focused facility, and by Ended. In both
    // cases the charge indicator is closed at the end.
    var doClear = false;

    // 指集中状態開始
    if (e.Phase == FingerConcentrationPhase.Started)
    {
      // At Started, a movable facility under the finger becomes the focused object. The Updated
      // phase below depends on that focus.
      if (e.Selection != null)
      {
        var facility = e.Selection.GetComponent<FacilityBase>();
        if (this.IsMovableFacility(facility))
        {
          this.FocusObject(facility);
        }
      }
    }

    // 指集中状態継続
    else if (e.Phase == FingerConcentrationPhase.Updated)
    {
      // Before chargeDelay seconds have passed, nothing happens and nothing is cleared.
      if (e.ElapsedTime < this.chargeDelay)
      {
        return;
      }

      // The charge continues only while the finger stays on the movable facility that was focused
      // at Started.
      var facility = this.FocusedObject as FacilityBase;
      // The charge goes on only while the finger stays on the same movable facility that was
      // focused at Started. Anything else clears the charge.
      if (this.IsMovableFacility(facility) &&
          e.Selection != null &&
          e.Selection == facility.gameObject)
      {
        // Example with the defaults: at 0.20 s the indicator is shown if the finger was released
        // since the last charge. At 0.35 s, 0.35 - 0.01 = 0.34 > 0.3, so the charge ends and the
        // move begins. The move needs the indicator to exist and no transfer UI to be open.
        if (e.ElapsedTime - this.chargeDelay > this.chargeTime)
        {
          // UI移動
          if (this.transferUI == null && this.transferDelayUI != null)
          {
            // The indicator is closed before the transfer UI is generated, so the two never exist
            // together.
            this.FacilityChargeEnd();
            this.StartTransfer(facility);
          }
        }
        else if (e.ElapsedTime > this.chargeDelay && this.transferDelayUI == null && this.fingerUp)
        {
          // UI演出
          this.FacilityChargeStart(facility);
          // Cleared after showing the indicator. A new charge cannot start until OnFingerUp sets
          // it true again.
          this.fingerUp = false;
        }
      }
      else
      {
        // The selection moved to another object or off the facility, so the charge is cancelled.
        doClear = true;
      }
    }

    // 指集中状態終了
    else if (e.Phase == FingerConcentrationPhase.Ended)
    {
      // The finger was lifted. The charge is cleared, and the focused object is kept.
      doClear = true;
    }

    // アクション終了
    if (doClear)
    {
      this.FacilityChargeEnd();
    }
  }

  /// <summary>
  /// Returns false for null and for facilities that report themselves as not movable.
  /// </summary>
  private bool IsMovableFacility(FacilityBase facility)
  {
    if (facility == null)
      return false;

    if (!facility.IsMovable())
      return false;

    return true;
  }

  /// <summary>
  /// Guards against a second indicator. The new TransferDelay UI is initialised with the facility
  /// being charged.
  /// </summary>
  private void FacilityChargeStart(FacilityBase facility)
  {
    // 二重起動
    if (this.transferDelayUI != null)
    {
      return;
    }

    this.transferDelayUI = SingletonBehaviour<UIManager>.Instance.GenerateUI<TransferDelayUI>("TransferDelay");
    this.transferDelayUI.Initialize(facility);
  }

  /// <summary>
  /// Safe to call repeatedly. It closes the indicator once and clears the reference.
  /// </summary>
  private void FacilityChargeEnd()
  {
    if (this.transferDelayUI == null)
    {
      return;
    }

    this.transferDelayUI.Close();
    this.transferDelayUI = null;
  }

  /// <summary>
  /// 施設移動を開始する
  /// </summary>
  public void StartTransfer(FacilityBase facility, Shop shop = null)
  {
    // Relies on the static Layout, which SetupLayoutManager sets only at home. EditTarget is
    // non-null only during layout editing and is passed to either strategy.
    TransferStrategy strategy;

    if (shop == null)
    {
      // With no shop, the strategy moves an existing facility. With a shop, it places a purchased
      // one.
      strategy = new TransferFacilityMove(facility, Layout.EditTarget);
    }
    else
    {
      strategy = new TransferShopPurchase(facility, shop, Layout.EditTarget);
    }

    // 対象施設にカメラを向ける
    this.FocusObject(facility);

    // Takes a shop entry whose facility id matches this facility. The result is null for
    // facilities that no shop entry sells.
    var mstShop = Game.Mst.Shops.Find(i => i.MstFacility.Id == facility.MstData.Id);
    var mstFacility = facility.MstData;
    var isOnLayoutEditorMode = Layout.EditTarget != null;

    // Road, fence and flower subcategories, the tree category, and plow fields during layout
    // editing use the bulk-set UI. Everything else uses the normal transfer UI.
    if (mstShop != null && (
           mstShop.SubCategory == Model.MstShop.SubCategories.Road ||
           mstShop.SubCategory == Model.MstShop.SubCategories.Fence ||
           mstShop.SubCategory == Model.MstShop.SubCategories.Flower ||
           mstShop.Category == Model.MstShop.Categories.Tree ||
           (mstFacility.IsPlowField && isOnLayoutEditorMode == true)))
    {
      // 道路・耕す畑などの対象は施設移動UIを表示しない
      this.transferUI = SingletonBehaviour<UIManager>.Instance.GenerateUI<BulkSetTransferUI>("BulkSetTransfer");
    }
    else
    {
      this.transferUI = SingletonBehaviour<UIManager>.Instance.GenerateUI<TransferUI>("Transfer");
    }

    // The UI is initialised with the chosen strategy. Its OnDisappearing callback clears
    // transferUI and recomputes the state.
    this.transferUI.Initialize(strategy);
    this.transferUI.OnDisappearing = this.OnEndFacilityTransfer;

    // The state moves to FacilityMove only from Normal or LayoutEdit. A transfer started from the
    // shop keeps the Shop state.
    this.OnStartFacilityTransfer();
  }

  /// <summary>
  /// Returns false only when an already-initialised game visits a neighbor without a forced reload.
  /// The first launch, a forced reload and the home always reload fully.
  /// </summary>
  protected bool ShouldReload()
  {
    // 初回
    if (!GameController.IsReady)
    {
      return true;
    }

    // リロードを強制する場合
    if (shouldReload)
    {
      return true;
    }

    // 自宅の場合
    if (SceneContext.IsHome)
    {
      return true;
    }

    return false;
  }

  protected override IEnumerator LoadSceneRoutine()
  {
    // Starts the interval log and the stopwatch. LoadingIntervalEnd stops both after the last
    // step.
    this.LoadingIntervalBegin();

    // 読込中：時計表示など

    var sceneLoader = this.transitioner as ScenesLoading;
    // The transitioner is used as the ScenesLoading screen, which shows tips and receives the
    // loading rate.
    sceneLoader.ShowTips();

    // Holds the rate subscription so stop() can detach it before forcing the rate to 1.
    var stopper = new CompositeDisposable();

    // Five progress chunks. Home adds full init or skip, BGM, facilities, after-load flow and user
    // data. A visit adds full init or skip, a dummy step, neighbor data, BGM and facilities, so
    // both paths add five.
    var progresses = new ChunkedProgresses(5);
    // The rate follows the combined progress until stop() disposes the subscription or this
    // component is destroyed.
    progresses.AsObservable()
              .Subscribe(n => sceneLoader.SetRate(n))
              .AddTo(this)
              .AddTo(stopper);

    // Used before redirecting to another scene. It forces the loader to 100% and resolves on the
    // first LateUpdate in which the loading screen is no longer loading.
    Func<UniPromise.Promise<UniRx.Unit>> stop = () =>
    {
      var deferred = new UniPromise.Deferred<UniRx.Unit>();
      stopper.Dispose();
      sceneLoader.SetRate(1);

      // 次のアップデートでネクスト画面が開く
      Observable.EveryLateUpdate()
                .Where(_ => !sceneLoader.IsLoading)
                .Take(1)
                .Subscribe(_ =>
                {
                  // Take(1) resolves the deferred once and then ends the subscription.
                  deferred.Resolve(Unit.Default);
                });

      return deferred;
    };

    // 全ロードが必要かどうか
    var needFullReload = this.ShouldReload();

    // A full reload runs GameController.Initialize as the first chunk and polls every frame until
    // the game reports ready.
    if (needFullReload)
    {
      SingletonBehaviour<IntervalLogger>.Instance.Begin("IngameLoad/LoadSceneRoutine/GameController/Initialize");
      progresses.Add(GameController.Initialize(), "GameController.Init");

      while (!GameController.IsReady)
      {
        yield return null;
      }

      // The forced-reload flag is cleared only after initialisation succeeds, so a reload is
      // forced just once.
      IngameController.shouldReload = false;

      SingletonBehaviour<IntervalLogger>.Instance.End("IngameLoad/LoadSceneRoutine/GameController/Initialize");
    }
    else
    {
      progresses.Add(CompoundProgress.Empty, "Skip FullReload");
    }

    // 規約に同意していない場合：規約同意画面へ遷移
    if (!PlayUser.AgreedToTerms)
    {
      // Outside the tutorial, an OK dialog is shown first. Input is unlocked while it is open and
      // locked again once OK is pressed.
      if (!PlayUser.InTutorial)
      {
        this.UnlockInput();
        var confirming = true;
        var window = ConfirmWindow.GenerateOK(Localization.Get("TermsOfService.Confirm.Message"));
        window.onOK = _ => confirming = false;

        while (confirming)
        {
          yield return null;
        }

        this.LockInput();
      }

      // After the loader finishes, the scene moves to Policy.
      stop().Done(_ =>
      {
        this.MoveScene("Policy");
      });

      // Never exits. The rest of the routine must not run while the scene changes, and Unity stops
      // the coroutine when this component is destroyed.
      while (true)
      {
        yield return null;
      }
    }

    // チュートリアル中：チュートリアルシーンへ遷移
    if (this.ShouldLoadTutorial())
    {
      // Same redirect pattern as the terms case, to the tutorial scene name given by the tutorial
      // manager. ShouldLoadTutorial prevents this from looping when the tutorial scene is already
      // active.
      stop().Done(_ =>
      {
        this.MoveScene(SingletonBehaviour<TutorialManager>.Instance.GetTutorialSceneName());
      });
      while (true)
      {
        yield return null;
      }
    }

    // プールしていたデータを初期化
    AvatarModelPool.Flush();

    // 描画ソート情報を初期化
    OrderInLayerManager.Initialize();

    // 再読込の場合はリソースをアンロード
    if (IsSamePrevious && SceneContext.isUserChanged)
    {
      // Unused assets are unloaded only when the same scene is reloaded for a different user.
      SingletonBehaviour<AssetManager>.Instance.UnloadUnusedAssets();
    }

    // Userの設定
    if (SceneContext.IsHome)
    {
      // At home, the shown user is the logged-in user.
      this.User = Game.User;

      // 全ロードが必要かどうかにかかわらず、再読込

      // BGMのロード
      var bgmPaths = new List<string>
      {
        SoundUtil.GetBGMPath(this.User.Rank.Level),
        SoundUtil.GetBGMPath(this.User.Rank.Level + 1),
      };

      // BGM is preloaded for the current rank and the next rank, plus the parade track while the
      // parade event exists.
      if (EvtParade.Exist)
      {
        bgmPaths.Add("Sounds/BGM/KING_PARADE");
      }

      // Empty paths and duplicates are removed. For example, if both ranks map to the same track,
      // only one download happens.
      bgmPaths = bgmPaths.Where(p => !string.IsNullOrEmpty(p))
                         .Distinct()
                         .ToList();

      // BGM must finish before the avatars and facilities are initialised.
      var bgmProgress = progresses.Add(LoadBgmData(this.User, bgmPaths), "LoadBgmData");
      while (bgmProgress.IsLoading)
      {
        yield return null;
      }

      // Avatarを再読み込み（金太郎、スタッフが口パクする不具合を回避する為、AvatarはIngameユーザーデータロード後に行う）
      SingletonBehaviour<AvatarManager>.Instance.Initialize(this.User.Avatars, true);

      // Facilityを再読み込み
      SingletonBehaviour<IntervalLogger>.Instance.Begin("IngameLoad/FacilityManager/Initialize");

      // Facility initialisation starts here but is awaited only at the end of the home branch, so
      // it overlaps the after-load flow setup and the user data download.
      var facilityProgress = progresses.Add(SingletonBehaviour<FacilityManager>.Instance.Initialize(this.User.Facilities, true),
                                            "FacilityManager.Init");
      // Ends the facility interval log the first time the progress reports done, independently of
      // the loading coroutine.
      facilityProgress.ObserveEveryValueChanged(p => p.IsDone)
                      .Take(1)
                      .Subscribe(_ =>
                      {
                        SingletonBehaviour<IntervalLogger>.Instance.End("IngameLoad/FacilityManager/Initialize");
                      })
                      .AddTo(this);

      // フェスのロード
      var loadFlowProgress = progresses.Add(this.afterLoadFlow.Setup(), "AfterLoadFlow.Setup");

      while (loadFlowProgress.IsLoading)
      {
        yield return null;
      }

      // ユーザー関係のロード
      SingletonBehaviour<IntervalLogger>.Instance.Begin("IngameLoad/LoadUserData");
      var userProgress = progresses.Add(this.LoadUserData(), "LoadUserData");
      while (userProgress.IsLoading)
      {
        yield return null;
      }

      SingletonBehaviour<IntervalLogger>.Instance.End("IngameLoad/LoadUserData");

      // Called after the user data has arrived, so polling counts its request time from this
      // point.
      this.pollingController.SetRequestTimeNow();
      while (facilityProgress.IsLoading)
      {
        yield return null;
      }
    }
    else // ゲスト
    {
      // Keeps the visit path at five chunks, the same as the home path.
      progresses.Add(CompoundProgress.Empty, "Dummy Step");

      // ゲスト情報のロード
      var userProgress = progresses.Add(this.LoadNeighborData(), "LoadNeighborData");

      // The neighbor data sets User, and the BGM and avatar steps below read it, so this wait has
      // to come first.
      while (userProgress.IsLoading)
      {
        yield return null;
      }

      // BGMのロード
      var bgmProgress = progresses.Add(this.LoadBgmData(this.User, new List<string>
      {
        SoundUtil.GetBGMPath(this.User.Rank.Level),
      }), "LoadBgmData");

      while (bgmProgress.IsLoading)
      {
        yield return null;
      }

      // Avatarを再読み込み（金太郎、スタッフが口パクする不具合を回避する為、AvatarはIngameユーザーデータロード後に行う）
      SingletonBehaviour<AvatarManager>.Instance.Initialize(this.User.Avatars, false);

      // Facilityを再読み込み
      var facilityProgress = SingletonBehaviour<FacilityManager>.Instance.Initialize(this.User.Facilities, false);
      progresses.Add(facilityProgress, "FacilityManager.Init");

      // Visits await the facility initialisation directly instead of overlapping it with other
      // work.
      while (facilityProgress.IsLoading)
      {
        yield return null;
      }
    }

    // Both branches meet here. Nursery, choppers and farm initialisation read the downloaded
    // fields, so visitorBundle must have been set by either download.
    SingletonBehaviour<FacilityManager>.Instance.InitializeNursery(this.students, this.tutorLesson);
    // Farm initialisation takes obstacles, weeds and tapped lands. A visit never assigns weeds, so
    // the field keeps its current value.
    SingletonBehaviour<FacilityManager>.Instance.InitializeChoppers(this.visitorBundle.Choppers);

    // Farmを再読み込み
    SingletonBehaviour<FarmRoot>.Instance.Initialize(this.obstacles, this.weeds, this.tappedLands);

    //取引マネージャ
    this.SetupTradeManager();

    //パレードマネージャ
    this.SetupParadeManager();

    //気球マネージャ
    this.SetupBalloonManager();

    //BusinessManager
    this.SetupBusinessManager();

    //LayoutManager
    this.SetupLayoutManager();

    // Order board, school, visiting staff, video rewards, the family head and the remaining-time
    // executer are set up only at home. Visits restore belongs and show the guest instead.
    if (SceneContext.IsHome)
    {
      // 工房の初期化
      SingletonBehaviour<OrderBoardManager>.Instance.Initialize(this.orders);

      // 学校の初期化
      SingletonBehaviour<FacilityManager>.Instance.School.Initialize(this.schoolStudents);

      // スタッフの初期化
      AvatarManager.VisitedAvatars.Initialize(this.visitorBundle.Visitors, this.visitorBundle.Shoppers);

      // 関連物の初期化
      SingletonBehaviour<FacilityManager>.Instance.RestoreBelongs();

      VideoRewardManager.Initialize();

      SingletonBehaviour<FarmRoot>.Instance.AppearFamilyHead();

      // Started last in the home branch and stopped again by OnMoveScene and OnError.
      RemainingTimeExecuter.StartExecuter();
    }
    else
    {
      // 関連物の初期化
      SingletonBehaviour<FacilityManager>.Instance.RestoreBelongs();

      SingletonBehaviour<FarmRoot>.Instance.AppearGuest();
    }

    // UI, camera and event registration come after every manager exists. RegisterStateEvent binds
    // layout events only when Layout is non-null, which is the case at home.
    this.InitializeUI();
    this.InitializeCamera();
    this.RegisterStateEvent();

    // OnStateChanged toggles field events only at home, so visits switch them off explicitly here.
    if (!SceneContext.IsHome)
    {
      this.DeactivateFieldEvent();
    }

    // 課金システムを初期化（課金処理の復帰のため初期化後に行う）
    InAppPurchase.Initialize(
      (purchase, amount, bonus) =>
      {
        // The bonus is added to the purchased amount. For example, 100 plus a bonus of 20 credits
        // 120 crystals.
        amount += bonus;

        SingletonBehaviour<GameController>.Instance.SendLtv(purchase, null);

        // The callback can run outside the normal flow, so the play user and this component (via
        // Unity's null check) are checked before use.
        if (this.PlayUser != null)
        {
          this.PlayUser.Crystal += amount;
        }

        if (this != null)
        {
          this.IngameUIRoot.UpdateCrystalLabel();
        }

        ConfirmWindow.GenerateOK(Localization.Get("CrystalRestore.Message"));

        // アイテムセットが含まれる場合はアイテムセットのoprAssortmentItemsに含まれたアイテムを配る
        var sale = Game.Opr.assortmentSales.Find(s => s.productId == purchase.productId);
        // When the product matches an assortment sale, each of its items is also credited.
        // Otherwise the callback ends after the crystals.
        if (sale == null)
        {
          return;
        }

        foreach (var item in sale.assortmentItems)
        {
          this.PlayUser.Items.ObtainItem(item.mstItemId, item.amount);
        }
      });

    // Waits for the loading screen to finish before starting BGM and logging.
    while (sceneLoader.IsLoading)
    {
      yield return null;
    }

    // BGM指定
    SoundUtil.PlayBGMWithUserRank(this.User.Rank.Level);

    // BGM follows the shown user's rank, so it is the neighbor's rank during visits.
    this.LoadingIntervalEnd(needFullReload);
  }

  /// <summary>
  /// Pairs with LoadingIntervalEnd. The stopwatch is reset here so each load is timed from zero.
  /// </summary>
  private void LoadingIntervalBegin()
  {
    SingletonBehaviour<IntervalLogger>.Instance.Begin("IngameLoad/LoadSceneRoutine");

    this.stopwatch.Reset();
    this.stopwatch.Start();
  }

  private void LoadingIntervalEnd(bool needFullReload)
  {
    SingletonBehaviour<IntervalLogger>.Instance.End("IngameLoad/LoadSceneRoutine");

    this.stopwatch.Stop();

    {
      // The log includes elapsed milliseconds, the previous scene (none when empty), the home
      // flag, the shown owner and whether a full reload happened.
      var type = "ProcessingTime:IngameLoad/LoadSceneRoutine";
      var builder = new StringBuilder();
      builder.AppendLine($"Time: {this.stopwatch.ElapsedMilliseconds} ms");
      builder.AppendLine($"PrevScene: {(!String.IsNullOrEmpty(PreviousSceneName) ? PreviousSceneName : "none")}");
      builder.AppendLine($"IsHome: {SceneContext.IsHome}");
      // Reads User, which must have been set by the home or neighbor branch before this point.
      builder.AppendLine($"Owner: {this.User.Nickname}({this.User.Id})");
      builder.Append($"FullReload: {needFullReload}");

      GameController.RecordLog(type, builder.ToString());
    }
  }

  /// <summary>
  /// Starts every home download and returns the loader's progress at once. The caller polls
  /// IsLoading while the promises fill the fields.
  /// </summary>
  private IProgressive LoadUserData()
  {
    // Twelve loader calls are made below: eleven in AllDone and then NurseryStudents.
    var loader = new UserDataDownloader(12);

    // 自宅に戻る操作などで、この処理が呼ばれる場合がある
    // 直列だと通信遅延が原因で、一定の時間の経過で強制的に処理が完了するため
    ServerApi.ForceConcurrent = true;
    // Each Done assigns its field as that request resolves. The nursery students are requested
    // only after all eleven have resolved, and the loader is disposed last.
    UniPromise.Promises.AllDone(

      // 取り除いた障害物
      loader.RemovedObstacles().Done(a => this.obstacles = a).AsUnit(),

      // 耕した土地
      loader.TappedLands().Done(a => this.tappedLands = a).AsUnit(),

      // 雑草
      loader.Weeds().Done(a => this.weeds = a).AsUnit(),

      // チューター
      loader.Tutor().Done(a => this.tutorLesson = a).AsUnit(),

      // 学校 - 生徒スタッフたち
      loader.SchoolStudents().Done(a => this.schoolStudents = a).AsUnit(),

      // 工房 - 依頼品
      loader.Orders(this.User).Done(a => this.orders = a).AsUnit(),

      // ショッピングカート情報
      loader.ShoppingCarts().Done(a => this.ShoppingCarts = a).AsUnit(),

      // 大学情報
      loader.Universities().Done(a => this.Universities = a).AsUnit(),

      // 来客情報
      loader.VisitorBundle().Done(a => this.visitorBundle = a).AsUnit(),

      // ビジネス
      loader.Business(this.User, SceneContext.IsHome).Done(b => this.Business = b).AsUnit(),

      // パレード
      loader.ParadeBundle(EvtParade.Current).Done(p => this.User.ParadeBundle = p).AsUnit()
    )
          .Then(_ => loader.NurseryStudents().Done(s => this.students = s).AsUnit())
          .Done(u => ServerApi.ForceConcurrent = false)
          .Done(u => loader.Dispose())
          .AddTo(this);

    // The returned progress is what LoadSceneRoutine adds to the chunked progress and waits on.
    return loader.Progress;
  }

  /// <summary>
  /// Two progress steps: Visit and NeighborShow. The caller waits for both to be incremented.
  /// </summary>
  private IProgressive LoadNeighborData()
  {
    var progress = new CompoundProgress(2, new[] { "Visit", "NeighborShow" });
    // Proposal data is reloaded before the visit request starts.
    AvatarEventChecker.Instance.ReloadProposal();
    // Requires SceneContext.userId to have a value, set by VisitFriend or VisitStranger. The
    // response is wrapped in a NeighborBundle built against the master data.
    Api.NeighborApi.Visit(SceneContext.userId.Value, SceneContext.type, true)
       .Select(data => new Model.NeighborBundle(data, Game.Mst))
       .Done(bundle =>
       {
         // User must be assigned here, before the Then below, because the business and parade
         // loads read this.User.
         this.User = bundle.User;
         this.obstacles = bundle.RemovedObstacles;
         this.tappedLands = bundle.TappedLands;
         this.students = bundle.NurseryFacilityStudents;
         this.visitorBundle = bundle.VisitorBundle;
         this.User.TradeShip = bundle.TradeShip;
         // Visits build a TutorLesson that holds only the tutor from the bundle.
         this.tutorLesson = new TutorLesson()
         {
           tutor = bundle.Tutor
         };
         Debug.Log("visit to " + User.Nickname);
         progress.Increment("Visit");
       })
       .Then(_ => UniPromise.Promises.AllDone(

               // ビジネス
               BusinessModel.LoadOrCreate(this.User, SceneContext.IsHome).Done(b => this.Business = b).AsUnit(),

               // パレード
               ParadeBundleModel.NeighborShow(EvtParade.Current, this.User.Id).Done(p => this.User.ParadeBundle = p).AsUnit()
             )
             .Done(_ => progress.Increment("NeighborShow"))
       )
       .AddTo(this);

    return progress;
  }

  /// <summary>
  /// Tracks one download entry per path. Each cache update reports its progress under its own path
  /// key.
  /// </summary>
  private IProgressive LoadBgmData(UserModel user, List<string> paths)
  {
    var progresses = new DownloadProgresses(paths);

    paths.ForEach(p =>
    {
      SingletonBehaviour<AssetBundleLoader>.Instance.UpdateCache(p, n => progresses.Update(p, n));
    });

    return progresses;
  }

  private void InitializeUI()
  {
    this.IngameUIRoot.Initialize();
  }

  private void InitializeCamera()
  {
    // Home and visits start at different camera positions. Both use zoom 43 in drag mode.
    var startCameraPos = SceneContext.IsHome ? this.startCameraPos : this.startNeighborCameraPos;
    SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera(NormalCamera.Mode.Drag, startCameraPos, 43, true);
  }

  private bool ShouldLoadTutorial()
  {
    // True only while the tutorial is active and the active scene is not the tutorial scene. This
    // keeps the tutorial redirect from looping.
    return SingletonBehaviour<TutorialManager>.Instance.InTutorial &&
           SingletonBehaviour<TutorialManager>.Instance.GetTutorialSceneName() != SceneManager.GetActiveScene().name;
  }

  /// <summary>
  /// Read-only views let other components observe state changes without being able to change the
  /// state.
  /// </summary>
  public IReadOnlyReactiveProperty<SceneState.State> ReactiveState
  {
    get
    {
      return this.state.Current;
    }
  }

  public IReadOnlyReactiveProperty<bool> ReactiveIsNormal
  {
    get
    {
      return this.state.IsNormal;
    }
  }

  // 現在の状態
  private SceneState.State CurrentState
  {
    get
    {
      return this.state.Current.Value;
    }
  }

  /// <summary>
  /// True only in the Normal state. SceneState keeps this in step with Current.
  /// </summary>
  public bool IsNormalState
  {
    get
    {
      return this.state.IsNormal.Value;
    }
  }

  /// <summary>
  /// Runs on every real transition. Normal and LayoutEdit share the same camera and cleanup steps,
  /// and afterwards field events are active at home only in Normal.
  /// </summary>
  private void OnStateChanged(SceneState.State prev, SceneState.State next)
  {
    switch (next)
    {
      // 通常
      case SceneState.State.Normal:
        // カメラが生きていない場合、普通状態になれば生かす
        if (SingletonBehaviour<IngameCamera>.Instance.Camera.enabled == false)
        {
          // Re-enables the camera if something disabled it, then clears the focused object.
          SingletonBehaviour<IngameCamera>.Instance.Camera.enabled = true;
        }

        // 追尾を解除
        this.UnfocusObject();

        // 経路指定されていなければ、通常カメラへ
        if (!SingletonBehaviour<IngameCamera>.Instance.IsAiming)
        {
          // Returns to the drag camera unless the camera is aiming along a path. The second
          // argument is true unless the tooltip UI camera is active.
          SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera(NormalCamera.Mode.Drag,
                                              !SingletonBehaviour<IngameCamera>.Instance.IsToolTipUICamera);
        }

        // UI操作でなければ開けっ放しのUIは全て閉じる
        SingletonBehaviour<UIManager>.Instance.CloseAllUI();

        // 施設選択中にシーンイベントなどでステート変わるので、このステートで施設移動をキャンセル
        if (this.transferUI != null)
        {
          // A scene event can change the state during facility selection, so any facility move
          // still open is cancelled.
          this.transferUI.OnMoveCancel();
        }

        // 商店を閉じる
        this.IngameUIRoot.Shop.Close();
        break;

      // ロード中
      case SceneState.State.Loading:
        break;

      // ファーストニュース
      case SceneState.State.FirstNews:
        // 演出なので完全ロックで操作不可にする
        SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera(NormalCamera.Mode.Fixed, true);
        break;

      // 施設移動・配置
      case SceneState.State.FacilityMove:
        break;

      // ショップ
      case SceneState.State.Shop:
        // Entering the shop resets the camera to drag mode, closes other UIs and cancels any
        // facility move.
        SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera(NormalCamera.Mode.Drag, true);

        // 開いているUIを閉じる
        SingletonBehaviour<UIManager>.Instance.CloseAllUI();

        // 施設選択中のUIがあれば。案内表示かキャンセル表示で二択になっているので、どちらからも移行したいキャンセルの処理を呼んでおく
        // 例：中央画面をショップ表示中に、ドラッグで移動させようとしたらCurrentStateの管理では分からないのでここでキャンセル
        //     drag入口で壊すことも出来るけど、UIがロック中だったり、移動中の施設をキャンセルは、元機能でが処理してくれてるのでこちらで
        if (this.transferUI != null)
        {
          this.transferUI.OnMoveCancel();
        }
        break;

      // UIダイアログ操作
      case SceneState.State.UI:
        // 商店を閉じる
        this.IngameUIRoot.Shop.Close();
        break;

      // イベント
      case SceneState.State.Event:
        break;

      // レイアウト編集
      case SceneState.State.LayoutEdit:
        // カメラが生きていない場合、普通状態になれば生かす
        if (SingletonBehaviour<IngameCamera>.Instance.Camera.enabled == false)
        {
          SingletonBehaviour<IngameCamera>.Instance.Camera.enabled = true;
        }

        // 追尾を解除
        this.UnfocusObject();

        // 経路指定されていなければ、通常カメラへ
        if (!SingletonBehaviour<IngameCamera>.Instance.IsAiming)
        {
          SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera(NormalCamera.Mode.Drag,
                                              !SingletonBehaviour<IngameCamera>.Instance.IsToolTipUICamera);
        }

        // UI操作でなければ開けっ放しのUIは全て閉じる
        SingletonBehaviour<UIManager>.Instance.CloseAllUI();

        // 施設選択中にシーンイベントなどでステート変わるので、このステートで施設移動をキャンセル
        if (this.transferUI != null)
        {
          this.transferUI.OnMoveCancel();
        }

        // 商店を閉じる
        this.IngameUIRoot.Shop.Close();
        break;
    }

    // Field events follow the state only at home. Visits leave them off as LoadSceneRoutine set
    // them.
    if (SceneContext.IsHome)
    {
      if (next == SceneState.State.Normal)
      {
        this.ActivateFieldEvent();
      }
      else
      {
        this.DeactivateFieldEvent();
      }
    }
  }

  /// <summary>
  /// The message notifier is always activated. Obstacles, visitor checks, university checks,
  /// proposal generation and the NPC spouse scheduler resume only outside the tutorial.
  /// </summary>
  private void ActivateFieldEvent()
  {
    SingletonBehaviour<SimpleMessageNotifier>.Instance.Activate();

    if (!SingletonBehaviour<TutorialManager>.Instance.InTutorial)
    {
      // 障害物の再開
      FarmRoot.Obstacle.Active = true;

      // やってきた人チェックの再開
      AvatarEventChecker.Instance.StartInterval();

      // スタッフ大学情報の再開
      var university = FarmRoot.FixedObjects.GetUniversity();
      if (university != null)
      {
        university.CheckActive = true;
      }

      SequenceURLPropose.CheckAndGenerate();

      NpcSpouseScheduler.Activate();
    }
  }

  /// <summary>
  /// Pauses every field event without condition, mirroring ActivateFieldEvent.
  /// </summary>
  private void DeactivateFieldEvent()
  {
    SingletonBehaviour<SimpleMessageNotifier>.Instance.Deactivate();

    // 障害物の休止
    FarmRoot.Obstacle.Active = false;

    // やってきた人チェックの休止
    AvatarEventChecker.Instance.StopInterval();

    // スタッフ大学情報の休止
    var university = FarmRoot.FixedObjects.GetUniversity();
    if (university != null)
    {
      university.CheckActive = false;
    }

    // Deactivated together with the other field events, without a tutorial check.
    NpcSpouseScheduler.Deactivate();
  }

  #region 

  /// <summary>
  /// Must run after the UI root and the managers exist. Layout events are bound only when Layout
  /// exists, which means at home.
  /// </summary>
  private void RegisterStateEvent()
  {
    SingletonBehaviour<SequenceManager>.Instance.onStartGlobal += this.OnEventStart;
    SingletonBehaviour<SequenceManager>.Instance.onFinishGlobal += this.OnEventEnd;
    SingletonBehaviour<UIManager>.Instance.OnUIOpen += this.OnUIOpen;
    SingletonBehaviour<UIManager>.Instance.OnUIClose += this.OnUIClose;

    if (IngameController.Layout != null)
    {
      IngameController.Layout.OnLayoutEditStart += this.OnLayoutEditStart;
      IngameController.Layout.OnLayoutEditEnd += this.OnLayoutEditEnd;
    }

    // The camera's OnDrag is assigned, which replaces any handler already there.
    // UnregisterStateEvent removes it again.
    SingletonBehaviour<IngameCamera>.Instance.OnDrag = this.OnCameraDrag;

    this.IngameUIRoot.Shop.OnOpen += this.OnShopOpened;
    this.IngameUIRoot.Shop.OnClose += this.OnShopClosed;
  }

  private void UnregisterStateEvent()
  {
    SingletonBehaviour<SequenceManager>.Instance.onStartGlobal -= this.OnEventStart;
    SingletonBehaviour<SequenceManager>.Instance.onFinishGlobal -= this.OnEventEnd;
    SingletonBehaviour<UIManager>.Instance.OnUIOpen -= this.OnUIOpen;
    SingletonBehaviour<UIManager>.Instance.OnUIClose -= this.OnUIClose;

    SingletonBehaviour<IngameCamera>.Instance.OnDrag -= this.OnCameraDrag;

    this.IngameUIRoot.Shop.OnOpen -= this.OnShopOpened;
    this.IngameUIRoot.Shop.OnClose -= this.OnShopClosed;
  }

  // イベント開始
  private void OnEventStart()
  {
    // Events take over only from Normal or UI. Shop, facility move and layout edit keep their
    // state while a sequence runs.
    if (this.IsNormalState || this.CurrentState == SceneState.State.UI)
    {
      this.state.Change(SceneState.State.Event);
    }
  }

  // イベント終了
  private void OnEventEnd()
  {
    if (this.CurrentState == SceneState.State.Event)
    {
      // When the event ends, the state returns to UI if any UI is still open, and to Normal
      // otherwise.
      if (SingletonBehaviour<UIManager>.Instance.UICount != 0)
      {
        this.state.Change(SceneState.State.UI);
      }
      else
      {
        this.state.Change(SceneState.State.Normal);
      }
    }
  }

  // ショップを開いた
  private void OnShopOpened()
  {
    // ショップ開いた
    this.state.Change(SceneState.State.Shop);

    // 施設移動中であった場合は、施設移動を終了
    if (transferUI != null)
    {
      // Opening the shop cancels any facility move in progress.
      transferUI.OnMoveCancel();
    }
  }

  private void OnShopClosed()
  {
    // Waits until the shop has actually closed, according to its close type, before recomputing
    // the state.
    this.StartCoroutine(this.WaitStateChange(this.IngameUIRoot.Shop));
  }

  // UIを開いた
  private void OnUIOpen(BaseUI ui)
  {
    // イベントが走っていないフィールドを触れる状態ならUI状態にする
    if (this.IsNormalState || CurrentState == SceneState.State.LayoutEdit)
    {
      // UIs opened from Normal or LayoutEdit switch to the UI state.
      this.state.Change(SceneState.State.UI);
    }
    // ショップから解放されたUIを開いた場合、商店を閉じる
    else if (CurrentState == SceneState.State.Shop)
    {
      // In the Shop state, opening a UI closes the shop if it is open. The state is then
      // recomputed through OnShopClosed.
      if (this.IngameUIRoot.Shop.IsOpen)
      {
        this.IngameUIRoot.Shop.Close();
      }
    }
    // 施設移動中であった場合は、施設移動を終了
    else if (this.CurrentState == SceneState.State.FacilityMove)
    {
      // Opening a UI during a facility move cancels the move and switches to the UI state.
      if (this.transferUI != null)
      {
        this.transferUI.OnMoveCancel();
      }

      this.state.Change(SceneState.State.UI);
    }

    // Iterates over a copy because closing a tooltip changes the navigation list. Other tooltips
    // that allow it are closed, and the new UI is kept.
    foreach (var baseUI in SingletonBehaviour<UIManager>.Instance.RootNavigationController.UIs.ToArray())
    {
      var toolTip = baseUI as ToolTipUI;
      if (toolTip != null && toolTip != ui && toolTip.IsPermittedCloseWhenUIOpen)
      {
        toolTip.Close();
      }
    }

    {
      // ToolTip系UIでUIカメラを向ける
      var toolTipUI = ui as ToolTipUI;
      // A tooltip UI points the camera at itself. Parade avatar talk is suspended while UIs open
      // and resumed in OnUIClose.
      if (toolTipUI != null)
      {
        SingletonBehaviour<IngameCamera>.Instance.ToToolTipUICamera(toolTipUI);
      }

      // 売り子
      if (AvatarManager.ParadeAvatars != null)
        AvatarManager.ParadeAvatars.SuspendTalkControllers();
    }
  }

  private void OnUIClose(BaseUI ui)
  {
    // Only the last UI closing in the UI state triggers a state recompute, after that UI has
    // finished closing.
    if (this.CurrentState == SceneState.State.UI && SingletonBehaviour<UIManager>.Instance.UICount == 0)
    {
      this.StartCoroutine(this.WaitStateChange(ui));
    }

    if (AvatarManager.ParadeAvatars != null)
      AvatarManager.ParadeAvatars.ResumeTalkControllers();
  }

  // レイアウト編集開始
  private void OnLayoutEditStart(LayoutModel layout)
  {
    // Entering layout editing switches the state at once. Leaving it recomputes the state after
    // one frame.
    this.state.Change(SceneState.State.LayoutEdit);
  }

  // レイアウト編集終了
  private void OnLayoutEditEnd(LayoutModel layout)
  {
    this.StartCoroutine(this.WaitStateChange(null));
  }

  // カメラドラッグ
  private void OnCameraDrag()
  {
    // Dragging the field while in the UI state returns to LayoutEdit when a layout is being
    // edited, and to Normal otherwise. Normal then closes all UIs.
    if (this.CurrentState == SceneState.State.UI)
    {
      // Reads the static Layout without a null check.
      if (IngameController.Layout.EditTarget != null)
      {
        this.state.Change(SceneState.State.LayoutEdit);
      }
      else
      {
        this.state.Change(SceneState.State.Normal);
      }
    }
  }

  // 施設移動・配置開始
  private void OnStartFacilityTransfer()
  {
    // The move state is entered only from Normal or LayoutEdit. Other states stay unchanged.
    if (this.IsNormalState || CurrentState == SceneState.State.LayoutEdit)
    {
      this.state.Change(SceneState.State.FacilityMove);
    }
  }

  // 施設移動・配置の終了
  private void OnEndFacilityTransfer()
  {
    // Cleared first, so later state handlers no longer cancel a UI that is already disappearing.
    this.transferUI = null;

    // The state is recomputed only if it is still FacilityMove. A state already changed by a UI or
    // event is left alone.
    if (this.CurrentState == SceneState.State.FacilityMove)
    {
      this.StartCoroutine(this.WaitStateChange(null));
    }
  }

  /// <summary>
  /// Optionally waits for a UI to close, then waits until the end of the frame. Unless loading, it
  /// picks the next state in priority order: Event, UI, LayoutEdit, Normal. Example: a sequence
  /// running while a UI is open gives Event.
  /// </summary>
  IEnumerator WaitStateChange(BaseUI ui)
  {
    // 指定のUIが閉じられるのを待つ
    if (ui != null)
    {
      // The wait depends on how the UI closes: destroyed, deactivated, or not at all.
      switch (ui.closeAction)
      {
        // 表示を終了しquitさせたら遷移する用のUIは、UIManager側でsetActive(false)を実行するので
        // gameObject付きで生存していることを確認
        // ※マスタ取得でも同じ事が言えるので、if文の中で切り替えの必要がある為ここでは汎用化しない
        case BaseUI.CloseType.Destroy:
        {
          // For CloseType.Destroy the wait uses Unity's overloaded null check, so it ends once the UI
          // object is destroyed.
          while (ui != null)
          {
            yield return null;
          }

          break;
        }

        case BaseUI.CloseType.Disable:
        {
          // For CloseType.Disable the UI stays alive and is only deactivated, so the wait
          // watches activeSelf instead.
          while (ui.gameObject.activeSelf)
          {
            yield return null;
          }

          break;
        }

        // UIs that report no close type are not waited for.
        case BaseUI.CloseType.None:
          break;
      }
    }

    // 1フレーム送る
    // NOTE: 他の処理のおまけ（栽培イベントなど）が当たり判定を有効にするまでを待つ
    // NOTE: 特にシーンのBeforeScene以降〜FirstNews演出までは、当たり判定が取れないので操作できないように注意が必要
    yield return new WaitForEndOfFrame();

    // ロード中は処理しない
    if (this.CurrentState == SceneState.State.Loading)
    {
      // A scene move that happened during the wait set Loading, so the state is left unchanged.
      yield break;
    }

    // 移行先のステートを探す
    if (SingletonBehaviour<SequenceManager>.Instance.IsStarted)
    {
      this.state.Change(SceneState.State.Event);
    }
    else if (SingletonBehaviour<UIManager>.Instance.UICount != 0)
    {
      this.state.Change(SceneState.State.UI);
    }
    else if (IngameController.Layout != null && IngameController.Layout.EditTarget != null)
    {
      this.state.Change(SceneState.State.LayoutEdit);
    }
    else
    {
      this.state.Change(SceneState.State.Normal);
    }
  }

  #endregion

  #region

  // 操作対象オブジェクト
  private FieldObject FocusedObject { get; set; }

  // 対象オブジェクトを設定する
  private void FocusObject(FieldObject fo)
  {
    // Focus is a plain reference. Long-press charging compares it with the selection under the
    // finger.
    FocusedObject = fo;
  }

  // 対象オブジェクトを破棄
  private void UnfocusObject()
  {
    this.FocusedObject = null;
  }

  /// <summary>
  /// Collects the tapped field objects, then acts by state. Normal and LayoutEdit walk the avatar
  /// and tap the objects, FacilityMove and Shop may cancel a move, UI closes all UIs, and other
  /// states ignore the tap.
  /// </summary>
  private void OnTap(TapGesture gesture)
  {
    // 手前にあるオブジェクトを抜き取る
    List<FieldObject> candidates = null;
    if (gesture.Selection != null)
    {
      // Takes every FieldObject component on the selected GameObject. The first one is treated as
      // the frontmost.
      candidates = new List<FieldObject>(gesture.Selection.GetComponents<FieldObject>());
    }

    if (candidates != null && candidates.Count > 0)
    {
      this.FocusObject(candidates[0]); // 最前面と仮定
    }
    else
    {
      // An empty list is normalised to null, so the code below only needs to test for null.
      candidates = null;
      this.UnfocusObject();
    }

    // Convert the position to world point from screen point.
    var pos = SingletonBehaviour<IngameCamera>.Instance.Camera.ScreenToWorldPoint(gesture.Position);

    // The world position is computed before the state checks and is used for both the walk target
    // and the tile lookups.
    if (this.IsNormalState || this.CurrentState == SceneState.State.LayoutEdit)
    {
      if (this.IsWalkable(candidates, pos))
      {
        var avatar = SingletonBehaviour<FarmRoot>.Instance.CommandableAvatar;
        // Only a commandable avatar that can move freely walks. It then becomes the focused object
        // instead of the tapped object.
        if (avatar != null && avatar.CanMoveFreely())
        {
          avatar.GoToTarget(pos);
          FocusObject(avatar);
        }
      }

      if (candidates != null)
      {
        // オブジェクトに対してのタップ
        this.OnFieldObjectTap(candidates, pos);
      }
    }
    else if (CurrentState == SceneState.State.FacilityMove)
    {
      // A FacilityMove state without a transfer UI is logged and the tap is dropped.
      if (transferUI == null)
      {
        Debug.LogError("Error: transferUI is null.");
        return;
      }

      // Tapping the facility being moved does nothing here. Tapping another object cancels the
      // move and taps that object, and tapping empty ground only cancels.
      if (candidates != null)
      {
        // 移動中以外の施設をタップ中の場合は中止
        if (!candidates.Contains(transferUI.Facility))
        {
          transferUI.OnMoveCancel();

          // オブジェクトに対してのタップ
          this.OnFieldObjectTap(candidates, pos);
        }
      }
      else
      {
        this.transferUI.OnMoveCancel();
      }
    }
    else if (this.CurrentState == SceneState.State.Shop)
    {
      // While the shop is busy with a placement, taps only cancel moves. When the shop is idle, a
      // tap closes the shop and taps any objects hit.
      if (this.IngameUIRoot.Shop.CurrentStatus != Shop.Status.Normal)
      {
        if (transferUI == null)
        {
          return;
        }

        if (candidates != null)
        {
          if (!candidates.Contains(transferUI.Facility))
          {
            transferUI.OnMoveCancel();
          }
        }
        else
        {
          this.transferUI.OnMoveCancel();
        }
      }
      else if (candidates != null)
      {
        // ショップを閉じる
        this.IngameUIRoot.Shop.Close();

        // オブジェクトに対してのタップ
        this.OnFieldObjectTap(candidates, pos);
      }
      else
      {
        // ショップを閉じる
        this.IngameUIRoot.Shop.Close();
      }
    }
    else if (this.CurrentState == SceneState.State.UI)
    {
      // In the UI state every tap closes all UIs. A tap that hit objects is then passed on to
      // them.
      if (candidates != null)
      {
        // 触れたオブジェクトがあった場合、全UIを閉じる
        SingletonBehaviour<UIManager>.Instance.CloseAllUI();

        // オブジェクトに対してのタップ
        this.OnFieldObjectTap(candidates, pos);
      }
      else
      {
        // 触れたオブジェクトがない場合も、全UIを閉じる

        SingletonBehaviour<UIManager>.Instance.CloseAllUI();
      }
    }
  }

  /// <summary>
  /// Returns false on tiles the parade blocks, and when any tapped object is something other than
  /// the facility on that tile. Otherwise the facility's own walkability wins, and then the tile
  /// attribute decides.
  /// </summary>
  private bool IsWalkable(List<FieldObject> fObjs, Vector3 pos)
  {
    // The world point is converted to tile UV, which all the checks below use.
    var uv = FarmRoot.Territory.Tiles.WorldToUV(pos);

    if (ParadeManager.Instance != null && !ParadeManager.Instance.CanStandTile(uv))
    {
      return false;
    }

    var attribute = FarmRoot.Territory.GetAttribute(uv);
    var facility = attribute == null ? null : attribute.Facility;

    // Null entries are skipped. A single tapped object different from the tile's facility, such as
    // a second facility stacked on top, makes the tile unwalkable.
    if (fObjs != null)
    {
      foreach (var fo in fObjs)
      {
        if (fo == null) continue;

        // 二段持ちの施設を回避
        if (fo != facility) return false;
      }
    }

    // Example: a tap on a plain tile with no facility and no objects falls through to
    // attribute.IsMovable. A tile with no attribute is not walkable.
    if (facility != null && facility.IsWalkable(uv)) return true;
    if (attribute == null) return false;
    return attribute.IsMovable;
  }

  private void OnFieldObjectTap(List<FieldObject> candidates, Vector3 tapPos)
  {
    // One-touch layout editing puts back every putbackable object. The rest go through the normal
    // tap flow, and each rejected facility shows a not-putbackable message at its ground point.
    if (IngameController.Layout.EditTarget != null && IngameController.Layout.EditOneTouch)
    {
      var putbackables = candidates.Where(o => o.IsPutbackable()).ToList();
      var rejects = candidates.Except(putbackables).ToList();
      this.OnOneTouchFlow(putbackables);
      this.OnNormalTapFlow(rejects, tapPos);

      foreach (var r in rejects)
      {
        if (r is FacilityBase)
        {
          var massage = Localization.Get("LayoutOneTouchPutback.NotPutbackable.Message");
          SingletonBehaviour<PopupMessageNotifier>.Instance.NoticeMessage(massage, r.GroundPoint);
        }
      }
    }
    else
    {
      this.OnNormalTapFlow(candidates, tapPos);
    }
  }

  /// <summary>
  /// Puts back each object through the layout manager, passing true to each call.
  /// </summary>
  private void OnOneTouchFlow(List<FieldObject> putbackables)
  {
    putbackables.ForEach(o => IngameController.Layout.Putback(o, true));
  }

  /// <summary>
  /// Plays tap animations on everything except avatars and, outside layout editing, walkable tile
  /// objects. It then calls OnTap on every candidate, filtered by type during layout editing.
  /// </summary>
  private void OnNormalTapFlow(List<FieldObject> candidates, Vector3 tapPos)
  {
    //単純タップでアバター移動をしたい場合は、ここでアバターを排除する
    var rejects = candidates.FindAll(obj => obj is FieldAvatarBase);
    if (IngameController.Layout.EditTarget == null)
    {
      var uv = FarmRoot.Territory.Tiles.WorldToUV(tapPos);
      // Outside layout editing, tile objects that are walkable at the tapped tile get no
      // animation, because the tap may have moved the avatar instead.
      rejects.AddRange(candidates.Where(o => (o is TileObject) && (o as TileObject).IsWalkable(uv)));
    }

    // Candidates are compared with the excluded objects by GameObject, so another component on an
    // excluded object also gets no animation.
    candidates
      .Where(obj => !rejects.Exists(c => c.gameObject == obj.gameObject))
      .ToList()
      .ForEach(obj => obj.PlayTapAnimation());

    // イベント中でないTapObjectにactionを起こさせる（機能を通じて再統一ポイント）
    var actions = new List<FieldObject>(candidates);

    // レイアウトモードの間は障害物・雑草以外のアクションをしない
    if (IngameController.Layout.EditTarget != null)
    {
      // During layout editing only obstacles, weeds and untapped land blocks act. GetType compares
      // exact types, so subclasses of these are filtered out.
      var filter = new List<System.Type>()
      {
        typeof(ObstacleObject),
        typeof(WeedObject),
        typeof(UntappedLandBlock),
      };

      actions.RemoveAll(obj => !filter.Contains(obj.GetType()));
    }

    // Every remaining candidate, avatars included outside layout editing, receives OnTap together
    // with the home flag.
    actions.ForEach(obj => obj.OnTap(SceneContext.IsHome));
  }

  #endregion

  /// <summary>
  /// Holds the current state and the is-normal flag as reactive properties, and notifies a single
  /// callback with the previous and next state.
  /// </summary>
  public class SceneState
  {
    public enum State
    {
      Loading = 0, // ロード中
      FirstNews = 1, // ファーストニュース
      Normal = 2, // 通常
      FacilityMove = 3, // 施設移動
      Shop = 4, // ショップ
      UI = 5, // UI
      Event = 6, // イベント中
      LayoutEdit = 7, // レイアウト編集中
    }

    // 状態変更
    public Action<State, State> OnStateChanged;
    /// <summary>
    /// The initial value is default(State), which is Loading.
    /// </summary>
    private ReactiveProperty<State> current = new ReactiveProperty<State>();
    private ReactiveProperty<bool> isNormal = new ReactiveProperty<bool>();

    public IReadOnlyReactiveProperty<State> Current
    {
      get
      {
        return this.current;
      }
    }

    public IReadOnlyReactiveProperty<bool> IsNormal
    {
      get
      {
        return this.isNormal;
      }
    }

    // 遷移
    public void Change(State next)
    {
      // Changing to the current state is a no-op, so the callback never sees a transition from a
      // state to itself.
      if (this.Current.Value != next)
      {
        var prev = this.current.Value;
        this.current.Value = next;
        // Both properties are updated before the callback runs, so handlers that read
        // IsNormalState or CurrentState already see the new state.
        this.isNormal.Value = (next == State.Normal);

        if (this.OnStateChanged != null)
          this.OnStateChanged(prev, next);
      }
    }
  }
}
