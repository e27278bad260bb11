/*
 * Fills one selectable row for an avatar that could take over as head. It shows the avatar's name,
 * age, gender icon, its family relation to the current head and a freshly built avatar panel, then
 * passes detail and inherit button presses to whoever set the callbacks. Initialize must run
 * first, since both button handlers pass the stored model.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InheritAvatarItem : MonoBehaviour {

    private AvatarModel avatarModel;
    [SerializeField] private float avatarScale = 1.4f;
    [SerializeField] private Prefab uiAvatarPrefab;
    [SerializeField] private GameObject uiAvatarPos;
    [SerializeField] private UILabel avatarNameLabel;
    [SerializeField] private UILabel ageLabel;
    [SerializeField] private GameObject maleIcon;
    [SerializeField] private GameObject femaleIcon;
    [SerializeField] private GameObject relationObject;
    [SerializeField] private UILabel detailRelationshipLabel;

    public Action<AvatarModel> onDetail;
    public Action<AvatarModel> onInherit;

    public void Initialize(AvatarModel avatar, AvatarModel head, List<ProposalModel> proposals)
    {
        avatarModel = avatar;

        avatarNameLabel.text = avatar.name;
        ageLabel.text = AvatarDecorator.AgeText(avatar);

        maleIcon.SetActive(avatar.IsMale);
        femaleIcon.SetActive(avatar.IsFemale);

        var relation = AvatarDecorator.FamilyRelationBetweenText(head, avatarModel);
        // The relation object is only hidden here when the text is null or empty; nothing in this
        // class turns it back on.
        if (string.IsNullOrEmpty(relation)) relationObject.SetActive(false);

        detailRelationshipLabel.text = relation ?? string.Empty;

        // Old children are cleared before the new panel is made, so repeated Initialize calls do
        // not stack avatar panels.
        Util.DeleteAllChildren(uiAvatarPos.transform);
        var avatarPanel = Util.InstantiateTo<AvatarPanel>(uiAvatarPos, uiAvatarPrefab);
        avatarPanel.Initialize(avatarModel, proposals);
        avatarPanel.SetScale(avatarScale);
    }

    public void OnDetailButton()
    {
        if (onDetail != null) onDetail(avatarModel);
    }

    public void OnInheritButton()
    {
        if (onInherit != null) onInherit(avatarModel);
    }
}
