/*
 * Hosts a RouletteView as its root UI, with a theme chosen by roulette kind, and locks its buttons
 * from the start of play until the prizes are received. A lineup window passed in is reused by
 * OpenLineup; otherwise a new one is presented. A lineup window still held is destroyed when the
 * close button is used.
 */
using Model;
using UnityEngine;

public class RouletteWindow : WindowUI {

	RouletteLineupListWindow lineupWindow;

	public void InitializeForCrystal(OprRoulette roulette, RouletteLineupListWindow lineupWindow = null) {
		Theme = SharedPrefab.Find<UITheme>("NormalTheme");

		this.lineupWindow = lineupWindow;
		Initialize(roulette, true);
	}

	public void InitializeForTicket(RouletteLineupListWindow lineupWindow = null) {
		Theme = SharedPrefab.Find<UITheme>("ButlerTheme");

		this.lineupWindow = lineupWindow;
		Initialize(OprRoulette.ActiveTicketRoulette, lineupWindow != null);
	}

	private void Initialize(OprRoulette roulette, bool useLineup) {
		var ui = SingletonBehaviour<UIManager>.Instance.GenerateUI<RouletteView>();
		SetRootUI(ui);
		ui.Initialize(roulette, useLineup);
		ui.onPlay = LockButtons;
		ui.onRecievePrize = UnlockButtons;
	}

	public void OpenLineup() {
		if (lineupWindow != null) {
			lineupWindow.Open();
		} else {
			var ui = SingletonBehaviour<UIManager>.Instance.PresentUI<RouletteLineupListWindow>();
			ui.Initialize();
		}
	}

	public override void OnCloseButtonClicked() {
		if (lineupWindow != null) {
			Destroy(lineupWindow.gameObject);
			lineupWindow = null;
		}

		base.OnCloseButtonClicked();
	}

}
