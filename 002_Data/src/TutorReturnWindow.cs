/*
 * Shows the tutor currently on duty, with its avatar in the teacher idle animation, its
 * description and the remaining time, and offers a leave button. Leaving goes through a yes/no
 * dialog. On OK the window navigates back and then runs the callback given to Initialize.
 */
using UnityEngine;

public class TutorReturnWindow : WindowUI
{

    [SerializeField] private string hourStr;
    [SerializeField] private GameObject avatorPos;
    [SerializeField] private UILabel balloonLabel;
    [SerializeField] private UILabel timeLabel;

    private ConfirmWindow confirm;
	private System.Action onTap;

	public void Initialize(Model.MstTutor tutor, RemainingCounter counter, System.Action onTapCallBack)
    {
		this.onTap = onTapCallBack;
		NGUIAvatarControl avatorControl = AvatarManager.Avatars.GenerateNGUIControl(tutor.AvatarModel, this.avatorPos);
        string animationName = AvatarManager.NpcAvatars.GetTeacherAnimationName(tutor.AvatarModel.type);

        avatorControl.ChangeAnimation(AnimationRequest.Avatar.Idle(animationName));
        avatorControl.transform.localPosition = Vector3.zero;
        this.balloonLabel.text = tutor.Description;

        // The remaining time is read once from the counter, so this label shows a snapshot taken
        // at Initialize.
        this.timeLabel.text = GameTimeHelper.GetTimeText(counter.RemainSeconds, true, false);
    }

    public void OnReturnClicked()
    {
        // While this field holds a dialog, further clicks open nothing.
        if (this.confirm != null)
            return;

        this.confirm = ConfirmWindow.GenerateYesNo(
            Localization.Get("TutorReturnWindow.ConfirmMessage.Leave"));

        this.confirm.DescriptionLabel.color = Color.white;

        this.confirm.onOK = (ConfirmWindow d) =>
        {
            // Back runs before the callback, so the callback fires after this window has been
            // asked to leave.
            if (this.navigation != null)
                this.navigation.Back(true);

			if (this.onTap != null)
				this.onTap();
		};
    }
}
