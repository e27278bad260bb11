/*
 * Shows one explorer heading out to a hunting facility. It picks the working animation from the
 * facility category, and shows that category's tool sprite and the rare text only when the
 * explorer uses a tool. It then loads the avatar and hands it to an NGUI icon.
 */
using UnityEngine;

public class ExplorerContent : MonoBehaviour
{
	[SerializeField]
	private UIAvatarView avatarView;
	[SerializeField]
	private SpriteRenderer itemIcon;
	[SerializeField]
	private NGUIAvatarIcon nguiAvatarIcon;
	[SerializeField]
	private GameObject rareText;
	[SerializeField]
	private Sprite hammer;
	[SerializeField]
	private Sprite gun;
	[SerializeField]
	private Sprite fishingRod;

	public void Initialize(FacilityModel.Explorer explorer, Model.MstFacility facility)
	{
		string animationType;
		switch (facility.Category)
		{
			case Model.FacilityCategory.Mine:
				animationType = "GoMine";
				if (explorer.useTool)
				{
					itemIcon.sprite = hammer;
				}
				break;
			case Model.FacilityCategory.Mountain:
				animationType = "GoMountain";
				if (explorer.useTool)
				{
					itemIcon.sprite = gun;
				}
				break;
			case Model.FacilityCategory.Sea:
				animationType = "GoSea";
				if (explorer.useTool)
				{
					itemIcon.sprite = fishingRod;
				}
				break;
			// Unknown categories log a warning and fall back to the mine animation.
			default:
				Debug.LogWarning("FacilityCategory is not huntingType.");
				animationType = "GoMine";
				itemIcon.enabled = false;
				break;
		}
		itemIcon.enabled = explorer.useTool;
		rareText.SetActive(explorer.useTool);

		// An avatar missing from AvatarManager is replaced by the butler dummy model, so the row
		// still shows a figure.
		AvatarModel avatar = SingletonBehaviour<AvatarManager>.Instance.FindModelByID(explorer.avatarId) == null ? DummyAvatarModelFactory.Butler() : explorer.Avatar;
		avatarView.Load(avatar, null);
		avatarView.AnimationRequest = AnimationRequest.Avatar.Working(animationType);
		nguiAvatarIcon.SetNGUIAvatar(avatarView.Control);
	}
}
