/*
 * Navigation screen with a tab bar. Awake builds a TabBarController, SetTabUIs parents the tab
 * screens and hands them to it, and Resume reopens the selected tab without animation.
 */
using UnityEngine;
using System.Collections.Generic;

public class NavigationTabUI : NavigationUI
{
	
	protected TabBarController tabBarController;

	[SerializeField]
	protected UITabBar tabBar;

	/// <summary>
	/// このUIにNavigationBarが含まれるUIの子要素がNavigationBarを持つか
	/// </summary>
	[SerializeField]
	protected bool childContainNavigationBar;

    public override void Awake()
    {
		if (tabBar != null) {
			// Built before base.Awake, so the controller exists before any Open caused by
			// openOnAwake.
			tabBarController = new TabBarController(tabBar, this);
		}

		if (childContainNavigationBar) {
			// This UI's own bar is hidden when its children supply their own bars.
			NavigationBar.gameObject.SetActive(false);
		}

        base.Awake();
    }
	
	/// <summary>
	///  遷移先からもどってきた時
	/// </summary>
    public override void Resume(bool animation)
    {
		base.Resume(animation);
		tabBarController.SelectedUI.Open(false);
    }

	protected void SetTabUIs(List<BaseUI> uis, int selectIndex = 0)
	{
		foreach (var ui in uis) {
			// Reparents each tab under this UI, sets its depth one above, and passes on the theme.
			AddChild(ui);
		}

		tabBarController.SetUIs(uis, selectIndex);

	}
}
