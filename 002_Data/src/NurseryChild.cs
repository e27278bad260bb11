/*
 * Drives one child avatar placed in the nursery. It runs a countdown from the student model's
 * start time to its return time, handles taps by opening either a stroking dialog or a
 * remaining-time view, praises the child and sends it home. Initialize must run first, because
 * most members read the model, avatar control and facility it stores. Every return path goes
 * through ReturnHome, which marks the child as leaving, cancels its notification, closes its UI
 * and passes the avatar and an optional report to onReturnHome. While a tutor is present, taps
 * show the time view instead, and adult children are sent home automatically.
 */
using System.Collections;
using UnityEngine;

public class NurseryChild : FieldObject
{
    /// <summary>
    /// These two stay non-null while their UI is open. IsOpenUI reads them, OnTap refuses a second
    /// hand dialog while handDialog is set, and CloseAllRetainUI clears both.
    /// </summary>
    private HandDialog handDialog;
    private NurseryRemainTimeView nurseryRemainView;
    private RemainingCounter counter;
    private NurseryFacilityStudentModel model;
    private AvatarControl childAvatarControl;
    private NurseryFacility facility;

    /// <summary>
    /// Replaced through OnSwitchFacility. ReturnHome passes a null report except on the tutor path,
    /// where the report comes from ForceReturnExistTutor.
    /// </summary>
    public System.Action<AvatarControl, NurseryReportModel> onReturnHome;
    /// <summary>
    /// Set by ReturnHome so that a later ToWait cannot put a leaving child back into waiting;
    /// Initialize resets it.
    /// </summary>
    private bool returnToHome;

    public AvatarModel Avatar
    {
        get { return childAvatarControl.ModelData; }
    }

    public NurseryFacilityStudentModel Model
    {
        get { return model; }
    }

    public RemainingCounter Counter
    {
        get { return counter; }
    }

    public bool IsAngry
    {
        get { return model.State == NurseryFacilityStudentModel.States.Angry; }
    }

    public bool IsPleasure
    {
        get { return model.State == NurseryFacilityStudentModel.States.Pleasure; }
    }

    public bool IsExpressionless
    {
        get { return model.State == NurseryFacilityStudentModel.States.Expressionless; }
    }

    public bool IsOpenUI
    {
        get { return handDialog != null || nurseryRemainView != null; }
    }

    /// <summary>
    /// The nursery state is applied to the avatar before WakeUp can run, so an angry child in a
    /// facility with a tutor is woken at once. The notification and the tutor polling start only at
    /// home, while the countdown starts in every scene.
    /// </summary>
    public void Initialize(AvatarControl avatarControl, NurseryFacilityStudentModel model, NurseryFacility facility)
    {
        this.facility = facility;
        this.model = model;
        childAvatarControl = avatarControl;
        childAvatarControl.ChangeLayerByAttribute();
        returnToHome = false;

        childAvatarControl.SetNurseryState(model);

        if (facility.ExistTutor && IsAngry)
        {
            WakeUp();
        }

        if (SceneContext.IsHome)
        {
            SetNurseryNotification();
        }
        SetRemainingTimer();
        if (SceneContext.IsHome)
        {
            StartCoroutine(CheckExistTutorRoutine());
        }
    }

    public void OnSwitchFacility(NurseryFacility facility, System.Action<AvatarControl, NurseryReportModel> OnReturnHome)
    {
        this.facility = facility;
        this.onReturnHome = OnReturnHome;
    }

    /// <summary>
    /// Taps are ignored while the nursery animation is not playing or a hand dialog is already
    /// open. Otherwise there are three outcomes: with no tutor, the hand dialog opens after the
    /// visitor checks; with a tutor at home, the remaining-time view opens; with a tutor while
    /// visiting, a balloon message is shown.
    /// </summary>
    public override void OnTap(bool isHome)
    {
        if (!childAvatarControl.IsNurseryPlaying())
        {
            return;
        }

        // 既にダイアログが表示されている場合は便乗する
        if (handDialog != null)
        {
            return;
        }

        // なでなでで開いた場合は、タップ後待機状態にするが、ぷんすかの場合は解除されない
        if (!IsAngry && !IsExpressionless)
        {
            ToWait();
        }

        // This checks the player's own rank category, not the visited user's, and names the rank
        // found for level 6 in the refusal.
        if (!SceneContext.IsHome && Game.User.Rank.Category == global::Model.MstRank.Categories.Under)
        {
            var rankModel = global::Model.MstRank.FindByRankLevel(6);
            string addRankName = global::MstRankDecorator.RankText(rankModel, false);
            NoticeFieldMessage(Localization.Format("FacilityLockedRankMessage", addRankName));
            return;
        }

        if (!facility.ExistTutor)
        {
            if (!SceneContext.IsHome)
            {
                // In a neighbour's field the player must be a friend, and the visited user's
                // sub-status must allow praise. Each refusal shows a balloon only when a visiting
                // avatar exists, but it returns in every case.
                if (IngameController.Instance.User is NeighborUserModel)
                {
                    var neighbor = IngameController.Instance.User as NeighborUserModel;
                    if (!neighbor.IsFriend)
                    {
                        if (SceneContext.visitingAvatar != null)
                        {
                            var popup = AvatarConfirmWindow.GenerateOK(Localization.Get("Nursery.CantPraise.NotFriend.Message"), SceneContext.visitingAvatar);
                            popup.IsBalloon = true;
                        }
                        return;
                    }
                }
                if (!IngameController.Instance.User.subStatus.Praisable)
                {
                    if (SceneContext.visitingAvatar != null)
                    {
                        var popup = AvatarConfirmWindow.GenerateOK(Localization.Get("Nursery.CantPraise.NotPraiseFrag.Message"), SceneContext.visitingAvatar);
                        popup.IsBalloon = true;
                    }
                    return;
                }
            }

            Vector3 dialogPosition = ToolTipPosition();
            // The dialog opens at the tooltip position, shifted by -110 on the y axis.
            Vector3 dialogOffset = new Vector3(0, -110.0f);
            handDialog = SingletonBehaviour<UIManager>.Instance.PresentUI<HandDialog>("HandDialog");
            // ChopTime becomes the dialog's paid early-return callback.
            handDialog.Initialize(this, dialogPosition, dialogOffset, ChopTime);
        }
        else if (SceneContext.IsHome)
        {
            // When a tutor is present, the paid return goes through ChopTimeExistTutor so that a
            // report comes back before the child leaves.
            nurseryRemainView = SingletonBehaviour<UIManager>.Instance.PresentUI<NurseryRemainTimeView>("NurseryRemainTimeView");
            nurseryRemainView.Initialize(this, ChopTimeExistTutor);
        }
        else
        {
            if (SceneContext.visitingAvatar != null)
            {
                var popup = AvatarConfirmWindow.GenerateOK(Localization.Get("Nursery.CantPraise.ActiveTutor.Message"), SceneContext.visitingAvatar);
                popup.IsBalloon = true;
            }
        }
    }

    private void ToWait()
    {
        if (returnToHome)
        {
            return;
        }
        childAvatarControl.ToWait();
        childAvatarControl.SetDirection(true, childAvatarControl.IsLeft);
    }

    /// <summary>
    /// Each UI is closed and its field nulled, so a later tap can open a fresh one.
    /// </summary>
    public override void CloseAllRetainUI()
    {
        base.CloseAllRetainUI();
        if (handDialog != null)
        {
            handDialog.Close(false);
            handDialog = null;
        }
        if (nurseryRemainView != null)
        {
            nurseryRemainView.Close(false);
            nurseryRemainView = null;
        }
    }

    // 褒める
    // return: 褒めることができずおかんむりのままなら false を返す
    public bool Praise()
    {
        // When the nursery animation is not playing, Praise returns true and does nothing, so the
        // caller does not treat the child as still sulking.
        if (!childAvatarControl.IsNurseryPlaying())
        {
            return true;
        }

        var ret = false;
        // This checks the visited user's rank, unlike OnTap, which checks the player's own.
        if (!SceneContext.IsHome && IngameController.Instance.User.Rank.Category == global::Model.MstRank.Categories.Under)
        {
            return false;
        }
        // 能力値ブースト状態でないか、最大褒め回数を超えた場合は、あとでなでなでアニメだけ再生
        if (!model.IsCanPraising || childAvatarControl.ModelData.ability.personality == 0 /* 性格がガンコの場合 */ || IsAngry)
        {
            //少しガッカリアニメが入る
            ret = false;
            PraiseAvatar();
        }
        else
        {
            ret = true;
            // While IsConnectingPraise is set, true is returned without calling PraiseStudent
            // again or playing anything.
            if (!model.IsConnectingPraise)
            {
                model.PraiseStudent();
                PraiseAvatar();
                ShowParamUpMessage();
                // The achievement counts only when the state after PraiseStudent is Pleasure.
                if (IsPleasure)
                {
                    IngameController.Instance.Achieve(global::Model.MstAchievement.Categories.PraiseChild, 1);
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// This returns the child home with no report and also stops the countdown, which the other
    /// return paths leave running.
    /// </summary>
    public void OnReturnTutor()
    {
        ReturnHome();
        ClearRemainingTimer();
    }

    private void ChopTime(int needCrystal, System.Action<int, Vector3> applyMethod)
    {
        // ReturnHome runs at once, without waiting for ForceReturn. The crystal charge through
        // applyMethod happens only after the request completes.
        model.ForceReturn().Done(_ =>
        {
            applyMethod(needCrystal, Vector3.zero);
        });
        ReturnHome();
    }

    private void ChopTimeExistTutor(int needCrystal, System.Action<int, Vector3> applyMethod)
    {
        // Unlike ChopTime, the child leaves only after the server report arrives, and a null
        // applyMethod is tolerated.
        ForceReturnExistTutor(false, () =>
        {
            if (applyMethod != null)
            {
                applyMethod(needCrystal, Vector3.zero);
            }
        });
    }

    private void ForceReturnExistTutor(bool isAdult, System.Action onSuccess = null)
    {
        // isAdult is true when called from the tutor polling and false on the paid path;
        // ReturnHome receives the returned report.
        model.ForceReturnExistTutor(isAdult).Done(report =>
        {
            ReturnHome(report);
            if (onSuccess != null)
            {
                onSuccess();
            }
        });
    }

    /// <summary>
    /// Polls once a second. Adult children are sent home as soon as a tutor appears; the loop then
    /// ends with yield break, since it was started through the iterator.
    /// </summary>
    private IEnumerator CheckExistTutorRoutine()
    {
        while (true)
        {
            // An angry child is woken on each pass that finds a tutor; a child that is not an
            // adult keeps polling.
            if (facility.ExistTutor)
            {
                if (IsAngry)
                {
                    WakeUp();
                }
                if (childAvatarControl.ModelData.IsAdult)
                {
                    ForceReturnExistTutor(true);
                    const string corutineName = "CheckExistTutorRoutine";
                    StopCoroutine(corutineName);
                    yield break;
                }
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Called by the countdown as it progresses. When PleasureRecoverAt has passed and the child is
    /// not angry, WakeUp resets it; with no recover time set, nothing happens.
    /// </summary>
    private void OnProgress()
    {
        if (model.PleasureRecoverAt == null)
        {
            return;
        }
        if (!IsAngry)
        {
            if (model.PleasureRecoverAt != null && model.PleasureRecoverAt.Value <= GameTime.Now)
            {
                WakeUp();
            }
        }
    }

    /// <summary>
    /// When the countdown ends while a tutor is present, the child stays; the tutor paths handle
    /// its return instead.
    /// </summary>
    private void OnCompleted()
    {
        if (facility.ExistTutor)
        {
            return;
        }
        ReturnHome();
    }



    /// <summary>
    /// The order matters: returnToHome is set before the UI closes and before the callback, so
    /// anything triggered during the callback sees the child as leaving.
    /// </summary>
    private void ReturnHome(NurseryReportModel report = null)
    {
        returnToHome = true;

        CancelNurseryNotification();

        CloseAllRetainUI();
        if (onReturnHome != null)
        {
            onReturnHome(childAvatarControl, report);
        }
    }

    /// <summary>
    /// This is public because TeacherControl also calls it to play the praise reaction when a
    /// teacher strokes the child. It is skipped when there is no avatar control.
    /// </summary>
    public void PraiseAvatar()
    {
        if (childAvatarControl != null)
        {
            // SE再生
            SingletonBehaviour<SoundManager>.Instance.PlaySound("se_etc_stroke", 0);
            // ナーサリーステートによって、なでなでアニメを再生
            childAvatarControl.PraiseReaction(model);
        }
    }

    /// <summary>
    /// Runs only in the Pleasure state. With no increased status, 1 exp is given: at home it is
    /// added to the user with a homing icon, and while visiting only a pooled exp icon is shown.
    /// Any other status raises the matching ability on the local avatar by 1 and shows a field
    /// message.
    /// </summary>
    private void ShowParamUpMessage()
    {
        if (!IsPleasure)
        {
            return;
        }

        Vector3 location = IconLauncher.Instance.WorldToUIPoint(transform);
        if (model.increasedStatus == NurseryFacilityStudentModel.IncreasedStatuses.None)
        {
            // if speciality is none
            if (SceneContext.IsHome)
            {
                IngameController.Instance.AddExp(1, location, IconLauncher.Type.Homing);
            }
            else
            {
                IconLauncher.Instance.CreatePoolingExpIcon(location, 1);
            }
            return;
        }

        string statusString = string.Empty;
        if (model.increasedStatus == NurseryFacilityStudentModel.IncreasedStatuses.Intelligence ||
           model.increasedStatus == NurseryFacilityStudentModel.IncreasedStatuses.IntelligenceMax)
        {
            statusString = Localization.Get("NurseryFacility.Param.Intelligence");
            childAvatarControl.ModelData.ability.intelligence++;
            // While visiting, a rank icon is shown as well as the field message.
            if (!SceneContext.IsHome)
            {
                IconLauncher.Instance.CreatePoolingRankIcon(location, 1);
            }
        }
        else if (model.increasedStatus == NurseryFacilityStudentModel.IncreasedStatuses.Vitality ||
                model.increasedStatus == NurseryFacilityStudentModel.IncreasedStatuses.VitalityMax)
        {
            statusString = Localization.Get("NurseryFacility.Param.Vitality");
            childAvatarControl.ModelData.ability.vitality++;
            if (!SceneContext.IsHome)
            {
                IconLauncher.Instance.CreatePoolingRankIcon(location, 1);
            }
        }
        else if (model.increasedStatus == NurseryFacilityStudentModel.IncreasedStatuses.Charm ||
                model.increasedStatus == NurseryFacilityStudentModel.IncreasedStatuses.CharmMax)
        {
            statusString = Localization.Get("NurseryFacility.Param.Charm");
            childAvatarControl.ModelData.ability.charm++;
            if (!SceneContext.IsHome)
            {
                IconLauncher.Instance.CreatePoolingRankIcon(location, 1);
            }
        }
        else
        {
            // An unrecognised status returns here without a message and without changing any
            // ability.
            return;
        }

        string noticeString;
        // The Max variants pick the Max text; the others pick the Increase text. Both are
        // formatted with the localized stat name.
        if (model.increasedStatus == NurseryFacilityStudentModel.IncreasedStatuses.IntelligenceMax ||
            model.increasedStatus == NurseryFacilityStudentModel.IncreasedStatuses.VitalityMax ||
            model.increasedStatus == NurseryFacilityStudentModel.IncreasedStatuses.CharmMax)
        {
            noticeString = Localization.Format("NurseryFacility.Param.Max", statusString);
        }
        else
        {
            noticeString = Localization.Format("NurseryFacility.Param.Increase", statusString);
        }

        NoticeFieldMessage(noticeString);
    }

    /// <summary>
    /// The previous counter is stopped first, so only one countdown ever runs per child. Callbacks
    /// are attached before StartTimer so the first tick reaches them.
    /// </summary>
    private void SetRemainingTimer()
    {
        ClearRemainingTimer();
        counter = new RemainingCounter();
        counter.Initialize(model.startAt, model.returnAt);
        counter.OnProgress = OnProgress;
        counter.OnCompleted = OnCompleted;

        RemainingTimeExecuter.StartTimer(counter);
    }

    /// <summary>
    /// A second call finds counter null and returns, so calling it repeatedly is harmless.
    /// </summary>
    private void ClearRemainingTimer()
    {
        if (counter == null)
        {
            return;
        }

        RemainingTimeExecuter.StopTimer(counter);
        counter = null;
    }

    private void WakeUp()
    {
        // The praise count is reset before the wake-up animation plays.
        model.ResetPraiseCount();

        childAvatarControl.WakeUpNursery();
    }

    /// <summary>
    /// Stopping the counter here keeps the timer executer from calling OnProgress or OnCompleted on
    /// a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        ClearRemainingTimer();
    }

    private void SetNurseryNotification()
    {
        // The remaining time is truncated toward zero: a return 90.7 s away gives 90. The
        // notification is scheduled only when nursery notifications are enabled and
        // CheckSilentTime rejects that delay.
        int remainingSeconds = (int)(model.returnAt - GameTime.Now).TotalSeconds;
        if (Game.User.notification.Check(NotificationModel.Type.Nursery) && !NotificationModel.CheckSilentTime(remainingSeconds))
        {
            // 本文
            string message = Localization.Format("Nursery.End.Notification", childAvatarControl.ModelData.name);
            // NotificationID
            int notificationID = 3000 + model.Id;
            LocalNotificationManager.SetNotification(message, remainingSeconds, notificationID);
        }
    }

    private void CancelNurseryNotification()
    {
        // The ID formula matches SetNurseryNotification, so for model Id 7 both use 3007 and the
        // cancel reaches the scheduled notification.
        int notificationID = 3000 + model.Id;
        LocalNotificationManager.CancelNotification(notificationID);
    }
}
