/*
 * Shows the avatars made in the confirm step, one model in each UIAvatarView, and enables OK only
 * when the views report ready. OK pushes the start view onto the same navigation. Initialize must
 * run before Start, because the coroutine reads avatarModels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class BrotherView : BaseUI
{
    #region [Property & Field] Private
    private AvatarCreateStartView startView;
    private AvatarModel[] avatarModels;
    #endregion

    #region [Property & Field] Unity
    [SerializeField] private UIButton okButton;
    [SerializeField] private UIAvatarView[] avatarViews;
    #endregion

    #region [Public Methods] Unity
    public void Initialize(AvatarModel[] models)
    {
        this.avatarModels = models;
    }

    private void Start()
    {
        StartCoroutine(this.LoadAvatar());
    }

    private IEnumerator LoadAvatar()
    {
        this.okButton.isEnabled = false;

        var index = 0;
        // Models beyond the number of views are skipped; with fewer models, the remaining views
        // receive none.
        foreach (var model in this.avatarModels)
        {
            if (this.avatarViews.Length <= index)
            {
                break;
            }
            var avatarView = this.avatarViews[index];
            avatarView.Load(model);
            ++index;
        }

        // Checks IsLoaded once per frame while OK stays disabled.
        while (!this.IsLoaded())
        {
            yield return null;
        }

        this.okButton.isEnabled = true;
    }

    private bool IsLoaded()
    {
        foreach (var avatarView in this.avatarViews)
        {
            if (!avatarView.IsReady)
            {
                return false;
            }
        }
        return true;
    }

    public void OnOkButton()
    {
        // Disabled at once so the start view cannot be pushed twice.
        this.okButton.isEnabled = false;

        this.startView = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarCreateStartView>("AvatarCreate_04_Start");
        this.navigation.BaseUI.AddChild(this.startView);
        this.navigation.PushUI(this.startView);
    }
    #endregion
}
