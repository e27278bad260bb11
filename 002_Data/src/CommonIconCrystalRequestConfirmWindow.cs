/*
 * Crystal-spending confirm dialog with an icon, optional skill and notice lines, an optional item
 * count and an optional costume pattern background. Initialize must run first. It sets the crystal
 * request, which drives the inherited crystal preview and the charge check on OK. It also fills
 * the localized diamond-use button texts and hides the optional lines that are empty.
 */
using UnityEngine;

public class CommonIconCrystalRequestConfirmWindow : CrystalRequestConfirmWindow {
	[SerializeField]
	private UILabel noticeMessageLabel;
	[SerializeField]
	private SpriteIcon icon;
	[SerializeField]
	private SpriteIcon costumePatternBgIcon;
	[SerializeField]
	private UIGrid labelGrid;
	[SerializeField]
	private UILabel skillPoorLabel;
	[SerializeField]
	private UILabel decorationItemAmountLabel;

	/// <summary>
	/// The skillPoorLabel parameter is a string that shadows the field of the same name; it is only
	/// handed to SetSkillPoorLabel.
	/// </summary>
	public void Initialize(CrystalRequest crystalRequest, string iconPath, string message, string skillPoorLabel = null, string noticeMessage = null) {
		CrystalRequest = crystalRequest;
		
		UpdateView(message, Localization.Get("UI.Ingame.Common.Confirm.DiamondUse.Yes"), Localization.Get("UI.Ingame.Common.Confirm.DiamondUse.No"));

		SetSkillPoorLabel(skillPoorLabel);
		SetNoticeMessage(noticeMessage);
		// The item amount stays hidden unless SetItemAmountLabel is called later. The grid is
		// repositioned after the lines are toggled so the hidden ones leave no gap.
		decorationItemAmountLabel.gameObject.SetActive(false);
		labelGrid.Reposition();
		
		icon.Load(iconPath);
	}

	private void SetSkillPoorLabel(string message) {
		if (!string.IsNullOrEmpty(message)) {
			skillPoorLabel.text = message;
		} else {
			skillPoorLabel.text = string.Empty;
			skillPoorLabel.gameObject.SetActive(false);
		}
	}

	private void SetNoticeMessage(string message) {
		if (!string.IsNullOrEmpty(message)) {
			noticeMessageLabel.text = message;
		} else {
			noticeMessageLabel.text = string.Empty;
			noticeMessageLabel.gameObject.SetActive(false);
		}
	}

	public void SetItemAmountLabel(int amount) {
		decorationItemAmountLabel.text = amount.ToString();
		decorationItemAmountLabel.gameObject.SetActive(true);
	}

	public void SetIcon(string path) {
		icon.Load(path);
	}

	public void SetCostumePatternBgIcon(string path) {
		costumePatternBgIcon.gameObject.SetActive(true);
		costumePatternBgIcon.Load(path);
	}
}
