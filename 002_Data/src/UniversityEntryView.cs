/*
 * Builds the university entry screen around the avatar turn view and wires the UniversityGift and
 * UniversityEntryScore panels to the avatar shown there. Switching avatars points both panels at
 * the new avatar and then refreshes the period label, the score and the gifts. A gift result
 * refreshes the score, applies any stat gain and plays a concentration up or down effect.
 * Cancelling an entry raises OnEntryCancel and navigates back, and the score's OnFinish refreshes
 * the whole screen.
 */
using System;
using UnityEngine;

public class UniversityEntryView : BaseUI
{
    [SerializeField]
    private Prefab avatarTurnViewPrefab;

    [SerializeField]
    private Transform avatarTurnViewPosition;

    [SerializeField]
    private UniversityEntryScore universityEntryScore;

    [SerializeField]
    private UniversityGift universityGift;

    [SerializeField]
    private UniversityPeriodLabel periodLabel;

    private AvatarModel selectAvatar;
    private UniversityAvatarTurnView avatarTurnView;
    public Action OnEntryCancel;

    public void Initialize(AvatarModel avatar)
    {
        selectAvatar = avatar;
        // Only workers that hold an entry in some university can be browsed.
        var avatars = SingletonBehaviour<AvatarManager>.Instance.Workers.FindAll(
            (AvatarModel a) => IngameController.Instance.Universities.ExistEntryingAvatar(a));
        avatars.SortBirthday(true);
        avatars.HeadToFirst();
        avatarTurnView = avatarTurnViewPrefab.InstantiateTo<UniversityAvatarTurnView>(avatarTurnViewPosition);
        avatarTurnView.Initialize(avatar, avatars);
        avatarTurnView.OnChangeAvatar = delegate(int index, AvatarModel avatarModel) {
            selectAvatar = avatarModel;
            universityGift.SetAvatar(avatarModel);
            universityEntryScore.SetAvatar(avatarModel);
            UpdateUniversityEntry();
        };
        avatarTurnView.onDetailButton = delegate(AvatarModel a) {
            var windowView = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarWidgetView>().Initialize(a);
            // After the detail window goes away, the gift list is fetched again instead of reusing
            // the cached list.
            windowView.OnDisappearing = delegate {
                universityGift.UpdateView(true);
            };
            navigation.BaseUI.AddChild(windowView, true);
            navigation.PushUI(windowView, true);
        };
        // Both panels get a depth one above this view's highest, so the timer widgets they create
        // are drawn above it.
        universityGift.SetDepth(MaxDepth + 1);
        universityEntryScore.SetDepth(MaxDepth + 1);
        universityGift.onGiftUpdate = delegate(int concentrationChange, UniversityEntryModel.GiftUpdate.IncreasedStatuses? increasedStatus) {
            universityEntryScore.UpdateView();
            if (increasedStatus != null) {
                ApplyParamUpOrIncreaseExp((UniversityEntryModel.GiftUpdate.IncreasedStatuses)increasedStatus);
            }
            // A positive change plays the up effect and a negative change plays the down effect;
            // zero plays nothing.
            if (concentrationChange > 0) {
                avatarTurnView.ShowConcentrateUpEffect(concentrationChange);
            } else if (concentrationChange < 0) {
                avatarTurnView.ShowConcentrateDownEffect(concentrationChange);
            }
        };
        universityEntryScore.Initialize();
        universityEntryScore.OnCancel = delegate {
            if (OnEntryCancel != null) {
                OnEntryCancel();
            }
            if (navigation != null) {
                navigation.Back(true);
            }
        };
        universityEntryScore.OnFinish = delegate {
            UpdateUniversityEntry();
        };

        // The first avatar is set only after every callback is wired, and UpdateUniversityEntry
        // then draws the initial state.
        universityGift.SetAvatar(avatar);
        universityEntryScore.SetAvatar(avatar);
        UpdateUniversityEntry();
    }

    /// <summary>
    /// ExpPoint grants 1 exp launched from the avatar position. Each named stat is raised by 1 on the
    /// local model and shown with its effect.
    /// </summary>
    void ApplyParamUpOrIncreaseExp(UniversityEntryModel.GiftUpdate.IncreasedStatuses increasedStatus)
    {
        if (increasedStatus == UniversityEntryModel.GiftUpdate.IncreasedStatuses.ExpPoint)
        {
            Vector3 origin = this.avatarTurnViewPosition.position;
            // One exp is launched from the turn view's position.
            IngameController.Instance.AddExp(1, origin, IconLauncher.Type.Homing);
        }
        else if (increasedStatus == UniversityEntryModel.GiftUpdate.IncreasedStatuses.Intelligence)
        {
            avatarTurnView.ShowIntelligenceUpEffect(1);
            // Only the local avatar model is raised here, matching the +1 effect shown.
            selectAvatar.ability.intelligence++;
        }
        else if (increasedStatus == UniversityEntryModel.GiftUpdate.IncreasedStatuses.Vitality)
        {
            avatarTurnView.ShowVitalityUpEffect(1);
            selectAvatar.ability.vitality++;
        }
        else if (increasedStatus == UniversityEntryModel.GiftUpdate.IncreasedStatuses.Charm)
        {
            avatarTurnView.ShowCharmUpEffect(1);
            selectAvatar.ability.charm++;
        }
    }

    private void UpdateUniversityEntry()
    {
        // The score is refreshed before the gifts; the gifts reuse their cached list.
        periodLabel.ShowCurrentPeriod();
        universityEntryScore.UpdateView();
        universityGift.UpdateView(false);
    }

    public void OnBackButton()
    {
        if (navigation != null) {
            navigation.Back(true);
        }
    }
}
