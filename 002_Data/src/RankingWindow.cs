/*
 * Window that creates its RankingView only on the first Initialize, attaches it as the root UI and
 * passes both bundles to it; later calls do nothing.
 */
using UnityEngine;

public class RankingWindow : WindowUI
{
	private RankingView view;

	public void Initialize(RankingBundle global,
	                       RankingBundle friend)
	{
		if (view == null) {
			view = SingletonBehaviour<UIManager>.Instance.GenerateUI<RankingView>();
			SetRootUI(view);
			view.Initialize (global, friend);
		}
	}
}
