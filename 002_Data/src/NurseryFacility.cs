/*
 * Runs a nursery building on the farm: child avatars enrolled as students, an NPC maid standing
 * beside it, an optional tutor NPC on a countdown, and report objects that are placed at
 * production points and collected by tapping. Initialize or SwitchFacility load the state into
 * three shared lists: students (the enrollment models), nurseryReports (pending report models) and
 * reports (the spawned report objects). The restore, move and layout-edit overrides rebuild or
 * tear down the avatars and the board from that state. Tapping the maid opens the tutor windows,
 * and AssignTutor then starts the tutor timer. When the timer finishes or the tutor is sent back,
 * ReturnTutor waits for tutor.Leave, tells each child that the tutor has gone, and places any
 * reports the tutor returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZaldeTia;
using UniRx;
using UnityEngine;

public class NurseryFacility : RankUpFacilityBase
{
    /// <summary>
    /// Turned on and given its callbacks in InitializePraiseBoard; turned off during layout edit
    /// and while the building moves without an edit target.
    /// </summary>
    [SerializeField] NurseryPraiseBoard praiseBoard;
    /// <summary>
    /// Supplies the empty production points that report objects are parented to; Start, MoveStart
    /// and MoveEnd skip it when it is unassigned.
    /// </summary>
    [SerializeField] ProductPosition     productPosition;

    /// <summary>
    /// Current tutor, or null when none; set by Initialize, SwitchFacility and AssignTutor, and
    /// cleared by ReturnTutor right after Leave is requested.
    /// </summary>
    TutorModel                 tutor;
    /// <summary>
    /// Copied from tutorLesson.freeFlg, and published to TutorModel.CanCalledFreeTutor; CallTutor
    /// forces it to false whenever a tutor is present.
    /// </summary>
    bool                       firstFreeTutor;
    AvatarControl              npcMaidAvatar;
    AvatarControl              tutorControl;
    /// <summary>
    /// Countdown from tutor.createdAt to tutor.completeAt; when it completes it calls ReturnTutor.
    /// </summary>
    RemainingCounter           tutorCounter;
    Path2D                     tutorMovingPath;
    /// <summary>
    /// Enrollment models that are persisted; each one is linked to an avatar through a NurseryChild
    /// component.
    /// </summary>
    List<NurseryFacilityStudentModel> students = new List<NurseryFacilityStudentModel>();
    /// <summary>
    /// Report models that are still waiting to be collected; CollectReport removes each model
    /// alongside its object in reports.
    /// </summary>
    List<NurseryReportModel>         nurseryReports = new List<NurseryReportModel>();
    /// <summary>
    /// Spawned report objects; PutReport keeps at most one per model, so index 0 is simply the
    /// oldest one still waiting.
    /// </summary>
    List<NurseryReport>              reports = new List<NurseryReport>();
    AvatarSelectWindow         avatarSelectWindow;
    TutorSelectWindow          tutorSelectWindow;
    TutorReturnWindow          tutorReturnWindow;
    /// <summary>
    /// Only ever set to true by UpdateEffectPraiseBoard, and InitializePraiseBoard replays the
    /// effect from it.
    /// </summary>
    bool                       isBoardEffect;
    bool                       praiseWindowActive;

    /// <summary>
    /// Offset from the facility's world position to the spot where the maid stands; it is used by
    /// MaidPos.
    /// </summary>
    static readonly Vector3 MaidLocalPos = new Vector3(-200f, -120f, -100f);

    public AvatarControl MaidAvatar { get { return npcMaidAvatar; } }
    bool ExistsTutorReport { get { return reports.Count > 0; } }
    /// <summary>
    /// Checks the tutor avatar, not the tutor model: ReturnTutor nulls tutor at once but clears
    /// tutorControl only inside the Leave callback, so this can stay true until that callback runs.
    /// </summary>
    public bool ExistTutor { get { return tutorControl != null; } }
    /// <summary>
    /// Counts linked avatars against capacity, e.g. capacity 3 with 3 controls is full.
    /// </summary>
    public bool IsFull { get { return avatarControls.Count >= this.Model.Capacity; } }

    bool IsMaidTutorialDone{
        get {
            return Game.User.IsDoneSupplementalTutorial(SupplementalTutorialModel.Categories.MaidAppeared);
        }
    }

    public Vector3 MaidPos { get { return this.gameObject.transform.position + MaidLocalPos;} }

    /// <summary>
    /// Built once from the junction to the farm entrance on first access and cached afterwards.
    /// </summary>
    public Path2D TutorMovingPath
    {
        get {
            if (tutorMovingPath == null)
            {
                tutorMovingPath = new Path2D(FarmRoot.FixedObjects.Junction,
                                             FarmRoot.FixedObjects.FarmEntrance);
            }
            return tutorMovingPath;
        }
    }
    public override void Start()
    {
        base.Start();

        if (productPosition != null)
        {
            productPosition.ShowProduction(IsFront);
        }
    }

    /// <summary>
    /// Stores the students list by reference. A null tutorLesson leaves the existing tutor and
    /// reports in place, and a null report list becomes an empty list so that RestoreSlots can read
    /// Count.
    /// </summary>
    public void Initialize(List<NurseryFacilityStudentModel> students, TutorLesson tutorLesson)
    {
        this.students = students;

        if (tutorLesson != null)
        {
            tutor = tutorLesson.tutor;
            nurseryReports = tutorLesson.nurseryReports ?? new List<NurseryReportModel>();
            firstFreeTutor = tutorLesson.freeFlg;
        }

        InitializePraiseBoard();
    }

    /// <summary>
    /// Called from several paths, so it assigns the callbacks again each time; the effect is
    /// reapplied only if it was enabled earlier and no praise window is open.
    /// </summary>
    void InitializePraiseBoard()
    {
        praiseBoard.gameObject.SetActive(true);
        praiseBoard.Initialize();
        praiseBoard.onClicked = () => { praiseWindowActive = true; };
        praiseBoard.onWindowDisappeared = () => { praiseWindowActive = false; };

        if (isBoardEffect && !praiseWindowActive)
        {
            praiseBoard.UpdateEffect();
        }
    }

    protected override void RestoreSlots()
    {
        if (nurseryReports.Count <= 0) return;

        RestoreReports();
    }

    /// <summary>
    /// Away from home the maid appears only above a rank gate, and at home only after the maid
    /// tutorial. CallTutor places an existing tutor immediately and does nothing without one.
    /// Because CallTutor clears firstFreeTutor, the free flag published here is false whenever a
    /// tutor is present.
    /// </summary>
    protected override void RestoreWorking()
    {
        if(!SceneContext.IsHome)
        {
            CallNeighborMaidAvatar();
        }
        else if (IsMaidTutorialDone)
        {
            CallMaidAvatar(true);
        }
        CallTutor(true);
        TutorModel.CanCalledFreeTutor = firstFreeTutor;

        if (students != null)
        {
            RestoreStudents();
        }

        InitializePraiseBoard();
    }

    /// <summary>
    /// Destroys the maid and tutor avatars and stops the timer, but keeps the tutor model so that
    /// RestoreWorking or MoveEnd can call them back later.
    /// </summary>
    protected override void RestoreLayoutEdit()
    {
        if (npcMaidAvatar != null)
        {
            AvatarManager.NpcAvatars.DestroyControl(DummyType.Maid);
            npcMaidAvatar = null;
        }

        if (tutorControl != null)
        {
            AvatarManager.NpcAvatars.DestroyControl(tutor.NPCAvatar);
            tutorControl = null;
        }

        if (tutorCounter != null)
        {
            RemainingTimeExecuter.StopTimer(tutorCounter);
            tutorCounter = null;
        }

        // Disable PraiseBoard in edit mode
        // Because PraiseBoard has Draggable when in edit mod
        praiseBoard.gameObject.SetActive(false);
    }

    /// <summary>
    /// Takes over the state of a previous nursery instance; if the previous facility is any other
    /// type, nothing happens. Students are copied into this list, while the reports list itself is
    /// shared with the previous instance.
    /// </summary>
    public override void SwitchFacility(RankUpFacilityBase before)
    {
        NurseryFacility bakeryFacility = before as NurseryFacility;
        if (bakeryFacility == null)
        return;

        students.Clear();
        students.AddRange(bakeryFacility.students);

        tutor = bakeryFacility.tutor;
        nurseryReports = bakeryFacility.nurseryReports ?? new List<NurseryReportModel>();
        firstFreeTutor = bakeryFacility.firstFreeTutor;

        npcMaidAvatar = bakeryFacility.npcMaidAvatar;
        tutorControl = bakeryFacility.tutorControl;
        tutorCounter = bakeryFacility.tutorCounter;
        reports = bakeryFacility.reports;

        // Moves every existing report object onto one of this facility's empty production points.
        foreach (var report in bakeryFacility.reports)
        {
            Util.Reparent(productPosition.GetEmptyProductionPoint(), report.Product.gameObject);
            AddChild(report.Product);
        }

        // Copied first because UnlinkAvatar removes controls from the previous facility's list
        // while this loop runs.
        var controls = new List<AvatarControl>(bakeryFacility.AvatarControls);
        foreach (var control in controls)
        {
            // The student is read before unlinking because UnlinkAvatar destroys the NurseryChild
            // component.
            var child = control.GetComponent<NurseryChild>();
            var student = child != null ? child.Model : null;

            bakeryFacility.UnlinkAvatar(control, false, 0f);
            var linked = LinkAvatar(control.ModelData, true, null, 0f);

            if (student != null && linked != null)
            {
                ApplyNurseryChild(linked, student);
            }
        }

        // Creates the maid and tutor avatars again at this facility's positions rather than
        // keeping them where they were.
        if (npcMaidAvatar != null)
        {
            CallMaidAvatar(true);
        }

        if (tutorControl != null)
        {
            CallTutor(true);
        }

        InitializePraiseBoard();

        return;
    }

    /// <summary>
    /// Searches the unworkable avatars before all the others; students that fail VerifyModel or
    /// have no avatar are skipped without being removed from the list.
    /// </summary>
    void RestoreStudents()
    {
        foreach (var student in students)
        {
            if (!VerifyModel(student))
            {
                continue;
            }

            AvatarModel model = SingletonBehaviour<AvatarManager>.Instance.FindModelByIDFromUnworkable(student.avatarId);
            if(model == null) model = SingletonBehaviour<AvatarManager>.Instance.FindModelByID(student.avatarId);
            if(model == null)
            {
                Debug.LogWarning("avatar not found.");
                continue;
            }
            AvatarControl control = LinkAvatar(model, true, null, 0f);

            ApplyNurseryChild(control, student);
        }

    }

    /// <summary>
    /// Picks a random point in the walk area, given the objects of the avatars already here, then
    /// converts it from local space to world space.
    /// </summary>
    public override TileObject.RestoreAvatarParameter GetRestoreAvatarParameter(AvatarControl control)
    {
        FreeWalkArea walkArea = this.GetComponent<FreeWalkArea>();
        if (walkArea != null)
        {
            Vector2 position = walkArea.GetRandomTargetPos
            (
                AvatarControls.ConvertAll(a => a.gameObject),
                transform
            );

            position = transform.TransformPoint(position);
            return new TileObject.RestoreAvatarParameter(position, 1f);
        }
        else
        {
            return base.GetRestoreAvatarParameter(control);
        }
    }

    /// <summary>
    /// Rejects a null model or a missing facilityId. A student whose return time has already passed
    /// is dropped only when no tutor is present; with a tutor it is kept.
    /// </summary>
    bool VerifyModel(NurseryFacilityStudentModel student)
    {
        if (student == null)
        {
            return false;
        }

        if (student.facilityId == null)
        {
            return false;
        }

        if (!ExistTutor && student.returnAt < GameTime.Now)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Idempotent: a model that is already linked returns its existing control. Otherwise the
    /// avatar appears, is bound to this tile, and its model is marked as assigned to Work.
    /// </summary>
    protected override AvatarControl LinkAvatar(AvatarModel avatarModel, bool restore, string overrideAnime, float delaySeconds)
    {
        if (avatarModel == null) return null;

        var found = AvatarControls.Find(c => c.ModelData == avatarModel);
        if (found != null)
        {
            return found;
        }

        AvatarControl control;
        control = AppearAvatarControl(avatarModel, overrideAnime, restore, delaySeconds);
        control.TileObject = this;
        control.Assign(false);
        avatarModel.Assign(AvatarModel.AssignType.Work, false);

        return control;
    }

    /// <summary>
    /// The NurseryChild is removed even when this facility does not own the control; every other
    /// step runs only for controls in avatarControls.
    /// </summary>
    public override void UnlinkAvatar(AvatarControl control, bool immediate, float delaySeconds)
    {
        var child = control.GetComponent<NurseryChild>();
        if (child != null)
        {
            UnityEngine.Object.Destroy(child);
        }

        if (!avatarControls.Contains(control)) return;

        control.Unassign();
        control.ModelData.Unassign();    // ModelData に紐づいているので Control.Visible では設定しない
        control.TileObject = null;
        control.CleaningTransform();
        control.ResetAnimator();

        UpdateAvatarWorkHistory(control.ModelData);

        LeaveAvatar(control, immediate, delaySeconds);

        avatarControls.Remove(control);
    }

    protected override bool HasStyleOfMannerism()
    {
        return false;
    }

    /// <summary>
    /// At home, a waiting report is collected first, before the capacity notice or the enrollment
    /// menu; base.OnTap runs on every tap, at home or away.
    /// </summary>
    public override void OnTap(bool isHome)
    {
        if(isHome)
        {
            if (ExistsTutorReport)
            {
                reports[0].CollectReport();
            }
            else if (IsFull)
            {
                NoticeFieldMessage(Localization.Format("NurseryFacility.Notice.CapacityFull"));
            }
            else
            {
                OpenAvatarMenu();
            }
        }
        base.OnTap(isHome);
    }

    /// <summary>
    /// Hides the NPCs and the products while the building is moved; the board is hidden only when
    /// there is no layout edit target.
    /// </summary>
    public override void MoveStart()
    {
        base.MoveStart();

        if (npcMaidAvatar != null)
        {
            npcMaidAvatar.gameObject.SetActive(false);
        }

        if(ExistTutor)
        {
            tutorControl.gameObject.SetActive(false);
        }

        if (productPosition != null)
        {
            productPosition.HideProduction();
        }

        if(IngameController.Layout.EditTarget == null)
        {
            praiseBoard.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Calls the maid and tutor again at the new position, then reapplies nursery state to each
    /// linked child.
    /// </summary>
    public override void MoveEnd()
    {
        base.MoveEnd();

        if (npcMaidAvatar != null)
        {
            npcMaidAvatar.gameObject.SetActive(true);
            CallMaidAvatar(true);
        }

        if(ExistTutor)
        {
            tutorControl.gameObject.SetActive(true);
            CallTutor(true);
        }

        if (productPosition != null)
        {
            productPosition.ShowProduction(IsFront);
        }

        if(IngameController.Layout.EditTarget == null)
        {
            InitializePraiseBoard();
        }

        foreach(var control in avatarControls)
        {
            var child = control.GetComponent<NurseryChild>();
            if (child == null) continue;

            control.SetNurseryState(child.Model);
        }
    }

    /// <summary>
    /// With no eligible avatar, a notice is shown and the tap sound is cleared. Otherwise the
    /// window opens inside the tutorial insert callback, and the null check stops a second window
    /// from opening.
    /// </summary>
    void OpenAvatarMenu()
    {
        List<AvatarModel> avatars = SingletonBehaviour<AvatarManager>.Instance
                                                                     .Collection
                                                                     .Where(a => IsAvailableAvatar(a))
                                                                     .ToList();
        if (avatars.Count <= 0)
        {
            NoticeFieldMessage(Localization.Get("NurseryFacility.Notice.NotExistAtMyHouse"));
            facilityTapSE = string.Empty;
        }
        else
        {
            if (avatarSelectWindow == null)
            {
                // Counts the free slots before the callback runs, e.g. capacity 5 with 2 linked
                // avatars allows 3 to be chosen.
                int canSelectCount = this.Model.Capacity - AvatarControls.Count;
                SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.ActivateNursery,
                                                                    () =>
                                                                    {
                    avatars.Sort(ChildSortMethod);
                    avatarSelectWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarSelectWindow>("AvatarSelectWindow", null);
                    avatarSelectWindow.ReceiveSettings(MstData.Name, DisplayNumType.None, avatars, MstData, canSelectCount);
                    avatarSelectWindow.SetMaxAvatar(this.Model.Capacity);
                    avatarSelectWindow.onDecide = OnAvatarSelectDialogDecide;
                },
                true);
            }
        }
    }

    /// <summary>
    /// Eligible avatars are not yet linked here, have a non-zero personality, are not adult and are
    /// not busy.
    /// </summary>
    bool IsAvailableAvatar(AvatarModel avatar)
    {
        // 既に登録されている者はダメ
        if (avatarControls.Exists(a => a.Id == avatar.id))
        {
            return false;
        }

        // 性格が無ければダメ
        if (avatar.ability.personality == 0)
        {
            return false;
        }

        // 成人していればダメ
        if (avatar.IsAdult)
        {
            return false;
        }

        // 作業中はダメ
        if (avatar.IsBusy)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Sorts by Age from oldest to youngest: lhs 3 and rhs 5 gives a diff of 2 and a result of 1,
    /// so rhs comes first. It returns the sign rather than casting, so a fractional difference such
    /// as 0.4 is not truncated to 0.
    /// </summary>
    int ChildSortMethod(AvatarModel lhs, AvatarModel rhs)
    {
        float diff = rhs.Age - lhs.Age;
        if (diff > 0f)
        {
            return 1;
        }
        else if (diff < 0f)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Staggers each appearance by 2 seconds per position, e.g. the third choice appears after 4
    /// seconds.
    /// </summary>
    void OnAvatarSelectDialogDecide(List<AvatarModel> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            var model = list[i];
            PlayNursery(model, i * 2f);
        }
    }

    /// <summary>
    /// The avatar is linked at once, before student.Play finishes; the student is added to the
    /// list, and its NurseryChild set up, only in Play's Done callbacks.
    /// </summary>
    void PlayNursery(AvatarModel avatar, float delaySeconds)
    {
        var control = LinkAvatar(avatar, false, null, delaySeconds);
        var student = new NurseryFacilityStudentModel();

        student.Play(avatar)
               .Done(_ =>
                     {
            students.Add(student);
        })
               .Done(_ => ApplyNurseryChild(control, student));
    }

    /// <summary>
    /// Callback from NurseryChild: drops the student, unlinks the avatar, then places the report it
    /// brought, if any.
    /// </summary>
    void OnReturnHome(AvatarControl control, NurseryReportModel nurseryReport)
    {
        var child = control.GetComponent<NurseryChild>();
        if (child != null)
        {
            students.Remove(child.Model);
        }
        UnlinkAvatar(control, false, 0);

        if (nurseryReport != null)
        {
            PutReport(nurseryReport);
        }
    }

    /// <summary>
    /// Reuses an existing NurseryChild or adds one, then connects it to this facility.
    /// </summary>
    void ApplyNurseryChild(AvatarControl control, NurseryFacilityStudentModel student)
    {
        var child = control.gameObject.GetComponent<NurseryChild>();
        if (child == null)
        {
            child = control.gameObject.AddComponent<NurseryChild>();
        }

        child.Initialize(control, student, this);
        child.onReturnHome = OnReturnHome;
    }

    /// <summary>
    /// Three modes: isPut places the maid at MaidPos at once with no tile; targetUV makes her walk
    /// from the farm entrance to that grid tile; otherwise she walks to this facility in MaidWalk
    /// status and drops the tile when she arrives. Each mode sets OnMaidTap as the tap handler.
    /// </summary>
    public void CallMaidAvatar(bool isPut, GridUV? targetUV = null, Action onTargetArrived = null)
    {
        if (isPut)
        {
            npcMaidAvatar = AvatarManager.NpcAvatars.CallAvatar(DummyType.Maid, MaidPos, true);
            npcMaidAvatar.TileObject = null;
            npcMaidAvatar.SetDirection(true, npcMaidAvatar.IsLeft);
        }
        else if (targetUV != null)
        {
            npcMaidAvatar = AvatarManager.NpcAvatars.CallAvatar(DummyType.Maid, FarmRoot.Territory.Tiles.UVToWorld(targetUV.Value), false, FarmRoot.FixedObjects.FarmEntrance);
            npcMaidAvatar.onArrivedTarget = c =>
                                            {
                c.SetDirection(true, c.IsLeft);
                if (onTargetArrived != null)
                {
                    onTargetArrived();
                }
            };
        }
        else
        {
            npcMaidAvatar = AvatarManager.NpcAvatars.CallAvatar(DummyType.Maid, this, false);
            npcMaidAvatar.SetComStatus(ComStatus.MaidWalk);
            npcMaidAvatar.onArrivedTarget = c =>
                                            {
                c.SetDirection(true, c.IsLeft);
                c.TileObject = null;
                if (onTargetArrived != null)
                {
                    onTargetArrived();
                }
            };
        }

        npcMaidAvatar.extraTapTrigger = OnMaidTap;
    }

    /// <summary>
    /// 里の園用アバター登場判定
    /// </summary>
    private void CallNeighborMaidAvatar()
    {
        // Below the rank limit no maid appears; this path sets no tap handler, so tapping this
        // maid opens no tutor window.
        int userRank = IngameController.Instance.User.Rank.Level;
        int rankLimit = SupplementalTutorialModel.SHOW_MAID_APPEARED_RANK;
        if(userRank < rankLimit)
        {
            return;
        }

        npcMaidAvatar = AvatarManager.NpcAvatars.CallAvatar(DummyType.Maid, MaidPos, true);
        npcMaidAvatar.SetDirection(true, npcMaidAvatar.IsLeft);
    }

    /// <summary>
    /// Only one tutor window at a time: the return window when a tutor is present, otherwise the
    /// select window.
    /// </summary>
    void OnMaidTap(bool isHome, AvatarControl control)
    {
        if (tutorSelectWindow != null)
        {
            return;
        }
        if (tutorReturnWindow != null)
        {
            return;
        }

        if (ExistTutor)
        {
            OpenTutorReturnWindow();
        }
        else
        {
            tutorSelectWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<TutorSelectWindow>();
        }
    }

    /// <summary>
    /// Unlike a restore, the tutor walks in from the farm entrance.
    /// </summary>
    public void AssignTutor(TutorModel tutor)
    {
        this.tutor = tutor;
        CallTutor(false);
    }

    /// <summary>
    /// Replaces any running counter, so only one tutor timer is active at a time; the tap handler
    /// and the notification are set up only at home.
    /// </summary>
    void CallTutor(bool immediate)
    {
        if (tutor == null)
        {
            return;
        }

        firstFreeTutor = false;
        TutorModel.CanCalledFreeTutor = firstFreeTutor;

        if (immediate)
        {
            tutorControl = AvatarManager.NpcAvatars.CallAvatar(tutor.NPCAvatar, this, true);
        }
        else
        {
            tutorControl = AvatarManager.NpcAvatars.CallAvatar(tutor.NPCAvatar, ComStatus.GoToTutor, FarmRoot.FixedObjects.FarmEntrance, this);
        }

        if(SceneContext.IsHome)
        {
            tutorControl.extraTapTrigger = OnTutorTap;
            SetTutorNotification();
        }

        if (tutorCounter != null)
        {
            RemainingTimeExecuter.StopTimer(tutorCounter);
        }

        tutorCounter = new RemainingCounter();
        tutorCounter.Initialize(tutor.createdAt, tutor.completeAt);
        tutorCounter.OnCompleted = OnTutorComplete;
        RemainingTimeExecuter.StartTimer(tutorCounter);
    }

    void OnTutorTap(bool isHome, AvatarControl control)
    {
        if (!ExistTutor) return;

        OpenTutorReturnWindow();
    }

    void OpenTutorReturnWindow()
    {
        if (tutorSelectWindow != null)
        {
            return;
        }
        if (tutorReturnWindow != null)
        {
            return;
        }

        tutorReturnWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<TutorReturnWindow>();
        // Passes the master tutor entry indexed by the tutor's category, the shared counter, and
        // ReturnTutor as the callback.
        tutorReturnWindow.Initialize(Game.Mst.Tutors[(int)tutor.category], tutorCounter, ReturnTutor);
    }

    void OnTutorComplete()
    {
        ReturnTutor();
    }
    
    /// <summary>
    /// The notification is cancelled first because its key is built from tutorControl, which the
    /// Leave callback clears.
    /// </summary>
    void ReturnTutor()
    {
        CancelTutorNotification();

        if (tutorCounter != null)
        {
            RemainingTimeExecuter.StopTimer(tutorCounter);
            tutorCounter = null;
        }

        if (tutor != null)
        {
            // Captured before tutor is nulled, because the Done callback may run later.
            var avatarType = tutor.NPCAvatar;
            tutor.Leave()
                 .Done(nurseryReports =>
                       {
                AvatarManager.NpcAvatars.ReturnAvatar(avatarType, ComStatus.LeaveTutor);
                tutorControl = null;

                // 空になると Destoroy されるので .ToArray() する
                var avatars = AvatarControls.ToArray();
                for (int i = 0; i < avatars.Length; i++)
                {
                    var control = avatars[i];

                    var child = control.GetComponent<NurseryChild>();
                    if (child == null) continue;

                    child.OnReturnTutor();
                }

                if (nurseryReports != null)
                {
                    this.nurseryReports = nurseryReports;
                    RestoreReports();
                }
            });
            tutor = null;
        }
    }

    /// <summary>
    /// Running this again is harmless because PutReport skips models that already have an object.
    /// </summary>
    void RestoreReports()
    {
        foreach (var nurseryReport in nurseryReports)
        {
            PutReport(nurseryReport);
        }
    }

    /// <summary>
    /// Ignores a model that is already shown, so duplicates never get a second object or production
    /// point.
    /// </summary>
    void PutReport(NurseryReportModel nurseryReport)
    {
        bool exist = reports.Exists(r => r.Model.Equals(nurseryReport));
        if (exist)
        {
            return;
        }

        var parent = productPosition.GetEmptyProductionPoint();

        var report = new NurseryReport();
        report.Initialize(nurseryReport, parent, this, CollectReport);
        reports.Add(report);
    }

    /// <summary>
    /// Callback from NurseryReport: removes both the model and the object, so index 0 in OnTap
    /// moves on to the next report.
    /// </summary>
    void CollectReport(NurseryReport report)
    {
        nurseryReports.Remove(report.Model);
        reports.Remove(report);
    }

    /// <summary>
    /// Does nothing away from home, while moving, during layout edit, when disabling, or while the
    /// praise window is open; otherwise it records the effect so InitializePraiseBoard can replay
    /// it.
    /// </summary>
    public void UpdateEffectPraiseBoard(bool enable)
    {
        if(!SceneContext.IsHome)
        {
            return;
        }

        if (IsMoving())
        {
            return;
        }

        if (IngameController.Layout.EditTarget != null)
        {
            return;
        }

        if(!enable)
        {
            return;
        }

        if (praiseWindowActive)
        {
            return;
        }

        isBoardEffect = enable;
        praiseBoard.UpdateEffect();
    }

    void SetTutorNotification()
    {
        // 保育士通知
        int netSec = (int)(tutor.completeAt - GameTime.Now).TotalSeconds;
        if(Game.User.notification.Check(NotificationModel.Type.Tutor) &&
            !NotificationModel.CheckSilentTime(netSec))
        {
            string message = Localization.Format("Tutor.End.Notification", tutorControl.ModelData.name);
            // Builds the key as 4000 plus the tutor avatar's Id, e.g. Id 12 gives 4012;
            // CancelTutorNotification uses the same formula, so the two keys match.
            int key4 = 4000 + tutorControl.Id;
            LocalNotificationManager.SetNotification(message, netSec, key4);
        }
    }

    void CancelTutorNotification()
    {
        int key4 = 4000 + tutorControl.Id;
        LocalNotificationManager.CancelNotification(key4);
    }
}
