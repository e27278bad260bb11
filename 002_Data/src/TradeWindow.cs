/*
 * Opens the trade screen. At home it shows the ship tab view and, if the voyage reward has not
 * been received, starts the reward presenter; otherwise it shows the voyage view. Closing the
 * window also deletes all trade messages.
 */
using UniRx;

/// <summary>
/// 交易船メイン画面
/// </summary>
public class TradeWindow : WindowUI
{
	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		var tradeShip = Game.User.TradeShip;
		if (tradeShip.IsHome)
		{
			ShowTradeShipView();

			if (!tradeShip.Voyage.IsRewardReceived)
			{
				var presenter = new TradeShipRewardPresenter(this, tradeShip);
				// The reward subscription is tied to this window's lifetime.
				presenter.Receive(tradeShip.CurrentCity, UnityEngine.Vector3.zero).AddTo(this);
			}
		}
		else
		{	
			ShowTradeVoyageView();
		}

	}

	private void ShowTradeShipView()
	{
		var ui = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeShipView>();
		// The view becomes the root UI before its Initialize runs.
		SetRootUI(ui);

		ui.Initialize();
	}

	private void ShowTradeVoyageView()
	{
		var ui = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeVoyageView>();
		SetRootUI(ui);

		ui.Initialize();
	}

	public override void Close(bool animation)
	{
		base.Close(animation);

		TradeManager.MessageNotifier.DeleteAllTradeMessage();
	}
}
