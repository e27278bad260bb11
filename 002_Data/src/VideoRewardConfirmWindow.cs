/*
 * Confirmation dialog for a video reward that shows either a crystal mushroom or a normal mushroom
 * variant, chosen by the user's current video reward state. UpdateView requests both icon sprites
 * and toggles icons and content blocks to match the variant. It then lets the base class fill in
 * the message and button labels.
 */
using UnityEngine;
using Modl = Model;

public class VideoRewardConfirmWindow : ConfirmWindow {

	[SerializeField] UI2DSprite crystalMushroomIcon;
	[SerializeField] UI2DSprite normalMushroomIcon;
	[SerializeField] GameObject crystalMushroomContents;
	[SerializeField] GameObject normalMushroomContents;

	public static VideoRewardConfirmWindow GenerateYesNo(string message, string okString = null, string cancelString = null) {
		// The message and button texts are applied by UpdateView right after creation.
		var d = Instanciate<VideoRewardConfirmWindow>(null);
		d.UpdateView(message, okString, cancelString);
		return d;
	}

	protected override void UpdateView(string message, string okString = null, string cancelString = null) {
		var crystalMushroomIconPath = "Icons/Item/VideoMushroom_00";
		var normalMushroomIconPath = "Icons/Item/VideoMushroom_01";
		// Each sprite callback checks for a null sprite and a missing icon reference before
		// assigning.
		SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(crystalMushroomIconPath,
			delegate(Sprite sprite) {
				if (sprite != null && crystalMushroomIcon != null) {
					crystalMushroomIcon.sprite2D = sprite;
				}
			});
		SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(normalMushroomIconPath,
			delegate(Sprite sprite) {
				if (sprite != null && normalMushroomIcon != null) {
					normalMushroomIcon.sprite2D = sprite;
				}
			});

		var isCrystalType = Game.User.VideoReward.IsCrystalMushroomType;
		if (crystalMushroomIcon != null) {
			crystalMushroomIcon.gameObject.SetActive(isCrystalType);
		}
		if (normalMushroomIcon != null) {
			normalMushroomIcon.gameObject.SetActive(!isCrystalType);
		}
		crystalMushroomContents.SetActive(isCrystalType);
		normalMushroomContents.SetActive(!isCrystalType);
		base.UpdateView(message, okString, cancelString);
	}
}
