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
		// Ten categories, 0 to 9, in ascending order; the names count down from 10 to 1.
		int num = 10;
		int num2 = 0;
		// The loop ends on num2; i only numbers the names.
		for (int i = num; num2 < num; i--)
		{
			ChurchSelectLabelButton churchSelectLabelButton = contentsGrid.gameObject.InstantiateTo<ChurchSelectLabelButton>(labelButtonPrefab);
			churchSelectLabelButton.name = i.ToString() + churchSelectLabelButton.gameObject.name;
			churchSelectLabelButton.Initialize((MstRank.Categories)num2);
			UIButton component = churchSelectLabelButton.gameObject.GetComponent<UIButton>();
			component.onClick.Add(new EventDelegate(GenerateMethod((MstRank.Categories)num2)));
			lockButtons.Add(component);
			num2++;
		}
		contentsGrid.repositionNow = true;
		scrollView.ResetPosition();
		base.Awake();
	}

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
