/*
 * Tutorial step that takes the player from the destination tab to the container tab and on into
 * captain selection. BeforeTask forces the destination tab and AfterTask clears it. In between,
 * Flow waits for the trade window and ship view. It then shows scenario messages and points an
 * indicator at the container tab and then at the avatar select button. Last, it waits for the
 * captain select view to be pushed and to stop animating.
 */
using UnityEngine;
using Model;
using UniRx;
using UniPromise;
using UniPromise.UniRxBridge;

public class TradeTutorialAvatarContainer : TradeTutorialShipViewSequence
{
	public override bool IsCompleted {
		get {
			var tradeShip = Game.User.TradeShip;
			// && binds tighter than ||, so a ship that has voyaged counts as done even with no
			// containers or captain.
			return tradeShip.Tutorial.HasEverVoyaged || tradeShip.AvatarContainers.Count > 0 && tradeShip.CaptainAvatarId != null;
		}
	}

	protected override void BeforeTask ()
	{
		base.BeforeTask ();
		TradeTutorial.ForceSelectedTab = TradeShipView.Tab.Destination;
	}

	protected override Promise<Unit> Flow ()
	{
		return base.Flow ()
			.Done (_ => this.RestrictTabToCurrent ())
			.Then (_ => this.WaitTradeWindowDidOpen ())
			.Then (_ => this.WaitTradeShipViewDidOpen ())
			.Then (_ => this.ShowScenario ("change_container_menu"))
			.Done (_ => this.AddIndicatorAndChangeTabState (TradeShipView.Tab.Container))
			.Then (_ => this.WaitChangeTab <TradeShipContainerView> ())
			.Done (_ => this.ClearIndicators ())
			.Done (_ => this.containerView = this.tradeShipView.CurrentView.Value as TradeShipContainerView)
			.Done (_ => this.RestrictTabToCurrent ())
			.Done (_ => this.AddLockedButton (this.containerView.CaptainSelectButton))
			.Done (_ => this.AddLockedButton (this.containerView.ItemSelectButton))
			.Then (_ => this.ShowScenario ("select_avatar_conainer"))
			.Done (_ => this.AddIndicator (this.containerView.AvatarSelectButton.gameObject, new Vector3 (0f, 20f, 0f)))
			.Then (_ => this.WaitUIPush <TradeShipCaptainSelectView> ())
			.Then (v => this.WaitUIDidOpen (v))
			.Then (_ => this.ShowScenario ("select_captain"))
			;
	}
	
	private TradeShipContainerView containerView;
	protected override void AfterTask ()
	{
		base.AfterTask ();
		TradeTutorial.ForceSelectedTab = null;
	}
}
