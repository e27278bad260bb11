/*
 * Shows one university tile in the top-graduate grid with its name, lock overlay, graduate count
 * and last graduate's avatar. Initialize sets an empty user record and a count of "0".
 * SetUserUniversity must replace that record before Unity calls Start, where UpdateAvatarView
 * reads it once.
 */
using System;
using UnityEngine;
using Model;

public class UniversityTopGraduateItem : MonoBehaviour
{
	[SerializeField]
	GameObject nguiAvatarPos;

	[SerializeField]
	NGUIAvatarIcon avatarIcon;

	[SerializeField]
	GameObject blankAvatarObject;

	[SerializeField]
	GameObject universityNameObject;

	[SerializeField]
	StyledText universityName;

	[SerializeField]
	GameObject graduateCountObject;

	[SerializeField]
	UILabel graduateCount;

	[SerializeField]
	GameObject lockedUniversity;

	MstUniversity mstUniversity;
	UniversityModel.UserUniversity userUniversity;
	Action<MstUniversity> onTapItem;

	public void Initialize (MstUniversity mst, Action<MstUniversity> onTap)
	{
		mstUniversity = mst;
		onTapItem = onTap;

		universityName.text = mstUniversity.FullName;
		universityName.ApplyStyle ();
		graduateCount.text = "0";

		userUniversity = new UniversityModel.UserUniversity();
	}

	public void SetUserUniversity (UniversityModel.UserUniversity uu)
	{
		userUniversity = uu;
	}

	public void OnTapItem ()
	{
		// onTapItem is set by Initialize, which must run before a tap.
		onTapItem (mstUniversity);
	}

	void Start ()
	{
		UpdateAvatarView ();
	}

	void UpdateAvatarView ()
	{
		this.lockedUniversity.SetActive (this.mstUniversity.IsLocked ());

		// Without a last graduate the blank avatar stays visible and the count stays at "0".
		if (userUniversity.lastAvatar != null) {
			// 卒業生がいる場合
			blankAvatarObject.SetActive (false);
			graduateCount.text = userUniversity.topCount.ToString ();

			var nguiAvatar = AvatarManager.Avatars.GenerateNGUIControl (userUniversity.lastAvatar, nguiAvatarPos);
			avatarIcon.SetNGUIAvatar (nguiAvatar);
		}
	}
}
