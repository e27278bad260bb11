/*
 * Shows a skill name with two rows of three icons: one row for the family skill level and one for
 * the avatar's own level. Every public Initialize creates the icons once, sets the name, then
 * fills both rows. The family-only and avatar-only overloads pass level 0 for the unused row, so
 * it stays empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class AvatarSkillElement : MonoBehaviour
{
	[SerializeField] private UILabel skillName;
	[SerializeField] private UIGrid levelIconGrid;
	[SerializeField] private Prefab levelIconPrefab;

	private List<AvatarSkillLevelIcon> levelIcons;

	private void Initialize(Skill.Type type)
	{
		// Icons are created on the first call only, so reinitializing does not add more.
		if (levelIcons == null)
		{
			CreateSkillLevelIcons();
		}

		skillName.text = AvatarDecorator.SkillText(type);
	}
	
	public void Initialize(Skill.Type type, int familyLevel, int level, bool ownFamily, bool ownAvatar)
	{
		Initialize(type);
		SetFamilySkillIcon(familyLevel, ownFamily);
		SetSkillLevelIcon(level, ownAvatar);
	}

	/// <summary>
	/// 家族スキル用の初期化.
	/// </summary>
	public void InitializeAsFamily(Skill.Type type, int familyLevel, bool ownFamily)
	{
		Initialize(type);
		SetFamilySkillIcon(familyLevel, ownFamily);
		SetSkillLevelIcon(0, true);
	}
	
	/// <summary>
	/// アバタースキル用の初期化.
	/// </summary>
	public void InitializeAsAvatar(Skill.Type type, int level, bool ownAvatar)
	{
		Initialize(type);
		SetFamilySkillIcon(0, true);
		SetSkillLevelIcon(level, ownAvatar);
	}

	/// <summary>
	/// 家族スキルアイコンを設定する.
	/// </summary>
	private void SetFamilySkillIcon(int familyLevel, bool ownFamily)
	{
		for (int i = 0; i < 3; i++)
		{
			// Icon i is lit when the level is at least i + 1; e.g. level 2 lights the first two of
			// three.
			levelIcons[i].SetFamilyIcon(familyLevel >= i + 1, ownFamily);
		}
	}

	/// <summary>
	/// アバタースキルアイコンを設定する.
	/// </summary>
	private void SetSkillLevelIcon(int level, bool ownAvatar)
	{
		for (int i = 0; i < 3; i++)
		{
			levelIcons[i].SetLevelIcon(level >= i + 1, ownAvatar);
		}
	}

	/// <summary>
	/// スキルアイコンを生成する
	/// </summary>
	private void CreateSkillLevelIcons()
	{
		levelIcons = new List<AvatarSkillLevelIcon>();
		for (int i = 0; i < 3; i++)
		{
			var icon = levelIconPrefab.InstantiateTo<AvatarSkillLevelIcon>(levelIconGrid.transform);
			icon.gameObject.name = string.Format("{0:D4}_{1}", i + 1, icon.gameObject.name);	// Gridに自動でソートしてもらうためにつける
			levelIcons.Add(icon);
		}
		levelIconGrid.repositionNow = true;	// 生成した順番通りにGridで指定したArrangmentで整列する場合の事前処理
	}
}
