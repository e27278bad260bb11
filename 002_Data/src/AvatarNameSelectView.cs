/*
 * First step of avatar creation: rejects blank names, then checks the name with
 * TutorialModel.CheckNickname. An accepted name is stored in AvatarCreateController, and the
 * confirm view is created, initialized and pushed onto the same navigation. A blank or rejected
 * name shows a ConfirmWindow, and closing it with OK clears the input.
 */
using System;
using UniRx;
using UnityEngine;

public class AvatarNameSelectView : BaseUI
{
    #region [Property & Field] Unity
    [SerializeField] private UIInput input;
    [SerializeField] private UIButton confirmButton;
    #endregion

    #region [Fields] Private
    private AvatarCreateConfirmView confirmView;
    #endregion

    #region [Public Methods] Unity
    public virtual void OnOKButtonClicked()
    {
        // The first test catches an empty string; the Trim test also catches input made only of
        // spaces, such as three spaces.
        if (this.input.value == string.Empty || this.input.value.Trim().Length == 0)
        {
            ConfirmWindow window =
                ConfirmWindow.Generate(Localization.Get("AvatarNameSelectView.UserName.NoChange"),
                                       Localization.Get("AvatarNameSelectView.UserName.Confirm.Close"));
            window.onOK = (ConfirmWindow c) => { this.input.value = string.Empty; };
        }
        else
        {
            // Disabled while the check is pending so the name cannot be sent twice; only the
            // Conflict path enables it again, because success moves on to the next view.
            this.confirmButton.isEnabled = false;

            TutorialModel.CheckNickname(input.value)
                .Done(_ =>
                {
                    this.confirmButton.isEnabled = false;
                    // The untrimmed input is stored as the user name.
                    AvatarCreateController.Instance.userName = this.input.value;
                    this.confirmView = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarCreateConfirmView>("AvatarCreate_02_Confirm");
                    this.confirmView.Initialize();
                    this.navigation.BaseUI.AddChild(this.confirmView);
                    this.navigation.PushUI(this.confirmView);
                })
                .Conflict(msg =>
                {
                    this.confirmButton.isEnabled = true;
                    ConfirmWindow window =
                        ConfirmWindow.Generate(Localization.Get("AvatarNameSelectView.UserName.Confirm.Failed"),
                                               Localization.Get("AvatarNameSelectView.UserName.Confirm.Close"));
                    window.onOK = (ConfirmWindow c) => { this.input.value = string.Empty; };
                })
                .AddTo(this);
        }
    }
    #endregion
}
