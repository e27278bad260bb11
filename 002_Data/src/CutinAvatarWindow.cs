/*
 * Plays a cut-in showing one or two avatars, each with name, age and gender icons, and each side
 * wired from its own serialized fields. Initialize applies the cut-in type, fills both sides and
 * shifts the curtain panel's render queue. InitializeProposalReject builds a ProposeFail cut-in
 * and adds an optional rejection message.
 */
using UnityEngine;

public class CutinAvatarWindow : CutinWindowBase
{
    const int FirstAssignNum = 0;
    const int SecondAssignNum = 1;

    const int defaultRenderQueue = 3000;

    [SerializeField]
    UIAvatarView firstAvatarView;

    [SerializeField]
    UILabel firstNameLabel;

    [SerializeField]
    UILabel firstAgeLabel;

    [SerializeField]
    GameObject firstMaleIcon;

    [SerializeField]
    GameObject firstFemaleIcon;

    [SerializeField]
    bool firstFrip;

    [SerializeField]
    UIAvatarView secondAvatarView;

    [SerializeField]
    UILabel secondNameLabel;

    [SerializeField]
    UILabel secondAgeLabel;

    [SerializeField]
    GameObject secondMaleIcon;

    [SerializeField]
    GameObject secondFemaleIcon;

    [SerializeField]
    bool secondFrip;

    [SerializeField]
    GameObject rejectMessageObject;

    [SerializeField]
    UILabel rejectMessageLabel;

    [SerializeField]
    UIPanel curtainPanel;

    /// <summary>
    /// Control of the last avatar loaded; when there are two avatars, it ends up holding the second
    /// one's.
    /// </summary>
    NGUIAvatarControl control;

    public void Initialize(CutinType cutinType, AvatarModel first, AvatarModel second = null)
    {
        ReceiveSettings(cutinType);
        AvatarSetUI(first, firstFrip, FirstAssignNum, firstAvatarView, firstNameLabel, firstAgeLabel, firstMaleIcon, firstFemaleIcon);
        AvatarSetUI(second, secondFrip, SecondAssignNum, secondAvatarView, secondNameLabel, secondAgeLabel, secondMaleIcon, secondFemaleIcon);
        if (curtainPanel != null)
        {
            // Shifts the curtain by how far this window's base render queue sits from 3000; for
            // example, a base of 3100 raises it by 100.
            var definitionRenderQueue = BaseRenderQueue - defaultRenderQueue;
            curtainPanel.startingRenderQueue += definitionRenderQueue;
        }
    }

    public void InitializeProposalReject(AvatarModel first, AvatarModel second, int? mstRejectMessageId)
    {
        Initialize(CutinType.ProposeFail, first, second);

        // With no message id the message object is hidden; otherwise its text is looked up by that
        // id.
        if (!mstRejectMessageId.HasValue)
        {
            rejectMessageObject.SetActive(false);
        }
        else {
            rejectMessageObject.SetActive(true);
            var rejectMessage = Model.MstProposalRejectMessage.FindByID((int)mstRejectMessageId);
            rejectMessageLabel.text = rejectMessage.Message;
        }
    }

    void AvatarSetUI(AvatarModel model, bool isFrip, int assignNumber,
        UIAvatarView avatarView, UILabel nameLabel, UILabel ageLabel,
        GameObject maleIcon, GameObject femaleIcon)
    {
        // A null model leaves that side untouched, which is how the optional second avatar is
        // skipped.
        if (model == null)
        {
            return;
        }

        // Each UI reference is optional, and missing ones are skipped.
        if (avatarView != null)
        {
            avatarView.Load(model, null);
            avatarView.Flip = isFrip;

            control = avatarView.Control as NGUIAvatarControl;
            // Passes the cut-in type and the side number (0 first, 1 second) to the avatar's
            // control.
            control.SwitchedToCutinAnimation(type, assignNumber);
        }

        if (nameLabel != null)
        {
            nameLabel.text = model.name;
        }

        if (ageLabel != null)
        {
            ageLabel.text = AvatarDecorator.AgeText(model, true);
        }

        if (maleIcon != null)
        {
            maleIcon.SetActive(model.IsMale);
        }

        if (femaleIcon != null)
        {
            femaleIcon.SetActive(model.IsFemale);
        }
    }

}
