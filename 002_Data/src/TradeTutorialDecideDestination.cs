/*
 * Tutorial step that leads the player from the status tab to the destination tab and then scrolls
 * the city list. It counts as done once the ship has voyaged or has a destination city. While the
 * status tab is forced, the enhance, repair and diary buttons are locked. After the switch to the
 * city view, tabs are restricted again before the scroll.
 */
using System;
using UnityEngine;
using Model;
using UniRx;
using UniPromise;
using UniPromise.UniRxBridge;

public class TradeTutorialDecideDestination : TradeTutorialShipViewSequence
{
	public override bool IsCompleted {
		get {
			var tradeShip = Game.User.TradeShip;
			return tradeShip.Tutorial.HasEverVoyaged || tradeShip.DestinationCity != null;
		}
	}

	protected override void BeforeTask ()
	{
		base.BeforeTask ();
		TradeTutorial.ForceSelectedTab = TradeShipView.Tab.Status;
	}

	private TradeShipStatusView statusView;
	protected override Promise<Unit> Flow ()
	{
		return base.Flow ()
			.Done (_ => this.statusView = this.tradeShipView.CurrentView.Value as TradeShipStatusView)
			.Done (_ => this.RestrictTabToCurrent ())
			.Done (_ => this.AddLockedButton (this.statusView.EnhanceButton))
			.Done (_ => this.AddLockedButton (this.statusView.RepairButton))
			.Done (_ => this.AddLockedButton (this.statusView.DiaryButton))
			.Then (_ => this.WaitTradeWindowDidOpen ())
			.Then (_ => this.WaitTradeShipViewDidOpen ())
			.Then (_ => this.ShowScenario ("change_destination_menu"))
			.Done (_ => this.AddIndicatorAndChangeTabState (TradeShipView.Tab.Destination))
			.Then (_ => this.WaitChangeTab <TradeSelectCityView> ())
			.Done (_ => this.ClearIndicators ())
			.Done (_ => this.selectCityView = this.tradeShipView.CurrentView.Value as TradeSelectCityView)
			.Done (_ => this.RestrictTabToCurrent ())
			.Then (_ => this.ShowScenario ("decide_destination"))
			.Then (_ => this.ScrollToCity ())
			;
	}

	private TradeSelectCityView selectCityView;
	protected override void AfterTask ()
	{
		base.AfterTask ();
		TradeTutorial.ForceSelectedTab = null;
	}

	/// <summary>
	/// Scrolls to the first master city whose IsHilminer flag is set, then resolves after one
	/// second while a transparent UIManager lock is held.
	/// </summary>
	private Promise<Unit> ScrollToCity ()
	{
		var city = Game.Mst.Cities.Find(m => m.IsHilminer);
		this.selectCityView.ScrollToCity (city);
		return Observable.Timer (TimeSpan.FromSeconds (1.0)).PromiseOnNext ().AsUnit ()
			.WithLock (UIManager.LockType.Transparent).AddTo (this.disposer);
	}
}
