/*
 * Shows one candidate NPC partner. Initialize fills in the name, the rank category, a
 * compatibility text and the idle animation, and adds a rarity effect for rare NPCs. The three
 * button handlers pass the model, or for the detail button the row's index, to public callbacks
 * that the owner assigns. A callback that is not assigned makes its button do nothing.
 */
using UnityEngine;
using System;

public class CityPartyPartnerItem : MonoBehaviour
{
    [SerializeField]
    private UIAvatarView avatarView;
    [SerializeField]
    private UIAvatarNameView avatarNameView;
    [SerializeField]
    private UILabel familyRankLabel;
    [SerializeField]
    private UILabel congenialityLabel;

    NpcAvatarModel avatarModel;
    /// <summary>
    /// The number that Initialize receives; the detail callback reports it in place of the model.
    /// </summary>
    int index;

    public Action<NpcAvatarModel> onProposal;
    public Action<int> onDetailButton;
    public Action<NpcAvatarModel> onPreviewDefaultCostume;

    public void Initialize(NpcAvatarModel model, int num)
    {
        avatarModel = model;
        index = num;

        // 名前
        avatarNameView.Initialize(avatarModel);

        // 爵位
        familyRankLabel.text = MstRankDecorator.CategoryName(avatarModel.rankLevel);

        // 相性
        var relationship = string.Empty;
        // The dreamboat relationship uses text formatted with the current city's name, and every
        // other value uses the shared relationship string.
        if (avatarModel.relationship == NpcAvatarModel.Relationship.dreamboat)
        {
            relationship = Localization.Format("TreadShip.CityParty.Partner.Dreamboat", Game.User.TradeShip.CurrentCity.MstCity.Name);
        }
        else
        {
            relationship = BringFriendDecorator.GetRelationshipString(avatarModel.relationship);
        }
        congenialityLabel.text = relationship;

        // アバター
        avatarView.Load(avatarModel);
        avatarView.Control.ChangeAnimation(AnimationRequest.Avatar.Idle("CityParty"));
        // The effect is instantiated under the avatar view and placed at the view's Center.
        if (model.IsRare)
        {
            var prefab = SharedPrefab.Find("UIEffRarity");
            var effect = prefab.InstantiateTo(avatarView.transform);
            effect.transform.localPosition = avatarView.Center;
        }
    }

    public void OnProposalButton()
    {
        if (onProposal != null)
        {
            onProposal(avatarModel);
        }
    }

    public void OnDetailButton()
    {
        // The null check lets the row be used without a detail handler.
        if (onDetailButton != null)
        {
            onDetailButton(index);
        }
    }

    public void OnDefaultCostumeButton()
    {
        if (onPreviewDefaultCostume != null)
        {
            onPreviewDefaultCostume(avatarModel);
        }
    }
}
