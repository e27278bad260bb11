/*
 * Renders one selectable university tile in a list. Initialize and SetSelectAvatar store the
 * master row and the avatar, and UpdateView reads them to set the name and the dimmed or locked
 * state. OnTap plays the tap animation and passes the tile to the onSelect callback, which the
 * owner must assign before a tap.
 */
using UnityEngine;
using System;

public class SelectUniversityItem : MonoBehaviour
{
	const int minMultiLineLength = 4; // 大学の文字数がこれ以上なら折り返し確定

	[SerializeField]
	UILabel universityNameLabel;

	[SerializeField]
	GameObject halfTone;

	[SerializeField]
	GameObject selectObject;

	[SerializeField]
	Animator animator;

	[SerializeField]
	GameObject lockedUniversity;

	[SerializeField]
	UILabel lockMessageLabel;

	Model.MstUniversity mstUniversity;
	public Model.MstUniversity MstUniversity { get { return mstUniversity; } }

	public Action<SelectUniversityItem> onSelect;
	AvatarModel selectAvatar = null;

	public void Initialize (Model.MstUniversity mst)
	{
		mstUniversity = mst;
	}

	public void SetSelectAvatar (AvatarModel avatar)
	{
		selectAvatar = avatar;
	}

	public void UpdateView ()
	{
		var name = mstUniversity.Name;

		// A name of 4 or more characters goes through the localized format with the short name; a
		// 3-character name shows FullName instead.
		if (name.Length >= minMultiLineLength) {
			universityNameLabel.text = Localization.Format ("SelectUniversityItem.UniversityName", name);
		} else {
			universityNameLabel.text = mstUniversity.FullName;
		}

		var isLocked = mstUniversity.IsLocked ();
		var isActive = Game.User.IsActivateUniversity (mstUniversity);
		var isRequirementsMet = mstUniversity.IsRequirementsMet (selectAvatar);

		// Checks run in priority order: locked, then not activated, then requirements unmet for
		// the selected avatar. Only the first two show the lock overlay; the third only dims the
		// tile.
		if (isLocked) {
			halfTone.SetActive (true);
			lockedUniversity.SetActive (true);
			lockMessageLabel.text = Localization.Get ("SelectUniversityItem.LockedUniversity");
		} else if (!isActive) {
			halfTone.SetActive (true);
			lockedUniversity.SetActive (true);
			var required = mstUniversity.RequiredLevel;
			// A required level above 1 is shown as a level message; at 1 or below, the required
			// rank's category name is shown instead.
			if (required > 1) {
				lockMessageLabel.text = Localization.Format ("University.RequiredLevel.Message", required);
			} else {
				lockMessageLabel.text = MstRankDecorator.CategoryName (mstUniversity.RequiredRankLevel);
			}
		} else if (!isRequirementsMet) {
			halfTone.SetActive (true);
		} else {
			halfTone.SetActive (false);
		}
	}

	public void Select (bool isSelect)
	{
		selectObject.SetActive (isSelect);
	}

	public void OnTap ()
	{
		animator.Play ("Start");
		onSelect (this);
	}
}
