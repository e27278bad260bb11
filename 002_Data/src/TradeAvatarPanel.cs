/*
 * Avatar panel variant that runs the base initialization and then shows a captain icon and a
 * sailor icon from two independent flags. Both icons can be visible at the same time.
 */
using System.Collections.Generic;
using UnityEngine;

public class TradeAvatarPanel : AvatarPanel
{
    [SerializeField] private GameObject captainIcon;
    [SerializeField] private GameObject sailorIcon;

    public void Initialize(AvatarModel avatarModel, bool isCaptain = false, bool isSailor = false, List<ProposalModel> proposalModels = null, bool flip = false, AnimationRequest? animRequest = null)
    {
        base.Initialize(avatarModel, proposalModels, flip, animRequest);
        ActivateIcon(isCaptain, isSailor);
    }

    public void ActivateIcon(bool isCaptain, bool isSailor)
    {
        // After HideIcon, each flag sets its own icon's active state directly, so the final
        // visibility follows the arguments.
        HideIcon();

        if (isCaptain)
        {
            captainIcon.SetActive(true);
        }
        else
        {
            captainIcon.SetActive(false);
        }

        if (isSailor)
        {
            sailorIcon.SetActive(true);
        }
        else
        {
            sailorIcon.SetActive(false);
        }
    }
}
