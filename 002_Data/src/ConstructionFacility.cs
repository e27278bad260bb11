/*
 * Runs a facility's construction stage from worker assignment to handover. Tapping routes by
 * construction status: it opens the avatar picker, shows the in-progress view, or activates the
 * finished building. Chosen avatars become builders and are linked to the facility, and the
 * unfinished ones drive a single countdown. Progress, completion, time-chopping and end-of-move
 * all lead to CompleteBuild or FinishWork, which release the avatars. Activation then grants rank
 * points, hands the facility to FacilityManager and plays the open animation. That animation ends
 * in OnUnwrapEnd, which destroys the object.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using Model;
using ZaldeTia;

/// <summary>
/// 建造物管理クラス
/// </summary>
public class ConstructionFacility : FacilityBase
{
    /// <summary>
    /// Avatarに設定するアニメ名
    /// </summary>
    private const string overrideAnimeName = "Construct";

    // 納品時に加算するランクポイント
    private const int activateRankPoint = 10;

    #region SerializeField

    /// <summary>
    /// 建造中Object
    /// </summary>
    [SerializeField]
    private GameObject constructionObj;

    /// <summary>
    /// 建造物Object
    /// </summary>
    [SerializeField]
    private GameObject completeObj;

    /// <summary>
    /// 建造物のアニメーター
    /// </summary>
    [SerializeField]
    private Animator completeAnimator;

    /// <summary>
    /// Collider that actually receives taps; CompleteBuild overwrites its shape with
    /// completeCollider's points, so only one collider is ever live.
    /// </summary>
    [SerializeField]
    private PolygonCollider2D tapCollider = null;

    [SerializeField]
    private PolygonCollider2D completeCollider = null;

    /// <summary>
    /// Sprites moved to the "FacilityProduct" sorting layer by SetSortingLayer.
    /// </summary>
    [SerializeField]
    private List<SpriteRenderer> productSprites = new List<SpriteRenderer>();

    /// <summary>
    /// Sound for the add-worker button; an empty string disables it.
    /// </summary>
    [SerializeField]
    private string addButtonTapSe = "se_common_open";

    /// <summary>
    /// Models of every avatar linked as a worker; its count is checked against MaxWorkerNumber to
    /// decide whether more can be added.
    /// </summary>
    private List<AvatarModel> avatarModels = new List<AvatarModel>();
    /// <summary>
    /// Builders whose work has not ended; StartBuild times from its first entry, and finished
    /// entries are pruned by CheckFinishingWorkAvatar and FinishWork.
    /// </summary>
    private List<FacilityModel.Builder> workingBuilders = new List<FacilityModel.Builder>();
    /// <summary>
    /// Cleared by CompleteBuild and set again only by the first Completed-status tap, so a finished
    /// but unactivated building cannot be dragged.
    /// </summary>
    private bool isMovable = true;

    #endregion SerializeField

    /// <summary>
    /// In-progress menu from OpenConstructingView; closed and nulled by CompleteBuild.
    /// </summary>
    ConstructingView view;
    /// <summary>
    /// Per-avatar entrance tile chosen in LinkAvatar; avatars without an entry fall back to the
    /// first entrance tile.
    /// </summary>
    private Dictionary<AvatarModel, GridUV> assignEntranceTile = new Dictionary<AvatarModel, GridUV>();
    private Dictionary<AvatarModel, Path2D> assignEntrancePath = new Dictionary<AvatarModel, Path2D>();
    /// <summary>
    /// Single active countdown; every replacement stops the previous timer first, so two never run
    /// at once.
    /// </summary>
    RemainingCounter counter;

    /// <summary>
    /// Non-null while a picker is shown, which blocks OpenAvatarMenu from opening a second one.
    /// </summary>
    AvatarSelectWindow avatarSelectWindow;

    // 建造に使用可能なアバターの最大人数
    private int maxWorkerNum = -1;
    private int MaxWorkerNumber
    {
        get
        {
            // Returns 0 without caching while the model is missing, so the real value is computed
            // once the data exists.
            if (Model == null) return 0;
            if (Model.MstFacility == null) return 0;

            if (this.maxWorkerNum < 0)
            {
                // Worker cap is the smaller footprint side, e.g. a 3×5 facility allows 3 workers;
                // cached after the first calculation.
                this.maxWorkerNum = Mathf.Min(Model.MstFacility.SizeU, Model.MstFacility.SizeV);
            }

            return maxWorkerNum;
        }
    }

    #region implement of FacilityBase

    /// <summary>
    /// ゲーム開始時の建造物処理を復元する
    /// </summary>
    protected override void RestoreWorking()
    {
        // Rebuilds runtime state from the model's builders, keeping only unfinished ones.
        this.workingBuilders.Clear();
        this.workingBuilders.AddRange(
            this.Model.builders.Where(b => !b.IsEnd)
            );

        if (this.Model.IsConstructionComplete(IngameController.Instance.User))
        {
            CompleteBuild();
        }
        else
        {
            foreach (var builder in this.workingBuilders)
            {
                // The stored avatar id is looked up among current workers; when none matches, the
                // handoff butler takes the slot so the builder still has an avatar.
                var worker = SingletonBehaviour<AvatarManager>.Instance.Workers.Find(m => m.id == builder.avatarId);
                if (worker == null)
                {
                    worker = GetHandoffButler();
                }

                builder.Avatar = worker;
                this.avatarModels.Add(worker);

                // Restored links use no stagger delay, unlike fresh assignments.
                LinkAvatar(worker, true, overrideAnimeName, 0f);
            }

            StartBuild();
        }
    }

    private void SwitchTapCollider(PolygonCollider2D collider)
    {
        // Cloning keeps later edits to either collider from sharing the same point array.
        this.tapCollider.points = collider.points.Clone() as Vector2[];
        this.tapCollider.pathCount = collider.pathCount;
    }

    public override void OnTap(bool isHome)
    {
        if (!isHome)
        {
            // Away from home the normal tap behaviour applies without any construction handling.
            base.OnTap(isHome);
            return;
        }

        if (Model.IsConnectingCompleteBuilders)
        {
            return;
        }

        var activateFlag = false;
        var user = IngameController.Instance.User;
        var isShop = (Model.MstFacility.Category == global::Model.FacilityCategory.Workshop);
        if (isShop || Model.MstFacility.IsExploration)
        {
            if (!Model.CanBuild(user))
            {
                NoticeFieldMessage(FacilityDecorator.LockedMessage(Model));

                // The tap sound is blanked for this one base call and then restored, so a locked
                // facility shows its message silently.
                var se = this.facilityTapSE;
                facilityTapSE = string.Empty;
                base.OnTap(isHome);
                this.facilityTapSE = se;

                return;
            }
        }

        // A zero workload that is already buildable skips construction and activates on the first
        // tap.
        if (Model.MstFacility.Construction.WorkLoad == 0 && Model.CanBuild(user))
        {
            // 建造不要
            activateFlag = true;
        }
        else
        {
            switch (Model.ConstructionStatus)
            {
                case FacilityModel.Construction.Status.Waiting:
                    OpenAvatarMenu();
                    break;

                case FacilityModel.Construction.Status.Constructing:
                    OpenConstructingView();
                    break;

                case FacilityModel.Construction.Status.Completed:
                    // 納品後、初めてタップした時にだけ、配置可能とする
                    this.isMovable = true;
                    activateFlag = true;
                    break;
            }
        }

        if (activateFlag)
        {
            Activate();
        }
        else
        {
            base.OnTap(isHome);
        }
    }

    /// <summary>
    /// アバターリストメニューを開く
    /// </summary>
    private void OpenAvatarMenu()
    {
        var workers = SingletonBehaviour<AvatarManager>.Instance.Workers
            .FindAll(a => a.CanConstruct && a.IsAvailable);
        
        // Both cases only post a field message, either because no avatar can work or because the
        // cap is reached.
        if (workers.Count == 0 || avatarModels.Count >= MaxWorkerNumber)
        {
            if (workers.Count == 0)
                NoticeFieldMessage(Localization.Get("DoesNotHaveAnyWorkableAvatar"));
            else
                NoticeFieldMessage(Localization.Get("ConstructingView.AddButtonTapMessaage"));
            // 建築中はUIを出さずにメッセージのみ
        }
        else
        {
            // 表示されていたらまたは表示処理中ならすぐにreturn
            if (avatarSelectWindow != null) return;

			// アバター選択リストを表示
			SetAvatarSelectWindow(workers);
		}
    }

    /// <summary>
    /// 建造中メニューを開く
    /// </summary>
    private void OpenConstructingView()
    {
        var workers = SingletonBehaviour<AvatarManager>.Instance.Workers
         .FindAll(a => a.CanConstruct && a.IsAvailable);

        // Tells the view to disable adding workers when none are free or the cap is full.
        var isNoStock = workers.Count == 0 || avatarModels.Count >= MaxWorkerNumber;

        view = SingletonBehaviour<UIManager>.Instance.PresentUI<ConstructingView>();
        // ChopTime is handed to the view as its time-skip handler.
        view.Initialize(Model, counter, this.transform, isNoStock, ChopTime);
        view.onAddButtonTap = OnAddButtopnTap;
    }

    /// <summary>
    /// 建設中メニューの作業員追加ボタンをクリックした際にリストを開く
    /// </summary>
    private void OnAddButtopnTap()
    {
        var workers = SingletonBehaviour<AvatarManager>.Instance.Workers
            .FindAll(a => a.CanConstruct && a.IsAvailable);

        SetAvatarSelectWindow(workers);
    }

    /// <summary>
    /// avatarSelectWindowの設定
    /// </summary>
    /// <param name="avatarList">選択肢に並べるAvatarリスト</param>
    private void SetAvatarSelectWindow(List<AvatarModel> avatarList)
    {
		// SEを鳴らす
		// アバター一人も入っていなかったら音は鳴らさない
		var count = avatarModels.Count;
		// No sound on the first assignment; it plays only when someone is already working, which
		// means the picker came from the add button.
		if (addButtonTapSe != string.Empty && count > 0)
		{
			SoundManager.Instance.PlaySound(addButtonTapSe);
		}

		// 建造力が高い人から順に並び替え
		avatarList.Sort((a, b) => { return b.ability.ConstrucitonPower(Model.MstFacility).CompareTo(a.ability.ConstrucitonPower(Model.MstFacility)); });


		var title = Localization.Format("ConstructionFacility.AvatarSelectWindow.Title", MstData.Name);
		avatarSelectWindow = UIManager.Instance.PresentUI<AvatarSelectWindow>("AvatarSelectWindow");
        // The last argument is the number of free slots, e.g. a cap of 3 with 1 assigned leaves 2.
        avatarSelectWindow.ReceiveSettings(title, DisplayNumType.None, avatarList, null, MaxWorkerNumber - count);
        avatarSelectWindow.SetAnimationDictinary(CreateAnimationDictionary(avatarList));
		avatarSelectWindow.SetMaxAvatar(MaxWorkerNumber);
		avatarSelectWindow.onDecide = OnAddAvatarDecide;
	}

    private void Activate()
    {
        // During a tutorial only the step group tagged "ActivateBakery" may activate.
        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial && SingletonBehaviour<TutorialManager>.Instance.CurrentStepGroup.EventTag != "ActivateBakery") return;

        // An unfinished countdown blocks activation.
        if (counter != null && !counter.IsCompleted()) return;

        // Taps are disabled so the building cannot be activated twice while the open animation
        // plays.
        tapCollider.SetEnabled(false);

        Model.Activate(null);

        var pos = IconLauncher.Instance.WorldToUIPoint(transform); // 施設の中心ポジションを取得
        IngameController.Instance.AddRankPoint(activateRankPoint, pos, IconLauncher.Type.Homing);

        FacilityManager.Instance.ChangeFacility(this);

        // 工房であれば衣装出現演出
        if (Model.MstFacility.Category == FacilityCategory.Workshop)
        {
            IngameController.Instance.PlayCostumeShipArrivingFirst();
        }

        // The model reference is dropped once activation and handover have been issued.
        Model = null;

        SingletonBehaviour<TutorialManager>.Instance.CompleteOneStep();

        completeAnimator.SetTrigger("Open");
    }

    /// <summary>
    /// アンラップ演出終了時のCallBack
    /// </summary>
    private void OnUnwrapEnd()
    {
        // Removes the whole construction object once the unwrap has played.
        Destroy(gameObject);
    }

    /// <summary>
    /// 建設中に作業を短縮する
    /// </summary>
    /// <param name="needCrystal">短縮に必要なクリスタル数</param>
    /// <param name="applyMethod">実行するハンドラ</param>
    void ChopTime(int needCrystal, Action<int, Vector3> applyMethod)
    {
        // The server call is asynchronous. The crystal handler runs with Vector3.zero and the
        // completion message is shown only when it succeeds.
        Model.ReduceBuilders()  // サーバに短縮消費を反映
            .Done(_ =>
            {
                if (applyMethod != null)
                {
                    applyMethod(needCrystal, Vector3.zero);
                }

                ShowCompleteMessage();
            });

        // The client finishes at once without waiting for the server reply.
        CompleteBuild();    // クライアント側の短縮を反映
        EndWorkingAnimation();
    }

    /// <summary>
    /// 建設完了メッセージを表示
    /// </summary>
    private void ShowCompleteMessage()
    {
        if (!Model.IsBuildEnded)
        {
            return;
        }

        // The flag on the model makes the message appear once, even though both ChopTime and
        // Completed can call this.
        if (Model.ShowedBuildComplete)
        {
            return;
        }

        var msg = GetCompletionMessage();
        SimpleMessageNotifier.Instance.Add(msg);
        Model.ShowedBuildComplete = true;
    }

    /// <summary>
    /// 建設完了メッセージを取得
    /// </summary>
    public string GetCompletionMessage()
    {
        string msg;

        if (MstData.IsExploration)
        {
            msg = Localization.Format("SimpleMessage.FacilityBuilded.Exploration", MstData.Name);
        }
        else
        {
            msg = Localization.Format("SimpleMessage.FacilityBuilded", MstData.Name);
        }

        return msg;
    }

    /// <summary>
    /// ゲームオブジェクトを即時削除して参照をクリアする
    /// </summary>
    /// <param name="gameObj">破棄するオブジェクト</param>
    void SafetyDestroy(ref GameObject gameObj)
    {
        if (gameObj == null)
        {
            return;
        }

        // Takes the field by ref so the caller's reference is nulled too; a second call then
        // returns early.
        DestroyImmediate(gameObj);
        gameObj = null;
    }

    /// <summary>
    /// 作業を終了するアバターが居ないか調べる
    /// </summary>
    void CheckFinishingWorkAvatar()
    {
        if (workingBuilders.Count == 0)
        {
            return;
        }

        var completedAny = false;
        for (int j = 0; j < workingBuilders.Count; j++)
        {
            FacilityModel.Builder builder = workingBuilders[j];
            if (builder.IsEnd)
            {
                completedAny = true;
                // Controls are matched by avatar id; a missing control is logged and skipped, but
                // its builder is still pruned below.
                AvatarControl control = avatarControls.Find((a) => a.Id == builder.Avatar.id.Value);
                if (control == null)
                {
                    Debug.LogWarning("Not Found AvatarControl! Please Check FacilityBuilders And AvatarControls.");
                    continue;
                }
                // Departures are staggered by list position, e.g. index 0 leaves immediately and
                // index 2 after 4 seconds.
                UnlinkAvatar(control, false, j * 2f);
                avatarModels.Remove(control.ModelData);
            }
        }

        // 終了した情報を削除する
        workingBuilders.RemoveAll((b) => b.IsEnd);
        if (completedAny)
        {
            // The server is told about finished builders only while the build as a whole is still
            // open. The countdown then restarts for those who remain.
            if (!Model.IsBuildEnded) Model.CompleteBuilders();
            StartBuild();
        }
    }

    /// <summary>
    /// facilityに設定されたアバターをfacility上から離す
    /// </summary>
    /// <param name="avatar">作業者として追加したアバターを取り外す</param>
    /// <param name="immediate">即座に離すか？</param>
    /// <param name="delaySeconds">離す際に遅延する時間</param>
    public override void UnlinkAvatar(AvatarControl avatar, bool immediate, float delaySeconds)
    {
        base.UnlinkAvatar(avatar, immediate, delaySeconds);
        if (AvatarControls.Count == 0)
        {
            // When the last avatar leaves, the working animation stops.
            EndWorkingAnimation();
        }
    }

    /// <summary>
    /// paramの設定に合わせて建造物の作成を開始する
    /// </summary>
    void StartBuild()
    {
        // With no active builders there is nothing to time, and any existing counter is left as
        // is.
        if (workingBuilders.Count == 0)
        {
            return;
        }

        if (counter != null)
        {
            RemainingTimeExecuter.StopTimer(counter);
        }

        // The counter is built from all of the model's builders. Its start comes from the first
        // active builder.
        counter = new ConstructionCounter(Model.builders, MstData.Construction);
        var startTime = workingBuilders[0].startAt;
        var endTime = Model.BuildEndAt();
        if (!endTime.HasValue)
        {
            // When the model gives no end time, a placeholder of four game years is used and
            // progress callbacks are switched off.
            endTime = startTime.AddSeconds(Game.Config.GameYear * 4);
            counter.OnProgress = null;
        }
        else
        {
            counter.OnProgress = Progress;
        }
        counter.OnCompleted = Completed;

        counter.Initialize(startTime, endTime.Value);
        // A local notification is scheduled only if the user enabled facility-built notices, the
        // remaining time is outside silent hours, and the home scene is active.
        if (Game.User.notification.Check(NotificationModel.Type.FacilityBuilt) && !NotificationModel.CheckSilentTime(counter.RemainSeconds) && SceneContext.IsHome)
        {
            string message = null;
            if (!Model.BuildEndAt().HasValue)
            {
                message = Localization.Format("ConstructionFacility.Assign.Notification", this.Model.MstFacility.Name);
            }
            else
            {
                message = Localization.Format("ConstructionFacility.Notification", this.Model.MstFacility.Name);
            }
            // Keyed by facility master id, so CompleteBuild can cancel it.
            LocalNotificationManager.SetNotification(message, counter.RemainSeconds, Model.mstFacilityId);    // 通知登録
        }

        RemainingTimeExecuter.StartTimer(counter);
        StartWorkingAnimation();
    }

    private void Progress()
    {
        // Each progress callback releases builders that have finished on their own.
        CheckFinishingWorkAvatar();
    }

    /// <summary>
    /// 進行が完了した時に呼ばれる
    /// </summary>
    void Completed()
    {
        // The server is notified regardless of movement. Client-side finishing waits until the
        // facility is not being moved; MoveEnd performs it later.
        Model.CompleteBuilders()    // サーバに完了を反映
            .Done(_ =>
            {
                ShowCompleteMessage();
            });

        // 移動中でない場合
        if (!IsMoving())
        {
            // A missing end time means open-ended assignments, which release the current batch
            // instead of completing the building.
            if (Model.BuildEndAt().HasValue) // 快適度置いてどうぞの場合はBuildEndAtがない
            {
                CompleteBuild();
            }
            else // 心配りの場合
            {
                FinishWork();
            }
        }
    }

    /// <summary>
    /// 建造物配置時に呼ばれる
    /// </summary>
    public override void MoveEnd()
    {
        base.MoveEnd();

        // Finishes work whose countdown completed while the facility was being moved.
        if (counter != null && counter.IsCompleted())
        {
            if (Model.BuildEndAt().HasValue) // 快適度置いてどうぞの場合はBuildEndAtがない
            {
                CompleteBuild();
            }
            else // 心配りの場合
            {
                FinishWork();
            }
        }
    }

    /// <summary>
    /// ビルドを完了させる
    /// </summary>
    void CompleteBuild()
    {
        isMovable = false;
        // Swaps to the finished visuals and tap shape, then destroys the scaffold object for good.
        SwitchMainObject(completeObj);
        SwitchTapCollider(completeCollider);
        SafetyDestroy(ref constructionObj);
        InitRender();

        // Stops and drops the counter, then closes any open construction UI.
        UpdateOrders();

        if (counter != null)
        {
            RemainingTimeExecuter.StopTimer(counter);
            counter = null;
        }

        if (view != null)
        {
            view.Close(false);
            view = null;
        }

        if (avatarSelectWindow != null)
        {
            avatarSelectWindow.Close();
            avatarSelectWindow = null;
        }

        // 家具の下敷きになっているAvatarは、エントランスに立てるようにしておく。
        // 他のFacilityに重なっている場合は、そちらのエントランスに向かうことを想定しているので、今回は対象外としておく。
        foreach (var avatar in avatarControls)
        {
            // AvatarのタイルUVを取得
            var uv = FarmRoot.Territory.Tiles.WorldToUV((Vector3)avatar.Position);

            // UVからTerritoryのTileAttributeをゲットして、建築物を取得する
            var attribute = FarmRoot.Territory.GetAttribute(uv);

            // 重なっている建築物が自分自身だった場合は以下の処理を行う
            if (attribute != null && attribute.Facility == this)
            {
                // AvatarのEntranceUVの位置に移動させる
                Vector3 pos = FarmRoot.Territory.Tiles.TileCenter(GetEntranceTile(avatar));

                // The avatar is placed on its entrance tile center so it is not left standing
                // inside the finished building.
                avatar.Position = pos;
            }
        }

        // A snapshot array is walked, so the loop is unaffected if unlinking changes
        // AvatarControls; departures are spaced 2 seconds apart.
        var avatars = AvatarControls.ToArray();
        for (int i = 0; i < avatars.Length; i++)
        {
            UnlinkAvatar(avatars[i], false, i * 2f);
        }
        // The pending notification is cancelled and all worker bookkeeping is reset.
        LocalNotificationManager.CancelNotification(Model.mstFacilityId);
        avatarModels.Clear();
        workingBuilders.Clear();
    }

    /// <summary>
    /// 接客庫・フェスシートのタスク終了処理を行う。
    /// </summary>
    void FinishWork()
    {
        // With no builders left, only the counter is stopped.
        if (workingBuilders.Count <= 0)
        {
            if (counter != null)
            {
                RemainingTimeExecuter.StopTimer(counter);
                counter = null;
            }
            return;
        }

        // Builders sharing the first builder's end time form the batch released now. Others keep
        // working, and StartBuild re-times them.
        var firstEndAt = workingBuilders[0].endAt;

        for (int i = 0; i < workingBuilders.Count; i++)
        {
            FacilityModel.Builder builder = workingBuilders[i];
            if (builder.endAt.Equals(firstEndAt))
            {
                AvatarControl control = avatarControls.Find((a) => a.Id == builder.Avatar.id.Value);
                if (control == null)
                {
                    Debug.LogWarning("Not Found AvatarControl! Please Check FacilityBuilders And AvatarControls.");
                    continue;
                }
                UnlinkAvatar(control, false, i * 2f);
                avatarModels.Remove(control.ModelData);
            }
        }

        // 終了した情報を削除する
        workingBuilders.RemoveAll((b) => b.endAt.Equals(firstEndAt));
        StartBuild();
    }

    void OnAddAvatarDecide(List<AvatarModel> selectAvatars)
    {
        // An assignment arriving after the build ended only shows a notice.
        if (Model.IsBuildEnded)
        {
            ConfirmWindow.GenerateOK(Localization.Get("ConstructionFacility.AvatarSelectWindow.AlreadyBuildedMessage"));
            return;
        }

        var builders = Model.CreateBuilders(selectAvatars);
        for (int i = 0; i < builders.Count; ++i)
        {
            var builder = builders[i];
            var avatarModel = builder.Avatar;
            // Every chosen avatar is linked with a 2-second stagger, but only builders not already
            // ended join workingBuilders.
            avatarModels.Add(avatarModel);
            LinkAvatar(avatarModel, false, overrideAnimeName, i * 2f);
            if (!builder.IsEnd)
            {
                workingBuilders.Add(builder);
            }
        }

        StartBuild();

		SingletonBehaviour<TutorialManager>.Instance.CompleteOneStep();
	}

    private Dictionary<AvatarModel, AnimationRequest> CreateAnimationDictionary(List<AvatarModel> models)
    {
        Dictionary<AvatarModel, AnimationRequest> dic = new Dictionary<AvatarModel, AnimationRequest>();
        foreach (AvatarModel model in models)
        {
            // Thresholds: 150 and up is Skillful, 100–149 Idle, below 100 Unskillful. The cast
            // drops any fraction, so 149.9 counts as 149.
            int power = (int)model.ability.ConstrucitonPower(Model.MstFacility);
            if (power >= 150)
            {
                dic.Add(model, AnimationRequest.Avatar.Skillful(null));
            }
            else if (power >= 100)
            {
                dic.Add(model, AnimationRequest.Avatar.Idle(null));
            }
            else
            {
                dic.Add(model, AnimationRequest.Avatar.Unskillful(null));
            }
        }

        return dic;
    }

    /// <summary>
    /// 人を配置した時に使われるメソッド
    /// </summary>
    protected override AvatarControl LinkAvatar(AvatarModel avatarModel, bool restore, string overrideAnime, float delaySeconds)
    {
        var avatar = base.LinkAvatar(avatarModel, restore, overrideAnime, delaySeconds);
        foreach (var ava in avatarControls)
        {
            // Every linked control, not just the new one, is flagged as assigned to construction.
            ava.AssignedConstruction();
        }

        var entrance = GetComponent<AreaEntrance>();
        if (entrance != null)
        {
            // Entrance slots are chosen by the avatar's position in avatarControls. Index 0, and
            // indices past the available tiles or paths, get no entry and use the first slot.
            int index = avatarControls.IndexOf(avatar);
            assignEntranceTile.Remove(avatar.ModelData);
            assignEntrancePath.Remove(avatar.ModelData);
            if (index > 0)
            {
                if (index < entrance.LocalTiles.Length)
                {
                    // Any earlier entry for this avatar was removed above, so Add starts fresh.
                    assignEntranceTile.Add(avatar.ModelData, entrance.LocalTiles[index]);
                }
                if (index < entrance.LocalPathes.Count)
                {
                    assignEntrancePath.Add(avatar.ModelData, entrance.LocalPathes[index]);
                }
            }
        }
        return avatar;
    }

    protected override bool HasStyleOfMannerism()
    {
        // Always false for construction facilities.
        return false;
    }

    /// <summary>
    /// 出入口のタイル指定をUVで返す
    /// </summary>
    public override GridUV GetEntranceTile(AvatarControl avatar)
    {
        GridUV uv = new GridUV();

        var entrance = GetComponent<AreaEntrance>();
        if (entrance == null)
        {
            // Without an entrance component or tiles, the facility's own grid point serves as the
            // entrance.
            return GetGridPoint();
        }

        if (entrance.LocalTiles.Length <= 0)
        {
            return GetGridPoint();
        }

        uv = entrance.LocalTiles[0];
        if (assignEntranceTile.ContainsKey(avatar.ModelData))
        {
            uv = assignEntranceTile[avatar.ModelData];
        }

        // The entrance tile is local, so it is offset from the facility grid point and converted
        // through GetLocalUV.
        return GetGridPoint() + GetLocalUV(uv);
    }

    public override Path2D GetEntranceLocalPath(AvatarControl avatar)
    {
        // 出入り口
        var entrance = GetComponent<AreaEntrance>();
        if (entrance == null)
        {
            // Null when there is no entrance or it defines no paths.
            return null;
        }

        if (entrance.LocalPathes.Count <= 0)
        {
            return null;
        }

        var path = entrance.LocalPathes[0];
        if (assignEntrancePath.ContainsKey(avatar.ModelData))
        {
            path = assignEntrancePath[avatar.ModelData];
        }
        // Uniqueなものを取得したいので、new
        return new Path2D(path);
    }

    /// <summary>
    /// 商品のレイヤー変更
    /// </summary>
    protected override void SetSortingLayer()
    {
        base.SetSortingLayer();

        foreach (var sprite in this.productSprites)
        {
            // Product sprites are forced onto their own layer after the base layering.
            sprite.sortingLayerName = "FacilityProduct";
        }
    }

    public int GetVertexPropertyCount()
    {
        var path = GetComponent<PathWithDirection>();
        // Returns 0 when the facility has no direction path.
        if (path == null) return 0;

        return path.Count;
    }

    public VertexProperty GetVertexProperty(int index)
    {
        var path = GetComponent<PathWithDirection>();
        var properties = path.GetProperty(index);
        // 家具を裏返した時の移動方向の変換
        if (Direction == FacilityModel.Direction.Back)
        {
            // Back-facing facilities mirror the horizontal direction: Left becomes Right and Right
            // becomes Left, other values unchanged.
            if (properties.horizon == VertexProperty.Horizon.Left) properties.horizon = VertexProperty.Horizon.Right;
            else if (properties.horizon == VertexProperty.Horizon.Right) properties.horizon = VertexProperty.Horizon.Left;
        }

        return properties;
    }

    /// <summary>
    /// 移動可能か判定する
    /// </summary>
    /// <returns>移動可能ならTrue</returns>
    public override bool IsMovable()
    {
        // The local flag overrides the base check only when it is false.
        if (!isMovable) return isMovable;

        return base.IsMovable();
    }

    public override void Remove()
    {
        // The countdown is stopped before removal.
        if (counter != null)
        {
            RemainingTimeExecuter.StopTimer(counter);
            counter = null;
        }

        base.Remove();
    }

    #endregion
}
