/*
 * Hosts BringFriendView as its root UI and controls how it closes. Outside the tutorial, the close
 * button or escape asks the butler to confirm, and on OK the schedule ignores its candidates
 * before the window really closes. In the tutorial the close button is hidden and closing does
 * nothing.
 */
using UnityEngine;
using UniRx;
using UniPromise;

public class BringFriendWindow : WindowUI
{
    BringFriendView listView;
    NpcSpouseScheduleModel schedule;
    AvatarModel avatarModel;

    [SerializeField]
    GameObject closeButton;

    public void Initialize(AvatarModel avatar, NpcSpouseScheduleModel schedule)
    {
        this.schedule = schedule;
        avatarModel = avatar;
        listView = SingletonBehaviour<UIManager>.Instance.GenerateUI<BringFriendView>();
        listView.Initialize(avatarModel, schedule);
        SetRootUI(listView);
    }

    public void InitializeForTutorial(AvatarModel avatar)
    {
        avatarModel = avatar;
        closeButton.SetActive(false);
        listView = SingletonBehaviour<UIManager>.Instance.GenerateUI<BringFriendView>();
        listView.InitializeForTutorial(avatarModel);
        SetRootUI(listView);
    }

    /// <summary>
    /// Reports escape as handled and sends it through the same confirm path as the close button.
    /// </summary>
    public override bool OnEscapeKeyPress(bool animation)
    {
        OnCloseButtonClicked();
        return true;
    }

    public override void OnCloseButtonClicked()
    {
        // Closing is also ignored while the window animates.
        if(SingletonBehaviour<TutorialManager>.Instance.InTutorial || IsAnimating)
        {
            return;
        }
            
        string message = Localization.Get("BringFriendWindow.ConfirmCloseDialog.Message");
        string ok = Localization.Get("BringFriendWindow.ConfirmCloseDialog.OK");
        string cancel = Localization.Get("BringFriendWindow.ConfirmCloseDialog.Cancel");
        AvatarConfirmWindow confirmWindow = AvatarConfirmWindow.GenerateAsButler(message, ok, cancel);
        confirmWindow.onOK = _ => {
            // The window closes only after IgnoreCandidates succeeds; no failure handler is
            // attached.
            schedule.IgnoreCandidates()
                .Done(_1 => base.OnCloseButtonClicked())
                .AddTo(this);
                };
    }
}
