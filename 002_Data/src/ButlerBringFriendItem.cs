/*
 * One list row for a fiance candidate. Initialize fills the name, rank category and relationship
 * text. New comers get a campaign banner in place of the background, and rare candidates get a
 * rarity idle animation with an effect. The buttons forward to optional callbacks with the model
 * and/or index stored by Initialize; a null callback makes the button do nothing.
 */
using System;
using UnityEngine;
using UniRx;

public class ButlerBringFriendItem : MonoBehaviour
{
    [SerializeField]
    UIAvatarView avatarView;
    [SerializeField]
    UIAvatarNameView avatarNameView;
    [SerializeField]
    UILabel familyRankLabel;
    [SerializeField]
    UILabel congenialityLabel;
    [SerializeField]
    NewComerCampaignView campaignView;
    [SerializeField]
    GameObject backGround;

    [SerializeField]
    UIButton proposalButton;
    public UIButton ProposalButton
    {
        get
        {
            return proposalButton;
        }
    }

    [SerializeField]
    UIButton detailButton;
    public UIButton DetailButton
    {
        get
        {
            return detailButton;
        }
    }
    FianceAvatarModel avatarModel;

    /// <summary>
    /// Position given by the owning list, passed back to onProposal and onDetailButton.
    /// </summary>
    int index;

    public Action<FianceAvatarModel, int> onProposal;
    public Action<int> onDetailButton;
    public Action<FianceAvatarModel> onPreviewDefaultCostume;


    public void Initialize(FianceAvatarModel model, int num)
    {
        avatarModel = model;
        index = num;

        avatarNameView.Initialize(avatarModel);
        familyRankLabel.text = MstRankDecorator.CategoryName(avatarModel.rankLevel);
        congenialityLabel.text = BringFriendDecorator.GetRelationshipString(avatarModel.relationship);

        // The campaign view and the background are shown exclusively: one on, the other off.
        bool isNewComer = model.IsNewComer;
        campaignView.gameObject.SetActive(isNewComer);
        backGround.SetActive(!isNewComer);

        avatarView.Load(avatarModel);

        if(model.IsRare)
        {
            avatarView.AnimationRequest = AnimationRequest.Avatar.Idle("Rarity");
            // The rarity effect is placed at the avatar view's center.
            var prefab = SharedPrefab.Find("UIEffRarity");
            var effect = prefab.InstantiateTo(avatarView.transform);
            effect.transform.localPosition = avatarView.Center;
        }
    }

    public void OnProposalButton()
    {
        if(onProposal != null)
        {
            onProposal(avatarModel, index);
        }
    }

    public void OnDetailButton()
    {
        if(onDetailButton != null)
        {
            onDetailButton(index);
        }
    }

    public void OnDefaultCostumeButton()
    {
        if(onPreviewDefaultCostume != null)
        {
            onPreviewDefaultCostume(avatarModel);
        }
    }
}
