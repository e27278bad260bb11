/*
 * Connects a UITabBar to a list of screens. A tab click goes through OnTabSelect to the
 * SelectedIndex setter, where Interceptor may veto it; otherwise the bar highlight is updated and
 * ChangeUI closes the old screen and opens the new one. Each tab screen shares the owner's
 * navigation and closes by deactivating.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TabBarController
{

	/// <summary>
	/// 表示対象リスト
	/// </summary>
	private List<BaseUI> uis = new List<BaseUI>();

	private UITabBar tabBar;

	/// <summary>
	//// 所有者のUI
	/// </summary>
	private BaseUI ownerUI;

    /// <summary>
    /// 選択時にUIの切り替えをするときAnimationを付けるか
    /// </summary>
    private bool animation;

    /// <summary>
    /// 現在選択しているタブのインデックス
    /// </summary>
    private int selectedIndex;

	/// <summary>
	/// UI切り替え直前処理
	/// </summary>
	public Action<BaseUI> WillChangeUI;

	/// <summary>
	/// UI切り替え時処理
	/// </summary>
	public Action<BaseUI> OnChangeUI;

	public Predicate<int> Interceptor;

    public TabBarController(UITabBar tabBar, BaseUI ownerUI)
    {
		this.tabBar = tabBar;
		this.ownerUI = ownerUI;
        tabBar.Initialize(OnTabSelect);
    }

	public void SetUIs(List<BaseUI> uis, int selectedIndex, bool animation = false)
    {
		this.uis = uis;
        this.animation = animation;

        // タブにUIを設定したときはナビゲーションコントローラを通さないので
        // 挙動を制御するために手動で設定
		foreach (var ui in uis) {
			// Disable makes a closed tab deactivate instead of being destroyed, so it can be
			// reopened.
			ui.closeAction = BaseUI.CloseType.Disable;
		}

        // The initial show opens the tab without closing any previous one.
        ShowUI(selectedIndex);
		tabBar.SelectTab(selectedIndex);
    }

    /// <summary>
    /// TabBarを制御するオーナーのUI
    /// </summary>
    public BaseUI OwnerUI {
        get {
            return ownerUI;
        }
    }

	/// <summary>
	/// UIのリストを取得する
	/// </summary>
	/// <value>The UIs.</value>
	public List<BaseUI> UIs {
		get {
			return uis;
		}
	}

	/// <summary>
	/// 現在選択されているUIを取得する
	/// </summary>
	/// <value>選択されたUI</value>
	public BaseUI SelectedUI {
		get {
			// Throws when the list is empty or the index is out of range.
			return uis[selectedIndex];
		}
		set {
			if (!uis.Contains(value)) {
				throw new Exception("UIs not contains the selected ui.");
			}
			ChangeUI(uis.IndexOf(value));
		}
	}

	/// <summary>
	/// 現在選択されているタブのインデックスを取得する
	/// </summary>
	/// <value>選択されたインデックス</value>
	public int SelectedIndex {
		get {
			return selectedIndex;
		}
		set {
            // Reselecting the current index is ignored, and an Interceptor returning false vetoes
            // the change.
            if (selectedIndex != value) {
                if (Interceptor != null)
                {
					if (!Interceptor(value)) {
						return;
                    }
                }
                tabBar.SelectTab(value);
				ChangeUI(value);
			}
		}
	}

    public void SetBadge(int index, int count)
    {
        var badge = tabBar.TabBarElements[index].OptionalBadge;
        if (badge == null) {
            Debug.LogWarning("Tab element not have optional badge.");
            return;
        }
        badge.Count = count;
    }

	private void OnTabSelect(int index)
	{
		SelectedIndex = index;
    }

    private void ShowUI(int index)
	{
		selectedIndex = index;

		if (WillChangeUI != null) {
			WillChangeUI(SelectedUI);
		}

		// The tab shares the owner's navigation, so escape handling and closing inside the tab act
		// on the owner's stack.
		SelectedUI.navigation = ownerUI.navigation;

		SelectedUI.Open(animation);
    }
    
	private void ChangeUI(int index)
	{
		// The old screen is closed before selectedIndex changes.
		SelectedUI.Close(animation);
		ShowUI(index);

		if (OnChangeUI != null) {
			OnChangeUI(SelectedUI);
		}
	}
}
