/*
 * Tutorial step for a finished repair. With the status tab forced and the enhance, repair and
 * diary buttons locked, it waits for the trade window and ship view to open and shows the
 * repair_complete scenario. It is done when the ship has voyaged or is not broken. If neither
 * holds, Begin keeps waiting after the message.
 */
using UnityEngine;
using Model;
using UniRx;
using UniPromise;
using UniPromise.UniRxBridge;

public class TradeTutorialRepairComplete : TradeTutorialShipViewSequence
{
	public override bool IsCompleted {
		get {
			var tradeShip = Game.User.TradeShip;
			return tradeShip.Tutorial.HasEverVoyaged || !tradeShip.IsBroken;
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
			.Then (_ => this.ShowScenario ("repair_complete"));
	}
	
	protected override void AfterTask ()
	{
		base.AfterTask ();
		TradeTutorial.ForceSelectedTab = null;
	}
}
