/*
 * Tutorial step asking the player to repair the ship. Enhance and diary buttons are locked but
 * repair stays usable, and after the scenario an indicator is placed 20 units above it. The step
 * is done once the ship has voyaged, is not broken or is repairing. So the wait that Begin adds
 * after Flow ends as soon as repairing starts.
 */
using UnityEngine;
using Model;
using UniRx;
using UniPromise;
using UniPromise.UniRxBridge;

public class TradeTutorialRepairShip : TradeTutorialShipViewSequence
{
	public override bool IsCompleted {
		get {
			var tradeShip = Game.User.TradeShip;
			return tradeShip.Tutorial.HasEverVoyaged || !tradeShip.IsBroken || tradeShip.IsRepairing.Value;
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
			.Done (_ => this.AddLockedButton (this.statusView.DiaryButton))
			.Then (_ => this.WaitTradeWindowDidOpen ())
			.Then (_ => this.WaitTradeShipViewDidOpen ())
			.Then (_ => this.ShowScenario ("repair_ship"))
			.Done (_ => this.ShowIndicatorRepairButton ());
	}
	
	protected override void AfterTask ()
	{
		base.AfterTask ();
		TradeTutorial.ForceSelectedTab = null;
	}
	
	private Indicator ShowIndicatorRepairButton ()
	{
		return this.AddIndicator (this.statusView.RepairButton.gameObject, new Vector3 (0f, 20f, 0f));
	}
}
