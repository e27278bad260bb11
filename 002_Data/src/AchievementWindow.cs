/*
 * On Start, generates the AchievementView once and sets it as this window's root UI.
 */
using UnityEngine;

/// <summary>
/// アチーブメントウィンドウ
/// </summary>
public class AchievementWindow : WindowUI
{
	AchievementView view;

	void Start()
	{
		if (view == null) {
			view = SingletonBehaviour<UIManager>.Instance.GenerateUI<AchievementView>(
				"AchievementView");
			SetRootUI(view);
		}
	}
}
