/*
 * Hosts the bring-friend view as the window's root UI and controls how the window is closed.
 * During the tutorial the close button is hidden and closing is refused. Otherwise, closing asks
 * for confirmation, sends a pass request, and closes only after that request completes.
 */
using UnityEngine;
using System.Collections.Generic;
using UniPromise;
using UniRx;


public class ButlerBringFriendWindow : WindowUI
{
    private ButlerBringFriendView listView;
    private AvatarModel avatarModel;

    [SerializeField]
    private GameObject closeButton;

    public void Initialize(AvatarModel avatar, List<FianceAvatarModel> models)
    {
        avatarModel = avatar;

        // Activeをオフにするだけだとアニメーションが終わらないのでSetActive(false)
        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            closeButton.SetActive(false);
        }

        listView = SingletonBehaviour<UIManager>.Instance.GenerateUI<ButlerBringFriendView>();
        listView.Initialize(avatar, models);
        SetRootUI(listView);
    }
    /// <summary>
    /// エスケープキーを押してウィンドウを閉じるときはこちらが呼ばれる
    /// </summary>
    public override bool OnEscapeKeyPress(bool animation)
    {
        // Routes Escape through the same confirmation path as the close button.
        OnCloseButtonClicked();
        return true;
    }
    /// <summary>
    /// 閉じるボタン押したときこちらが呼ばれる
    /// </summary>
    public override void OnCloseButtonClicked()
    {
        // During the tutorial nothing happens, so the player has to finish the proposal flow.
        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            return;
        }

        var confirm = ConfirmWindow.GenerateYesNo(Localization.Get("ButlerBringFriend.ConfirmMessage.Pass"), null);
        confirm.DescriptionLabel.color = Color.white;

        // Cancel has no handler, so the window stays open. AddTo ties the request's callback to
        // this component's lifetime.
        confirm.onOK = (d) =>
        {
            Api.AvatarFianceApi.Pass(avatarModel)
                .Done(_ => { base.OnCloseButtonClicked(); }).AddTo(this); // このウィンドウを閉じる
        };
    }
}
