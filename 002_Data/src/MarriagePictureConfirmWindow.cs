/*
 * Shows a generated picture of an avatar inside a sized panel with a gender-specific background.
 * It offers a full-screen view, a Twitter post with a captured image, and a text-only LINE post.
 * Both posts format the marriage URL into a configured template. Initialize must run before the
 * button handlers, since they read pictureView, avatar and url. A SocialWorker object is created
 * on appear and destroyed on disappear. A failed post maps its result to a localization key and
 * shows an OK window, while a successful post shows nothing.
 */
using UniRx;
using UnityEngine;
using SWorker;

public class MarriagePictureConfirmWindow : WindowUI
{
    // ちびキャラを内包したコンテナを隠すためのパネル
    [SerializeField]
    private GameObject picture;
    [SerializeField]
    private UIPanel pictureContentsPanel;
    [SerializeField]
    private UIWidget pictureSize;

    // ちびキャラの背景画像を性別によって出し分けるための装飾
    [SerializeField]
    private UISprite backgroundMale;
    [SerializeField]
    private UISprite backgroundFemale;

    [SerializeField]
    private UIButton postLINEButton;
    [SerializeField]
    private Prefab socialWorkerPrefab;

    AvatarModel avatar;
    string url;

    private SocialWorker socialWorker;
    private MarriagePictureView pictureView;

     #region Public methods

    public void Initialize(AvatarModel avatar, string url)
    {
        this.avatar = avatar;
        this.url = url;

        // 撮影用デコレーション以外を生成し、撮影用のデコレーション内で表示を行う
        pictureView = SingletonBehaviour<UIManager>.Instance.GenerateUI<MarriagePictureView>();
        pictureView.Initialize(avatar);
        Util.Reparent(pictureContentsPanel.gameObject, pictureView.gameObject);
        // The picture view draws at the panel's depth and is sized to pictureSize's width and
        // height.
        pictureView.BaseDepth = pictureContentsPanel.depth;
        pictureView.SetTargetSize(pictureSize.width, pictureSize.height);

        // 性別に応じた背景画像を表示
        backgroundMale.gameObject.SetActive(avatar.IsMale);
        // IsMale and IsFemale are checked separately, so if neither holds, both backgrounds stay
        // hidden.
        backgroundFemale.gameObject.SetActive(avatar.IsFemale);
    }

    #endregion



    #region Overridden methods

    /// <summary>
    /// Creates the SocialWorker under this window and gives it the prefab's name before the base
    /// appear logic runs. OnDisappear destroys it after the base logic.
    /// </summary>
    protected override void OnAppear()
    {
        socialWorker = socialWorkerPrefab.InstantiateTo<SocialWorker>(this.transform);
        socialWorker.gameObject.name = socialWorkerPrefab.gameObject.name;

        base.OnAppear();
    }

    protected override void OnDisappear()
    {
        base.OnDisappear();

        if(socialWorker != null)
        {
            Destroy(socialWorker);
        }
    }

    #endregion



    #region Event handlers

    public void OnFullPictureButton()
    {
        ShowMarriagePictureWindow();
    }

    public void OnTwitterButton()
    {
        // The URL is passed as argument {0} to the configured Twitter template.
        var message = string.Format(Game.Mst.Config.UrlProposal.twitterMessage, url);

        // Posting waits for the capture callback, which supplies the image path.
        pictureView.CaptureImage((string imagePath) =>
        {
            PostTwitter(message, imagePath);
        });
    }

    public void OnLINEButton()
    {
        // The LINE post is formatted the same way, but without capturing an image.
        var message = string.Format(Game.Mst.Config.UrlProposal.lineMessage, url);
        PostLINEMessage(message);
    }

    public void OnOKButton()
    {
        Close();
    }

    #endregion



    #region Private methods

    private void ShowMarriagePictureWindow()
    {
        MarriagePictureFullScreen fullscreen = SingletonBehaviour<UIManager>.Instance.GenerateUI<MarriagePictureFullScreen>();
        // Opens the picture full screen, using the container's local position and the picture
        // view's scale, and pushes it on the navigation stack.
        fullscreen.Initialize(avatar, picture.transform.localPosition, pictureView.Scale);

        navigation.PushUI(fullscreen);
    }

    /// <summary>
    /// Twitterの投稿を行う
    /// </summary>
    private void PostTwitter(string message, string imagePath)
    {
        SocialWorker.PostTwitter(message, imagePath, result =>
        {
            string WindowMessage = null;

            // Success leaves the message null, so no window appears. NotAvailable and Failure each
            // pick a localization key. Any other result value also shows nothing.
            switch (result)
            {
                case SocialWorkerResult.Success:
                    break;

                case SocialWorkerResult.NotAvailable:
                    WindowMessage = "MarriagePictureConfirmWindow.Error.Twitter.NotAvailable";
                    break;

                case SocialWorkerResult.Failure:
                    WindowMessage = "MarriagePictureConfirmWindow.Error";
                    break;
            }

            // Fail時のメッセージ表示は呼出し元で行う
            if (!string.IsNullOrEmpty(WindowMessage))
            {
                var errorMessage = Localization.Get(WindowMessage);
                ConfirmWindow.GenerateOK(errorMessage);
            }
        });
    }

    /// <summary>
    /// LINE投稿実行
    /// </summary>
    /// <param name="message"></param>
    private void PostLINEMessage(string message)
    {
        // Passes null for the image, so only the text message is posted.
        SocialWorker.PostLine(message, null, result =>
        {
            string WindowMessage = null;

            switch (result)
            {
                case SocialWorkerResult.Success:
                    break;

                case SocialWorkerResult.NotAvailable:
                    WindowMessage = "MarriagePictureConfirmWindow.Error.LINE.NotAvailable";
                    break;

                case SocialWorkerResult.Failure:
                    WindowMessage = "MarriagePictureConfirmWindow.Error";
                    break;
            }

            // Fail時のメッセージ表示は呼出し元で行う
            if (!string.IsNullOrEmpty(WindowMessage))
            {
                var errorMessage = Localization.Get(WindowMessage);
                ConfirmWindow.GenerateOK(errorMessage);
            }
        });
    }

    #endregion
}
