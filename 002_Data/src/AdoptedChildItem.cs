/*
 * Shows one candidate child for adoption as a list row. Initialize fills the name, age, gender
 * icons and four stat labels from an NpcAvatarModel. Start then spawns an AvatarPanel for that
 * same model under uiAvatarPos, so Initialize has to run before Unity calls Start or the panel is
 * built for a null model. Tapping the row's button reports the model and the row to
 * onAdoptedChild, and ButtonPushOff greys that button out.
 */
using System;
using UnityEngine;

public class AdoptedChildItem : MonoBehaviour {
	private NpcAvatarModel avatarModel;
	private AvatarPanel avatarPanel;
	[SerializeField] private Prefab uiAvatarPrefab;
	[SerializeField] private GameObject uiAvatarPos;
	[SerializeField] private UILabel avatarNameLabel;
	[SerializeField] private UILabel ageLabel;
	[SerializeField] private GameObject maleIcon;
	[SerializeField] private GameObject femaleIcon;
	[SerializeField] private UILabel physicalLabel;
	[SerializeField] private UILabel intellectLabel;
	[SerializeField] private UILabel personalityLabel;
	[SerializeField] private UILabel charmLabel;
	[SerializeField] private UIButton okButton;
	[SerializeField] private float avatarScale = 1.4f;

	public Action<NpcAvatarModel, AdoptedChildItem> onAdoptedChild;

	public void Initialize(NpcAvatarModel avatar) {
		this.avatarModel = avatar;
		this.avatarNameLabel.text = avatar.name;
		this.ageLabel.text = AvatarDecorator.AgeText(avatar, postFix: true);
		this.maleIcon.SetActive(avatar.IsMale);
		this.femaleIcon.SetActive(avatar.IsFemale);
		this.physicalLabel.text = AvatarDecorator.VitalityText(avatarModel);
		this.intellectLabel.text = AvatarDecorator.IntelligenceText(avatarModel);
		this.personalityLabel.text = AvatarDecorator.PersonalityText(avatarModel);
		this.charmLabel.text = AvatarDecorator.CharmText(avatarModel);
	}

	private void Start() {
		this.avatarPanel = Util.InstantiateTo<AvatarPanel>(this.uiAvatarPos, this.uiAvatarPrefab);
		avatarPanel.Initialize(avatarModel, null, false, null);
		avatarPanel.SetScale(avatarScale);
	}

	/// <summary>
	/// Forwards the panel's readiness. The panel exists only after Start has run, so poll this only
	/// from then on.
	/// </summary>
	public bool IsReady {
		get { return avatarPanel.IsReady; }
	}

	public void OnAdoptedChildButton() {
		if (this.onAdoptedChild != null) {
			this.onAdoptedChild(this.avatarModel, this);
		}
	}

	public void ButtonPushOff() {
		this.okButton.isEnabled = false;
	}
}
