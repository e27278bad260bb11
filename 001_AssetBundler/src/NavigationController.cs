/*
 * Keeps an ordered stack of BaseUI screens; PushUI opens a screen and sets its navigation, and
 * PopUI removes and closes the top one. In Switch and SingleStack modes the previous top is
 * suspended on push and resumed on pop; Stack mode leaves it open. AllTopUI and Back descend into
 * the top UI's localNavigation when that holds more than one UI, so the back action reaches the
 * deepest screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// NavigationController.
/// </summary>
public class NavigationController
{

	/// <summary>
	/// 遷移する動作の種類
	/// </summary>
	public enum NavigationType
	{
		Stack,
		Switch,
		SingleStack,
	}

	public Action<BaseUI> OnPushUI;
	public Action<BaseUI> OnPopUI;


	/// <summary>
	/// PanelStackを保持する
	/// 新しいパネルが閉じられるまで階層的にストックされる
	/// </summary>
	private List<BaseUI> uis = new List<BaseUI>();

	/// <summary>
	/// Only stored and exposed; NavigationUI.CloseNavigationUI closes it.
	/// </summary>
	private BaseUI baseUI;

	private NavigationType navigationType;


	public NavigationController(BaseUI baseUI = null, NavigationType navigationType = NavigationType.Stack)
	{
		this.baseUI = baseUI;
		this.navigationType = navigationType;
    }

    public BaseUI BaseUI {
        get {
            return baseUI;
        }
    }

    /// <summary>
    /// UIリストを取得する
    /// </summary>
    public List<BaseUI> UIs {
		get {
			return uis;
		}
	}

	/// <summary>
	/// NavigationControllerからもっとも上にあるUIを取得する。
	/// </summary>
	/// <value>一番上のUI</value>
	public BaseUI TopUI {
		get {
			if (uis.Count == 0) {
				return null;
			}

			return uis [uis.Count - 1];
		}
	}

	public BaseUI RootUI {
        get {
			if (uis.Count == 0) {
				return null;
			}
            return uis[0];
		}
	}

	/// <summary>
    /// すべてのNavigationControllerで最も上にあるUIを取得する。
	/// </summary>
	public BaseUI AllTopUI {
		get {
			return SearchAllTopUI();
		}
	}

	/// <summary>
	/// UIの数を取得する
	/// </summary>
    public int Count {
		get {
			return uis.Count;
		}
	}

	/// <summary>
    /// NavigationControllerにUIを追加して表示する。
	/// </summary>
    /// <param name="ui">新しく表示する<see cref="BaseUI"/>インスタンス</param>
	/// <param name="animation">アニメーション付きで行うかどうか</param>
	public void PushUI(BaseUI ui, bool animation = true)
	{
		// Pushing a UI that is already in the stack does nothing.
		if (UIs.Contains(ui)) {
			return;
		}

		if ((navigationType == NavigationType.Switch || navigationType == NavigationType.SingleStack) && TopUI != null) {
			// Switch and single stack modes suspend the old top instead of leaving it visible under the new one.
			TopUI.Suspend(animation);
		}

		uis.Add(ui);
		// Set before Open, because theme inheritance looks up this UI's index in the stack.
		ui.navigation = this;

		ui.Open(animation);

		if (OnPushUI != null) {
			OnPushUI(ui);
		}
	}

	/// <summary>
	/// NavigationControllerの一番上のUIをスタックから消して閉じる
	/// </summary>
	/// <param name="animation">アニメーション付きで行うかどうか</param>
	public void PopUI(bool animation = true)
	{
		if (Count == 0) {
			return;
		}

		var ui = TopUI;
		// A destroyed entry compares equal to null under Unity and is dropped without closing.
		if (ui == null) {
			uis.RemoveAt(Count - 1);
			return;
		}

		// Removing first clears ui.navigation, so the Close that follows does not call RemoveUI
		// again.
		RemoveUI(ui);

		ui.Close(animation);

		if ((navigationType == NavigationType.Switch || navigationType == NavigationType.SingleStack) && TopUI != null) {
			TopUI.Resume(animation);
        }
    }

	/// <summary>
	/// スタックから指定のUIを消す
	/// </summary>
	/// <param name="ui">消したいUI</param>
	public void RemoveUI(BaseUI ui)
	{
		// The last occurrence is removed, and OnPopUI fires only when something was actually
		// removed.
		var index = uis.LastIndexOf(ui);
		if (index != -1) {
			ui.navigation = null;
			uis.RemoveAt(index);
			if (OnPopUI != null) {
				OnPopUI(ui);
			}
		}
	}

	/// <summary>
	/// Navigation内の指定したUIに戻る
	/// </summary>
	/// <param name="ui">戻りたいUI</param>
	/// <param name="animation">アニメーション付きで行うかどうか</param>
    public void PopToUI(BaseUI ui, bool animation = true)
	{
        var destoryUI = uis.Find(u => u == ui);
        if (destoryUI == null)
        {
            return;
        }

        var removeUIs = new List<BaseUI>();

        // Collects entries from the top down to the target: with [A,B,C,D] and target B, this
        // gives [D,C]. Removing the top leaves [C], which is destroyed without animation; PopUI
        // then closes D, animated, and resumes B in switch modes.
        for (var i = (Count - 1); i >= 0; i--)
        {
            if (uis[i] == destoryUI) break;
            removeUIs.Add(uis[i]);
        }
        // If the target is already the top, nothing happens.
        if (removeUIs.Count == 0)
        {
            return;
        }
        removeUIs.Remove(TopUI);
        removeUIs.Reverse();

		foreach (var removeUI in removeUIs) {
			RemoveUI(removeUI);
			// remove
			UnityEngine.Object.Destroy(removeUI.gameObject);
		}

        PopUI(animation);
    }

    /// <summary>
    /// Navigation内の最初のUIに戻る
    /// </summary>
    /// <param name="animation">アニメーション付きで行うかどうか</param>
    public void PopToRoot(bool animation = true)
    {
        PopToUI(RootUI, animation);
    }

    /// <summary>
    /// NavigationController内のトップのUIを返す
    /// </summary>
    public void Back(bool animation = true)
    {
        // Pops from the controller that owns the deepest top UI, and ignores the request while
        // that UI is animating.
        var backUI = SearchAllTopUI();
        if (backUI != null && backUI.IsAnimating == false) {
            backUI.navigation.PopUI(animation);
        }
    }


	/// <summary>
	/// すべてのNavigationControllerで最も上にあるUIを探す
	/// </summary>
	/// <returns>The all top U.</returns>
	private BaseUI SearchAllTopUI()
	{
		if (TopUI == null) {
			return null;
		}

		// A local navigation holding only its root is not descended into.
		if (TopUI.localNavigation != null && TopUI.localNavigation.Count > 1) {
			return TopUI.localNavigation.SearchAllTopUI();
		}

		return TopUI;
	}
}
