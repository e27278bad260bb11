using System;
using UnityEngine;

/// <summary>
/// アバターデート選択
/// </summary>
public class LocationAvatarSelectItem : MonoBehaviour
{
	[SerializeField] Prefab uiAvatarPrefab;
	[SerializeField] GameObject uiAvatarPos;
	[SerializeField] UILabel nameLabel;
	[SerializeField] UILabel ageLabel;
	[SerializeField] GameObject maleIcon;
	[SerializeField] GameObject femaleIcon;

	AvatarModel avatar;
	AvatarPanel avatarPanel;

	public Action<AvatarModel> onSelect;
	public Action<AvatarModel> onTabDetail;

	/// <summary>
	/// Builds a 1.1-scale avatar panel under uiAvatarPos, then fills in the name, the localized age
	/// text and whichever gender icon matches.
	/// </summary>
	public void Initialize(AvatarModel model)
	{
		// 情報設定
		this.avatar = model;

		// アバター描画
		this.avatarPanel = Util.InstantiateTo<AvatarPanel>(this.uiAvatarPos, this.uiAvatarPrefab);
		this.avatarPanel.Option = new AvatarPanel.IconOption() { head = true, marriageActivity = true };
		// Creates a new panel on every call, so each item is meant to be initialized once.
		this.avatarPanel.Initialize(this.avatar, flip: true,
			animRequest: AnimationRequest.Avatar.Idle());
		this.avatarPanel.SetScale(1.1f);

		// 名称、年齢描画
		this.nameLabel.text = this.avatar.name;
		this.ageLabel.text = Localization.Format("Common.Avatar.AgeText", this.avatar.Age);

		// アイコン
		this.maleIcon.SetActive(this.avatar.IsMale);
		this.femaleIcon.SetActive(this.avatar.IsFemale);
	}

	/// <summary>
	/// このアバターを選択する
	/// </summary>
	public void OnSelectButton()
	{
		// Both buttons pass the stored avatar to their callback, and do nothing if no callback is
		// set.
		if (this.onSelect != null)
		{
			this.onSelect(this.avatar);
		}
	}

	/// <summary>
	/// アバターステータス
	/// </summary>
	public void OnTabDetailButton()
	{
		if (this.onTabDetail != null)
		{
			this.onTabDetail(this.avatar);
		}
	}
}
