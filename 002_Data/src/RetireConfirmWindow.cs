/*
 * Confirms retiring one avatar. It shows the avatar's name, age, sex and head mark, and for skill
 * types 1 to 9 the family skill level before and after this avatar leaves. ReceiveSettings stores
 * the avatar and fills the view. OK raises onRetireHead for a head avatar. For any other avatar it
 * first locks the buttons and then raises onRetire. Cancel only closes the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 退職の確認
/// 退職の画面
/// </summary>
public class RetireConfirmWindow : WindowUI
{
	#region Inspector Defines

	[SerializeField] UILabel nameLabel;
	[SerializeField] UILabel ageLabel;
	[SerializeField] GameObject maleIcon;
	[SerializeField] GameObject femaleIcon;
	[SerializeField] GameObject iconFamilyHead;

	[SerializeField] UIAvatarView avatarView;

	[SerializeField] Prefab skillItemPrefab;
	[SerializeField] UIGrid skillGrid;

	#endregion

	#region Private Members

	/// <summary>
	/// Set by ReceiveSettings and read by both view setup and OnOKButton.
	/// </summary>
	private AvatarModel avatarModel;

	#endregion

	#region Delegated Method

	/// <summary>
	/// [YES]
	/// </summary>
	public Action<RetireConfirmWindow> onRetire;

	/// <summary>
	/// 家長
	/// </summary>
	public Action<RetireConfirmWindow> onRetireHead;

	#endregion

	/// <summary>
	/// 設定受取
	/// </summary>
	/// <param name="avatar">アバター</param>
	public void ReceiveSettings(AvatarModel avatar)
	{
		avatarModel = avatar;

		UpdateView();
	}

	#region UpdateView

	private void UpdateView()
	{
		TopContentsSet();
		SkillContentsSet();
	}

	private void TopContentsSet()
	{
		nameLabel.text = avatarModel.name;
		ageLabel.text = avatarModel.AgeText(true);

		// 性別
		if (avatarModel.IsMale == true)
		{
			maleIcon.SetActive(true);
			femaleIcon.SetActive(false);
		}
		else
		{
			maleIcon.SetActive(false);
			femaleIcon.SetActive(true);
		}

		iconFamilyHead.SetActive(avatarModel.IsHead);
		avatarView.Load(avatarModel);
		avatarView.Flip = true;
	}

	private void SkillContentsSet()
	{
		// 退職を考慮するのでコピーしとく
		var avatars = new List<AvatarModel>(SingletonBehaviour<AvatarManager>.Instance.Collection);
		// The before levels cover the whole family. The after levels use the same list with every
		// entry of this avatar's id removed.
		var before = new FamilySkillCalculator(avatars);
		avatars.RemoveAll(m => m.id == avatarModel.id);
		var after = new FamilySkillCalculator(avatars);

		// Types 1 through 9 are cast to Skill.Type, and each one indexes both calculators with the
		// same int.
		for (int type = 1; type <= 9; type++)
		{
			var item = Util.InstantiateTo<RetireSkillItem>(skillGrid.gameObject, skillItemPrefab);
			// The type is zero-padded, for example type 3 gives "0003_", so item names compare in
			// type order.
			item.gameObject.name = type.ToString("D4") + "_" + item.gameObject.name;

			item.ReceiveSettings((Skill.Type)type, before[type], after[type]);
		}

		// Only the flag is set, so the grid lays the items out on its next update.
		skillGrid.repositionNow = true;
	}

	#endregion

	#region Action

	public void OnOKButton()
	{
		// The head path does not lock the buttons and leaves the follow-up to onRetireHead.
		if (avatarModel.IsHead == true)
		{
			if (onRetireHead != null)
				onRetireHead(this);
		}
		else
		{
			LockButtons();

			if (onRetire != null)
				onRetire(this);
		}
	}

	public void OnCancelButton()
	{
		Close();
	}

	#endregion
}
