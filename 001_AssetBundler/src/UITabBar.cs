/*
 * Holds the serialized tab elements, reports clicks to a single callback as the element's list
 * index, and marks exactly one element as selected.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UITabBar : MonoBehaviour
{

	/// <summary>
	/// エレメント
	/// </summary>
	[SerializeField]
	private List<UITabBarElementBase> tabBarElements;

	/// <summary>
	/// 選択されているタグエレメント
	/// </summary>
	private UITabBarElementBase selectedElement;

	/// <summary>
	/// タブ選択時
	/// </summary>
	private Action<int> onTabClicked;

	public List<UITabBarElementBase> TabBarElements {
		get {
			return tabBarElements;
		}
	}

	public void Initialize(Action<int> onTabClicked)
	{
		this.onTabClicked = onTabClicked;

		// Cleared, so the first SelectTab after Initialize always applies its highlight.
		selectedElement = null;

		foreach (var element in tabBarElements) {
			element.Initialize(OnTabBarElementClicked);
		}
	}

	/// <summary>
	/// タグバーエレメントをクリックしたととき
	/// </summary>
	/// <param name="element">クリックされたエレメント</param>
	public void OnTabBarElementClicked(UITabBarElementBase element)
	{
		// IndexOf returns -1 for an element not in the list.
		onTabClicked(tabBarElements.IndexOf(element));
    }

	/// <summary>
	/// タブを選択する
	/// </summary>
	/// <param name="index">選択するタブのインデックス</param>
	public void SelectTab(int index)
	{
		var element = tabBarElements[index];
		// Selecting the already selected element skips the update.
		if (element != selectedElement) {
			SelectTab(element);
        }
    }
    
	private void SelectTab(UITabBarElementBase element)
	{
		selectedElement = element;

		foreach (var item in tabBarElements) {
			item.Selected = item == selectedElement;
		}
	}
}
