/*
 * Window whose root screen is a ranking view that is created by name and initialized.
 */
using UnityEngine;
using UniRx;

public class ParadeRankingWindow : WindowUI
{
	public void Initialize() {
		var ui = UIManager.Instance.GenerateUI<ParadeRankingView>("ParadeRankingView");
		ui.Initialize();
		SetRootUI(ui);
	}
}
