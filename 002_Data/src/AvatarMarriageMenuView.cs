/*
 * Popup menu for one avatar, placed at a target's position. It toggles the avatar's marriage
 * activity, opens its proposals, or fetches its marriage URL and shows the picture share window.
 * Initialize has to run first, because every handler reads the stored avatar. Both the toggle and
 * the URL are refused for avatars too old to have a family, and a comment window is shown instead.
 * During the tutorial only the offer button stays usable, and it carries a tap indicator.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UniRx;

public class AvatarMarriageMenuView : BaseUI
{
    [SerializeField]
    private UIButton marriageActivityButton;
    [SerializeField]
    private GameObject marriageActivityCheck;
    [SerializeField]
    private UISprite marriageActivityCheckBox;

    [SerializeField]
    private UIButton marriageOfferButton;
    [SerializeField]
    private Badge marriageButtonBadge;

    [SerializeField]
    private UIButton copyURLButton;

    private AvatarModel avatar;

    public System.Action OnToggledMarriageActivity;
    public System.Action OnMarrigeOfferButton;

    public void Initialize(Transform target, AvatarModel avatar)
    {
        transform.position = target.position;

        this.avatar = avatar;

        MarriageActivityCheckActive = avatar.marriageActivity;

        // The offer button and badge depend on the number of offered proposals for this avatar.
        // With none, the button is disabled and the badge count is 0.
        var unreadProposals = Game.User.Proposals.SelectOfferedModels(avatar);
        marriageOfferButton.isEnabled = unreadProposals.Count > 0;
        marriageButtonBadge.Count = unreadProposals.Count;

        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            SetupForTutorial();
        }
    }

    private void SetupForTutorial()
    {
        marriageActivityButton.isEnabled = false;
        copyURLButton.isEnabled = false;

        // The indicator sits 30 units above the offer button, points down and carries a tap label.
        // It is then moved into the button's parent object.
        var indicator = Tutorial.IndicatorFactory.GenerateForUI(marriageOfferButton.gameObject, new Vector2(0, 30), Indicator.Direction.Down, true, Indicator.LabelType.Tap);
        Util.Reparent(marriageOfferButton.transform.parent.gameObject, indicator.gameObject);
    }

    public void OnCancel()
    {
        Close();
    }

    public void OnMarriageActivityButtonClick()
    {
        ToggleMarriageActivity();
    }

    /// <summary>
    /// Closes the menu before handing off to OnMarrigeOfferButton.
    /// </summary>
    public void OnMarriageOfferButtonClick()
    {
        Close();

        OnMarrigeOfferButton();
    }

    public void OnCopyURLButtonClick()
    {
        ShowAvatarCode();
    }

    /// <summary>
    /// Write-only. Disabling the button also grays the checkbox sprite, and enabling it restores
    /// white.
    /// </summary>
    bool MarriageActivityButtonEnable
    {
        set
        {
            marriageActivityButton.isEnabled = value;
            marriageActivityCheckBox.color = !value ? Color.gray : Color.white;
        }
    }

    /// <summary>
    /// Write-only. Shows or hides the check mark.
    /// </summary>
    bool MarriageActivityCheckActive
    {
        set
        {
            marriageActivityCheck.SetActive(value);
        }
    }

    void ShowCanNotMarriageActive()
    {
        // 思春期ではない旨メッセージ
        AvatarCommentWindow window = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>("AvatarCommentWindow", null);
        window.Initialize(avatar, Localization.Get("AvatarDetailView.CanNotMarriageActive.AvatarMessage"), Localization.Get("AvatarDetailView.CanNotMarriageActive.Text"), AnimationRequest.Avatar.Idle());
    }

    void ToggleMarriageActivity()
    {
        // Blocked only when the avatar is too old and activity is off, so a too-old avatar whose
        // activity is on can still turn it off.
        if (avatar.IsTooOldToHaveFamily && !avatar.MarriageActivity)
        {
            ShowCanNotMarriageActive();
            return;
        }

        // The button is disabled while the request runs, under a transparent UI lock. On success
        // it is re-enabled and the check mark shows the returned state.
        this.MarriageActivityButtonEnable = false;
        avatar.ToggleMarriageActivity()
            .Done(
                activity =>
                {
                    this.MarriageActivityButtonEnable = true;
                    this.MarriageActivityCheckActive = activity;
                    if (OnToggledMarriageActivity != null) OnToggledMarriageActivity();
                }
            )
            .WithLock(UIManager.LockType.Transparent)
            .AddTo(this);
    }

    void ShowAvatarCode()
    {
        // Unlike the toggle, this refuses every too-old avatar, whatever its activity state.
        if (avatar.IsTooOldToHaveFamily)
        {
            ShowCanNotMarriageActive();
            return;
        }

        // Three success handlers follow. They re-enable the button, copy the URL to the clipboard,
        // and present MarriagePictureConfirmWindow with the avatar and URL.
        copyURLButton.isEnabled = false;

        avatar.MarriageUrl().WithLock(UIManager.LockType.Normal)
        .Done(
            uri =>
            {
                copyURLButton.isEnabled = true;
            }
        ).Done(
            uri =>
            {
                UniPasteBoard.SetClipBoardString(uri.ToString());
            }
        ).Done(
            uri =>
            {
                MarriagePictureConfirmWindow window = SingletonBehaviour<UIManager>.Instance.PresentUI<MarriagePictureConfirmWindow>();
                window.Initialize(avatar, uri.ToString());
            }
        )
        .AddTo(this);
    }
}
