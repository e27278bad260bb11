/*
 * Shows a family owner's profile: head avatar, rank, family name and roughly how long ago they
 * last accessed, with a return-home button for the current user and a visit button for anyone
 * else.
 */
using System;
using UnityEngine;

public class OwnerInfoView : MonoBehaviour
{

    [SerializeField]
    UILabel familyRankLabel;
    [SerializeField]
    UILabel userNameLabel;
    [SerializeField]
    UILabel lastAccessedAtLabel;
    [SerializeField]
    UIAvatarView avatarView;

    [SerializeField]
    GameObject otherVisitButton;
    [SerializeField]
    GameObject returnHomeButton;

    public Action<int> onVisitToButtonClick;

    UserProfileModel owner;

    /// <summary>
    /// Must be called before Start, which reads the stored owner to build the view.
    /// </summary>
    public void Initialize(UserProfileModel owner)
    {
        this.owner = owner;
    }

    void Start()
    {
        this.SetupView();
    }

    void SetupView ()
    {
        if (owner.Id == Game.User.Id)
        {
            returnHomeButton.SetActive(true);
        }
        else
        {
            otherVisitButton.SetActive(true);
        }

        avatarView.Load(owner.HeadAvatar);
        avatarView.Control.SyncAnimation(owner.HeadAvatar);

        // Rank text is set only when the owner has a rank record.
        if (owner.MstRank != null)
        {
            familyRankLabel.text = MstRankDecorator.RankText(owner.MstRank, isNewLine: false);
        }
        userNameLabel.text = UserDecorator.FamilyName(owner);

        // Seconds from the last access to now, turned into approximate text.
        int lastAccessedSeconds = GameTimeHelper.SubtractSeconds(GameTime.Now, owner.LastAccessedAt);
        lastAccessedAtLabel.text = GameTimeHelper.GetAboutTimeText(lastAccessedSeconds);
    }

    public void OnVisitToButtonClick()
    {
        if (onVisitToButtonClick != null)
        {
            // Passes the owner's id; the listener decides between going home and visiting.
            onVisitToButtonClick(owner.Id);
        }
    }
}
