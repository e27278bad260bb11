/*
 * Shows one participant's slot while avatars are chosen for a date. SetMine or SetTheirs first
 * puts the slot in the empty state, fills in rank and group name, and stores the prefab that
 * SetAvatar needs. SetAvatar then shows the chosen avatar, SetConfirmed and UnsetConfirmed toggle
 * the finished mark, and IsFinished reads it back. The isMine flag keeps the "selecting" text
 * hidden on the player's own slot in every state.
 */
using UnityEngine;

/// <summary>
/// アバター選択プレースホルダー
/// </summary>
public class LocationAvatarSelectPlaceHolder : MonoBehaviour
{
	[SerializeField] Transform uiAvatarPos;
	[SerializeField] NGUIAvatarIcon uiAvatarIcon;
	[SerializeField] UISprite emptyIcon;
	[SerializeField] StyledText selecting;
	[SerializeField] SpriteRenderer finishIcon;
	[SerializeField] UILabel nameLabel;
	[SerializeField] UILabel ageLabel;
	[SerializeField] UISprite maleIcon;
	[SerializeField] UISprite femaleIcon;
	[SerializeField] UILabel rankLabel;
	[SerializeField] UILabel familyNameLabel;

	/// <summary>
	/// Set by SetMine and never cleared, so a slot used for the player stays in that mode.
	/// </summary>
	bool isMine = false;
	/// <summary>
	/// Read only when SetAvatar builds the panel, so SetFlip has to come before SetAvatar to take
	/// effect.
	/// </summary>
	bool flip = false;
	AvatarPanel avatarPanel;
	Prefab uiAvatarPrefab;

	public void SetMine(LocationMatchingUserModel user, Prefab prefab)
	{
		this.isMine = true;
		this.uiAvatarPrefab = prefab;
		this.uiAvatarPos.gameObject.SetActive(false);
		this.emptyIcon.gameObject.SetActive(true);
		this.selecting.gameObject.SetActive(false);
		this.finishIcon.gameObject.SetActive(false);
		this.nameLabel.gameObject.SetActive(false);
		this.ageLabel.gameObject.SetActive(false);
		this.maleIcon.gameObject.SetActive(false);
		this.femaleIcon.gameObject.SetActive(false);
		this.rankLabel.text = MstRankDecorator.RankText(user.MstRank, isNewLine: false);
		// 所属グループ
		this.familyNameLabel.text = UserDecorator.FamilyName(user);
	}

	public void SetTheirs(LocationMatchingUserModel user, Prefab prefab)
	{
		this.uiAvatarPrefab = prefab;
		this.uiAvatarPos.gameObject.SetActive(false);
		this.selecting.gameObject.SetActive(true);
		this.emptyIcon.gameObject.SetActive(true);
		this.finishIcon.gameObject.SetActive(false);
		this.nameLabel.gameObject.SetActive(false);
		this.ageLabel.gameObject.SetActive(false);
		this.maleIcon.gameObject.SetActive(false);
		this.femaleIcon.gameObject.SetActive(false);
		this.rankLabel.text = MstRankDecorator.RankText(user.MstRank, isNewLine: false);
		// 所属グループ
		this.familyNameLabel.text = UserDecorator.FamilyName(user);
	}

	public void SetFlip(bool flip)
	{
		this.flip = flip;
	}

	public void SetAvatar(AvatarModel avatar, AnimationRequest animRequest)
	{
		this.uiAvatarPos.gameObject.SetActive(true);
		this.emptyIcon.gameObject.SetActive(false);
		this.selecting.gameObject.SetActive(!this.isMine);
		this.nameLabel.gameObject.SetActive(true);
		this.ageLabel.gameObject.SetActive(true);

		if (this.avatarPanel == null)
		{
			// The panel is created once, on the first call, using the prefab stored by SetMine or
			// SetTheirs. Later calls reinitialize the same panel with the new avatar.
			this.avatarPanel = this.uiAvatarPrefab.InstantiateTo<AvatarPanel>(this.uiAvatarPos);
		}
		this.avatarPanel.Option = new AvatarPanel.IconOption() { head = true, marriageActivity = true };
		this.avatarPanel.Initialize(avatar,
			flip: this.flip,
			animRequest: animRequest
			);
		this.avatarPanel.SetScale(1.5f);
		// Links the NGUI icon to the new panel's control, so the icon follows the avatar that is
		// now shown.
		this.uiAvatarIcon.SetNGUIAvatar(this.avatarPanel.Control);
		this.nameLabel.text = avatar.name;
		this.ageLabel.text = Localization.Format("Common.Avatar.AgeText", avatar.Age);
		this.maleIcon.gameObject.SetActive(avatar.IsMale);
		this.femaleIcon.gameObject.SetActive(avatar.IsFemale);
	}

	public void ChangeAnimation(AnimationRequest animRequest)
	{
		// Does nothing until SetAvatar has created the panel.
		if (this.avatarPanel == null)
		{
			return;
		}

		var currentRequest = this.avatarPanel.Control.AnimationRequest;
		// Skips the change only when both name and overrideName match the current request, so an
		// unchanged animation is not restarted.
		if (currentRequest.name == animRequest.name)
		{
			if (this.avatarPanel.Control.AnimationRequest.overrideName == animRequest.overrideName)
			{
				return;
			}
		}
		this.avatarPanel.Control.ChangeAnimation(animRequest);
	}

	public void SetConfirmed()
	{
		this.selecting.gameObject.SetActive(false);
		this.finishIcon.gameObject.SetActive(true);
	}

	public void UnsetConfirmed()
	{
		this.selecting.gameObject.SetActive(!this.isMine);
		this.finishIcon.gameObject.SetActive(false);
	}

	public bool IsFinished
	{
		// True only between SetConfirmed and UnsetConfirmed, because nothing else turns the finish
		// icon on.
		get { return this.finishIcon.gameObject.activeSelf; }
	}
}
