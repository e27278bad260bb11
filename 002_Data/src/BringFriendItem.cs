/*
 * One row in a list of NPC avatars: Initialize fills the name, rank category, relationship text
 * and either the newcomer campaign view or the background, then loads the avatar view, adding a
 * rarity idle animation and effect for rare avatars. The buttons pass the stored model or index to
 * callbacks assigned by the owner and do nothing while a callback is unset.
 */
using UnityEngine;

public class BringFriendItem : MonoBehaviour {
	[SerializeField]
	private UIAvatarView avatarView;
	[SerializeField]
	private UIAvatarNameView avatarNameView;
	[SerializeField]
	private UILabel familyRankLabel;
	[SerializeField]
	private UILabel congenialityLabel;
	[SerializeField]
	private NewComerCampaignView campaignView;
	[SerializeField]
	private GameObject backGround;

	private NpcAvatarModel avatarModel;
	/// <summary>
	/// The position given by the caller, handed back unchanged by the detail button.
	/// </summary>
	private int index;
	public System.Action<NpcAvatarModel> onProposal;
	public System.Action<int> onDetailButton;
	public System.Action<NpcAvatarModel> onPreviewDefaultCostume;

	public void Initialize(NpcAvatarModel model, int num) {
		avatarModel = model;
		index = num;
		avatarNameView.Initialize(avatarModel);
		familyRankLabel.text = MstRankDecorator.CategoryName(avatarModel.rankLevel);
		congenialityLabel.text = BringFriendDecorator.GetRelationshipString(avatarModel.relationship);
		bool isNewComer = model.IsNewComer;
		campaignView.gameObject.SetActive(isNewComer);
		backGround.SetActive(!isNewComer);

		avatarView.Load(avatarModel, null);
		// The effect is created under the avatar view at its centre, and no reference to it is
		// kept.
		if(model.IsRare) {
			avatarView.AnimationRequest = AnimationRequest.Avatar.Idle("Rarity");
			Prefab prefab = SharedPrefab.Find("UIEffRarity");
			GameObject effect = prefab.InstantiateTo(avatarView.transform);
			effect.transform.localPosition = avatarView.Center;
		}
	}

	public void OnProposalButton() {
		if(onProposal != null)
			onProposal(avatarModel);
	}

	public void OnDetailButton() {
		if(onDetailButton != null)
			onDetailButton(index);
	}

	public void OnDefaultCostumeButton() {
		if(onPreviewDefaultCostume != null)
			onPreviewDefaultCostume(avatarModel);
	}
}
