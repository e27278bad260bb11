/*
 * Builds one button for each of the ten rank categories, 0 through 9; picking one passes that
 * category to set and goes back.
 */
using System;
using Model;
using UnityEngine;

public class ChurchSelectRankView : ChurchSelectUI
{
	[SerializeField]
	private Prefab labelButtonPrefab;

	[SerializeField]
	private UIGrid contentsGrid;

	[SerializeField]
	private UIScrollView scrollView;

	public Action<MstRank.Categories> set;

	public override void Awake()
	{
		int count = 10;
		int category = 0;
		// The loop ends on category; i only numbers the names.
		for (int i = count; category < count; i--)
		{
			ChurchSelectLabelButton churchSelectLabelButton = contentsGrid.gameObject.InstantiateTo<ChurchSelectLabelButton>(labelButtonPrefab);
			// Category 0 gets the name prefix 10, and category 9 gets 1.
			churchSelectLabelButton.name = i.ToString() + churchSelectLabelButton.gameObject.name;
			churchSelectLabelButton.Initialize((MstRank.Categories)category);
			UIButton button = churchSelectLabelButton.gameObject.GetComponent<UIButton>();
			button.onClick.Add(new EventDelegate(GenerateMethod((MstRank.Categories)category)));
			lockButtons.Add(button);
			category++;
		}
		contentsGrid.repositionNow = true;
		scrollView.ResetPosition();
		// Buttons are built and added to lockButtons before the base Awake runs.
		base.Awake();
	}

	/// <summary>
	/// Each button gets its own closure over its category.
	/// </summary>
	private EventDelegate.Callback GenerateMethod(MstRank.Categories category)
	{
		return delegate
		{
			if (set != null)
			{
				set(category);
			}
			OnBackButton();
		};
	}
}
