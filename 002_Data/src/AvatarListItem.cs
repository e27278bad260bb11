/*
 * One row of the avatar list. It fills the name, age and gender icons from an AvatarModel, builds
 * an AvatarPanel preview under uiAvatarPos, and passes the avatar to OnSelect when the row is
 * tapped.
 */
using UnityEngine;
using System.Collections.Generic;

public class AvatarListItem : MonoBehaviour
{
    private AvatarModel avatar;
    private List<ProposalModel> proposals;

    [SerializeField]
    private UILabel nameLabel;

    [SerializeField]
    private UILabel ageLabel;

    [SerializeField]
    private GameObject maleIcon;

    [SerializeField]
    private GameObject femaleIcon;

    [SerializeField]
    private Prefab uiAvatarPrefab;

    [SerializeField]
    private GameObject uiAvatarPos;

    public System.Action<AvatarModel> OnSelect;

    public void Initialize(AvatarModel avatarModel, List<ProposalModel> proposalModels, bool isLoad = false)
    {
        this.avatar = avatarModel;
        this.proposals = proposalModels;
        this.nameLabel.text = this.avatar.name;
        this.ageLabel.text = AvatarDecorator.AgeText(this.avatar, true);
        this.maleIcon.SetActive(this.avatar.IsMale);
        this.femaleIcon.SetActive(this.avatar.IsFemale);
        
        // Removing the old children first means calling Initialize again on the same row replaces
        // the preview instead of adding a second panel.
        Util.DeleteAllChildren(this.uiAvatarPos.transform);
        AvatarPanel ap = Util.InstantiateTo<AvatarPanel>(this.uiAvatarPos, this.uiAvatarPrefab);
        ap.Initialize(this.avatar, this.proposals, false, null);
    }

    public void AvatarListItemsTap()
    {
        if (OnSelect != null)
        {
            OnSelect(this.avatar);
        }
    }
}
