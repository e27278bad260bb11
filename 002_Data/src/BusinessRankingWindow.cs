/*
 * Window that creates the business ranking view on its first Initialize, starts its load and makes
 * it the root. Later calls do nothing.
 */
using UnityEngine;

public class BusinessRankingWindow : WindowUI
{
	private BusinessRankingView view;

	public void Initialize()
	{
		if (view == null)
		{
			view = SingletonBehaviour<UIManager>.Instance.GenerateUI<BusinessRankingView>("BusinessRankingView");
			view.Initialize();
			SetRootUI(view);
		}
	}
}
