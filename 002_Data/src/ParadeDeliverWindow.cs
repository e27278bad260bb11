/*
 * Runs the delivery screen for the user's current noble. Initialize creates the avatar panel once,
 * shows a loading state, and reloads the noble from the server. UpdateView then shows either the
 * angry panel or the delivery panel. Both panels get UpdateView as their redraw callback, and the
 * delivery panel also gets Initialize so a delivery conflict reloads everything. Abandoning the
 * noble runs a tutorial insertion and two confirmations before ExitNobleAngry and Close.
 */
using UnityEngine;
using UniRx;

public class ParadeDeliverWindow : WindowUI
{
    [SerializeField] Prefab avatarPanelPrefab;
    [SerializeField] Transform avatarPanelRoot;
    [SerializeField] GameObject contents;
    [SerializeField] Transform loadingIconRoot;
    [SerializeField] UILabel navigationLabel;
    [SerializeField] UILabel avatarCommentLabel;
    [SerializeField] ParadeDeliverPanel deliverPanel;
    [SerializeField] ParadeAngryNoblePanel angryPanel;

    ParadeNobleModel noble;
    AvatarModel nobleAvatar;
    AvatarPanel avatarPanel;

    public void Initialize()
    {
        noble = Game.User.ParadeBundle.Parade.CurrentNoble;
        nobleAvatar = noble.ToAvatarModel();
        navigationLabel.text = Localization.Format("ParadeDeliverWindow.Navigation.Text", nobleAvatar.name);

        // The avatar panel is created only once, so calling Initialize again after a conflict
        // reuses it.
        if (avatarPanel == null)
        {
            avatarPanel = avatarPanelPrefab.InstantiateTo<AvatarPanel>(avatarPanelRoot);
            avatarPanel.Option = AvatarPanel.IconOption.None;
            avatarPanel.SetScale(1.5f);
        }

        SwitchLoading(true);
        // The reloaded model replaces the noble field before loading ends and the view is drawn.
        // nobleAvatar stays the one built before the reload.
        noble.Reload()
             .Done(n => noble = n)
             .Done(_ => SwitchLoading(false))
             .Done(_ => UpdateView())
             .Conflict(msg => ConfirmWindow.GenerateOK(msg))
             .AddTo(this);

    }

    void SwitchLoading(bool isLoading)
    {
        // Each call instantiates a loading icon under the root. When loading ends, the icon just
        // created is destroyed.
        var loadingIcon = LoadingIcon.InstantiateTo(loadingIconRoot.gameObject);
        loadingIconRoot.gameObject.SetActive(isLoading);
        contents.SetActive(!isLoading);

        if (!isLoading && loadingIcon != null)
        {
            loadingIcon.Destroy();
        }
    }

    void UpdateNobleView()
    {
        avatarCommentLabel.text = ParadeNobleDecorator.NobleEmotionalMessage(noble);
        avatarPanel.Initialize(nobleAvatar, null, true, AnimationRequest.Parade.FromEmotion(noble.CurrentEmotion));
    }

    void UpdateView()
    {
        // An angry noble gets the angry panel instead of delivery. Each panel is re-initialized on
        // every redraw.
        if (noble.IsAngry)
        {
            angryPanel.gameObject.SetActive(true);
            deliverPanel.gameObject.SetActive(false);
            angryPanel.Initialize(noble, this, avatarPanelRoot.transform, UpdateView);
        }
        else
        {
            angryPanel.gameObject.SetActive(false);
            deliverPanel.gameObject.SetActive(true);
            deliverPanel.Initialize(noble, this, UpdateView, Initialize);
        }

        UpdateNobleView();
    }

    public void OnAbortNobleButtonTap()
    {
        ConfirmExitNoble();
    }

    void ConfirmExitNoble()
    {
        // The ParadePenalty tutorial is inserted ahead of the first confirmation, which opens
        // inside its callback.
        SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.ParadePenalty, () =>
        {
            var confirmWindow = ConfirmAvatarCommentWindow.GenerateYesNo(Localization.Get("ParadeDeliverWindow.Abort.System.ConfirmMessage"),
                                                                              DummyAvatarModelFactory.Butler(),
                                                                              Localization.Get("ParadeDeliverWindow.Abort.Bulter.ConfirmMessage"));
            confirmWindow.DescriptionLabel.color = Color.white;
            confirmWindow.onOK = _ => ReConfirmExitNoble();
        });
    }

    void ReConfirmExitNoble()
    {
        var confirmWindow = ConfirmAvatarCommentWindow.GenerateYesNo(Localization.Get("ParadeDeliverWindow.Abort.System.ReConfirmMessage"),
                                                                          DummyAvatarModelFactory.Butler(),
                                                                          Localization.Get("ParadeDeliverWindow.Abort.Bulter.ReConfirmMessage"),
                                                                          AnimationRequest.Avatar.Hate());
        confirmWindow.DescriptionLabel.color = Color.white;
        // The noble is exited only after the second OK, and then the window closes.
        confirmWindow.onOK = _ => {
            ParadeManager.Instance.ExitNobleAngry();
            Close();
        };
    }
}
