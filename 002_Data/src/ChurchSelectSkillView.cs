/*
 * Builds one label button for each skill type from BeginType to LastType, at levels 1 to 3. A tap
 * reports the pair through set and then navigates back. Each button is added to the inherited
 * lockButtons list before base.Awake runs.
 */
using System;
using UnityEngine;

/// <summary>
/// 教会で使うスキルを選択するUI
/// </summary>
public class ChurchSelectSkillView : ChurchSelectUI
{
	const int levelMin = 1;
	const int levelMax = 3;

	[SerializeField]
	Prefab labelButtonPrefab;

	[SerializeField]
	UIGrid contentsGrid;

	[SerializeField]
	UIScrollView scrollView;

	public Action<Skill.Type, int> set;

	public override void Awake()
	{
		int index = 1;
		for (int i = (int)Skill.Type.BeginType; i <= (int)Skill.Type.LastType; ++i)
		{
			for (int level = levelMin; level <= levelMax; ++level)
			{
				var labelButton = Util.InstantiateTo<ChurchSelectLabelButton>(contentsGrid.gameObject, labelButtonPrefab);
				labelButton.Initialize((Skill.Type)i, level);
				// A four-digit running index prefixes each name, so the fifth button gets 0005_
				// and names follow creation order.
				labelButton.gameObject.name = index.ToString("D4") + "_" + labelButton.gameObject.name;
				++index;

				var button = labelButton.gameObject.GetComponent<UIButton>();
				
				// GenerateMethod takes type and level as parameters because a lambda here would
				// capture the single loop variable i shared by all iterations.
				button.onClick.Add(new EventDelegate(GenerateMethod((Skill.Type)i, level)));
				lockButtons.Add(button);
			}
		}

		contentsGrid.repositionNow = true;
		scrollView.ResetPosition();

		base.Awake();
	}

	EventDelegate.Callback GenerateMethod(Skill.Type type, int level)
	{
		return ()=>
		{
			if (set != null)
				set(type, level);
			OnBackButton();
		};
	}

	/// <summary>
	/// なし、を選択したとき。
	/// </summary>
	public void OnNoneButton()
	{
		if (set != null)
			set(Skill.Type.TypeCount, 0);

		OnBackButton();
	}
}
