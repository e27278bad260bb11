/*
 * Builds one button per entry of the shared age table; picking one passes its min and max to set
 * and goes back. The none button passes 0,0, which matches no table entry and so reads as the none
 * text.
 */
using System;
using UnityEngine;

public class ChurchSelectAgeView : ChurchSelectUI
{
	[SerializeField]
	private Prefab labelButtonPrefab;

	[SerializeField]
	private UIGrid contentsGrid;

	[SerializeField]
	private UIScrollView scrollView;

	public Action<int, int> set;

	public override void Awake()
	{
		ChurchAgeRange[] ageRangeTable = ChurchSearchParameter.ageRangeTable;
		// Names count down from the table length, so the six buttons get prefixes 6 through 1.
		int nameNumber = ageRangeTable.Length;
		foreach (ChurchAgeRange churchAgeRange in ageRangeTable)
		{
			ChurchSelectLabelButton churchSelectLabelButton = contentsGrid.gameObject.InstantiateTo<ChurchSelectLabelButton>(labelButtonPrefab);
			churchSelectLabelButton.name = nameNumber.ToString() + churchSelectLabelButton.gameObject.name;
			churchSelectLabelButton.Initialize(churchAgeRange.min, churchAgeRange.max);
			UIButton button = churchSelectLabelButton.gameObject.GetComponent<UIButton>();
			button.onClick.Add(new EventDelegate(GenerateMethod(churchAgeRange)));
			lockButtons.Add(button);
			nameNumber--;
		}
		contentsGrid.repositionNow = true;
		scrollView.ResetPosition();
		// Buttons are built and added to lockButtons before the base Awake runs.
		base.Awake();
	}

	/// <summary>
	/// Each button gets its own closure over its range.
	/// </summary>
	private EventDelegate.Callback GenerateMethod(ChurchAgeRange range)
	{
		return delegate
		{
			if (set != null)
			{
				set(range.min, range.max);
			}
			OnBackButton();
		};
	}

	public void OnNoneButton()
	{
		if (set != null)
		{
			set(0, 0);
		}
		OnBackButton();
	}
}
