/*
 * Shows the selected avatar's entry in a university: current concentration, time until
 * concentration drops, entry count, university name, judge score and a remaining-time bar.
 * SetAvatar must run before UpdateView, because it looks up the university and the entry that the
 * view reads. While entries are open, UpdateView starts a RemainingCounter. Each tick of that
 * counter refreshes the concentration labels, and its completion raises OnFinish. Initialize sets
 * up the shared update runner only if some university can take entries; the runner then hides the
 * details behind a loading icon during each model refresh and calls UpdateView afterwards.
 * Cancelling asks for confirmation, cancels the entry, removes it locally, stops the timer and
 * runner, and raises OnCancel.
 */
using System;
using UnityEngine;

public class UniversityEntryScore : MonoBehaviour
{
    [SerializeField]
    private UILabel concentrationLabel;

    [SerializeField]
    private UILabel entryCountLabel;

    [SerializeField]
    private UILabel universityNameLabel;

    [SerializeField]
    private UILabel concentrationRemainTimeLabel;

    [SerializeField]
    private JudgeScore judgeScore;

    [SerializeField]
    private GameObject remainingTimePosObj;

    [SerializeField]
    private GameObject aggregatingObj;

    [SerializeField]
    private GameObject gauge;

    [SerializeField]
    private GameObject examTime;

    [SerializeField]
    private GameObject loading;

    [SerializeField]
    private GameObject detailField;

    [SerializeField]
    private GameObject concentrationRemainTimeObject;

    [SerializeField]
    private UniversityUpdateRunner updateRunner;

    /// <summary>
    /// Created by the runner's start callback. A non-null value tells the end callback to remove
    /// the icon and show detailField again.
    /// </summary>
    private LoadingIcon loadingIcon;

    /// <summary>
    /// Base depth given to the remaining-time bar when it is first created, so SetDepth must be
    /// called before the first UpdateView with an open entry.
    /// </summary>
    private int remainingTimeDepth;
    private RemainingTimeBar remainingTimeBar;
    private RemainingCounter counter;

    private UniversityEntryModel universityEntry;
    private UniversityModel university;
    private AvatarModel selectAvatar;

    public Action OnCancel;
    public Action OnFinish;

    public void Initialize()
    {
        SetupUpdateRunner();
    }

    public void SetDepth(int remainingTimeDepth)
    {
        this.remainingTimeDepth = remainingTimeDepth;
    }

    public void SetAvatar(AvatarModel avatar)
    {
        // The university is the one holding an entry for this avatar, and the entry is the one
        // whose avatarId matches the avatar's id.
        university = IngameController.Instance.Universities.FindByEntryedAvatar(avatar);
        universityEntry = university.entries.Find(ue => ue.avatarId == avatar.id);
        selectAvatar = avatar;
    }

    private void SetRemainingTimer()
    {
        // The bar is generated and opened only once; later calls only rebind it to the new
        // counter.
        if (remainingTimeBar == null) {
            remainingTimeBar = SingletonBehaviour<UIManager>.Instance.GenerateUI<RemainingTimeBar>("UniversityEntryRemainTime");
            Util.Reparent(remainingTimePosObj, remainingTimeBar.gameObject);
            remainingTimeBar.BaseDepth = remainingTimeDepth;
            remainingTimeBar.Open();
        }
        // The old counter is stopped before it is replaced, so only one counter drives this view.
        if (counter != null) {
            RemainingTimeExecuter.StopTimer(counter);
        }
        if (university == null) {
            return;
        }
        counter = new RemainingCounter();
        // The counter runs over the entry window, from entryStartAt to entryEndAt.
        counter.Initialize(university.entryStartAt, university.entryEndAt);
        counter.OnCompleted = () => {
            if (OnFinish != null) {
                OnFinish();
            }
        };
        // Concentration and its drop timer change with time, so both labels are redrawn on every
        // tick.
        counter.OnProgress = () => {
            UpdateConcentrationLabel();
            UpdateConcentrationRemainTimeView();
        };
        RemainingTimeExecuter.StartTimer(counter);
        remainingTimeBar.Initialize(counter);
    }

    private void OnDestroy()
    {
        // Stops the executer from calling back into this destroyed view through the counter's
        // callbacks.
        if (counter != null) {
            RemainingTimeExecuter.StopTimer(counter);
        }
    }

    private void SetupUpdateRunner()
    {
        // When no university can take entries, the runner stays uninitialized, and its OnEnable
        // then starts no polling.
        if (!IngameController.Instance.Universities.ExistsCanEntry) {
            return;
        }
        updateRunner.Initialize(() => {
            // モデルの更新が完了するまで loading のみ表示する
            detailField.SetActive(false);
            loadingIcon = LoadingIcon.InstantiateTo(loading, false, LoadingIcon.Type.Default);
        }, () => {
            if (loadingIcon != null)
            {
                Destroy(loadingIcon.gameObject);
                detailField.SetActive(true);
            }
            UpdateView();
        });
    }

    public void UpdateView()
    {
        if (selectAvatar != null) {
            UpdateSummary();
        }
        // With no avatar, or once the entry period has ended, the aggregating object is shown in
        // place of the exam time, gauge and drop timer, and no timer is started.
        if (selectAvatar == null || university.IsEntryEnded) {
            SetEntryActive(false);
        } else {
            SetEntryActive(true);
            SetRemainingTimer();
            UpdateDynamicView();
        }
    }

    private void UpdateSummary()
    {
        UpdateConcentrationLabel();
        UpdateConcentrationRemainTimeView();
        universityNameLabel.text = university.MstUniversity.FullName;
        entryCountLabel.text = university.entryCount.ToString();
    }

    private void UpdateDynamicView()
    {
        judgeScore.Inithialize(university, universityEntry);
        judgeScore.AdjustJudgePosition();
    }

    private void SetEntryActive(bool enable)
    {
        examTime.SetActive(enable);
        gauge.SetActive(enable);
        concentrationRemainTimeObject.SetActive(enable);
        // The aggregating object is always the opposite of the three entry widgets.
        aggregatingObj.SetActive(!enable);
    }

    public void OnCancelButtonClicked()
    {
        var confirm = global::ConfirmWindow.GenerateYesNo(Localization.Get("UniversityEntryScore.Cancel.Confirm.Message"));
        confirm.DescriptionLabel.color = Color.white;
        confirm.onOK = delegate (ConfirmWindow d) {
            // On success the entry is dropped from the local collection, the farm's university
            // object cancels the avatar's entry, the countdown and polling stop, and OnCancel
            // fires. On conflict, only the message is shown.
            universityEntry.Cancel()
                .WithLock(UIManager.LockType.Normal)
                .Done(_ => {
                    IngameController.Instance.Universities.RemoveEntry(universityEntry);
                    // This local shadows the university field; it is the farm object, not the
                    // model.
                    var university = FarmRoot.FixedObjects.GetUniversity();
                    university.CancelEntry(selectAvatar);
                    if (counter != null) {
                        RemainingTimeExecuter.StopTimer(counter);
                    }
                    updateRunner.Stop();
                    if (OnCancel != null) {
                        OnCancel();
                    }
                })
                .Conflict(message => {
                    global::ConfirmWindow.GenerateOK(message);
                });
        };
    }


    /// <summary>
    /// Concentration Label の表示を更新する
    /// </summary>
    private void UpdateConcentrationLabel()
    {
        if (selectAvatar == null || university == null || universityEntry == null) {
            return;
        }
        concentrationLabel.text = university.CurrentConcentration(selectAvatar).ToString();
    }

    /// <summary>
    /// ConcentrationDown Label の表示更新時のメソッド
    /// </summary>
    private void UpdateConcentrationRemainTimeView()
    {
        if (selectAvatar == null || university == null || universityEntry == null) {
            return;
        }
        // Once entries close, the drop-time label is no longer updated and keeps its last text.
        if (!university.CanEntry) {
            return;
        }
        concentrationRemainTimeLabel.text = GameTimeHelper.GetTimeText(university.ConcentrationDownRemainingTime(selectAvatar, universityEntry), false, false);
    }
}
