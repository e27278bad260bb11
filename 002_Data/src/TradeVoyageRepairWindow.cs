/*
 * Offers a repair during a voyage event, paid either with crystals or with the ship's money.
 * Initialize must be called first: it stores the ship and event and caches both costs from the
 * master trade settings. Each button confirms with the player and then calls
 * VoyageController.Repair with the event id, passing true for crystal payment and false for money.
 */
using UniRx;
using UniLinq;

/// <summary>
/// 航海中の船修理確認ウィジェット
/// </summary>
public class TradeVoyageRepairWindow : WindowUI
{
	[UnityEngine.SerializeField] private UnityEngine.Transform shipRoot;
	[UnityEngine.SerializeField] private UILabel subMessageLabel;
	[UnityEngine.SerializeField] private UILabel tradeShipMoneyLabel;
	[UnityEngine.SerializeField] private UILabel needMoenyLabel;
	[UnityEngine.SerializeField] private UILabel needCrystalLabel;
	[UnityEngine.SerializeField] private UITextureLoader eventTexture;

	/// <summary>
	/// Costs are computed once in Initialize and reused by the button handlers and labels.
	/// </summary>
	private int needMoney;
	private int needCrystal;

	private TradeShipModel tradeShip;
	private TradeShipVoyageEventModel voyageEvent;

	private const string imagePath = "Trade/VoyageEvent/RepairShip";

	public void Initialize(TradeShipModel tradeShip, TradeShipVoyageEventModel voyageEvent)
	{
		this.tradeShip = tradeShip;
		this.voyageEvent = voyageEvent;

		needMoney = Game.Mst.TradeSetting.VoyageRepairMoneyCost(tradeShip);
		needCrystal = Game.Mst.TradeSetting.VoyageRepairCrystalCost(tradeShip);

		tradeShipMoneyLabel.text = tradeShip.CurrentMoney.ToString();
		needMoenyLabel.text = needMoney.ToString();
		needCrystalLabel.text = needCrystal.ToString();
		subMessageLabel.text = Localization.Format("TradeShip.VoyageRepair.SubMessage", Game.Mst.TradeSetting.VoyageRepairPercent);
		eventTexture.Load(imagePath, false);
	}

	public void OnCrystalButtonClicked()
	{
		var useDialogWindow = UseDiamondWindow.GenerateYesNo(Localization.Get("TradeShip.VoyageRepair.CrystalConfirm"), needCrystal);
		// The crystal dialog supplies an apply callback. apply is called with the crystal cost
		// only after the repair request succeeds. On a conflict, both the dialog and this window
		// close and the message is shown.
		useDialogWindow.onUseCrystal = apply => {
				TradeManager.VoyageController.Repair(voyageEvent.Id, true)
					.Done(_ => {
						apply(needCrystal, UnityEngine.Vector3.zero);
						Close();
					})
					.Conflict(_ => useDialogWindow.Close())
					.Conflict(_ => Close())
					.Conflict(OnConflict)
					.AddTo(this);
		};
	}

	public void OnMoneyButtonClicked()
	{
		var confirm = ConfirmWindow.GenerateYesNo(Localization.Format("TradeShip.VoyageRepair.MoneyConfirm", needMoney));
		confirm.onOK = _ => {
			// Money is checked locally before any request. If it is short, only a message is shown
			// and the window stays open.
			if (tradeShip.CurrentMoney < needMoney)
			{
				ConfirmWindow.GenerateOK(Localization.Get("TradeShip.VoyageRepair.NotEnoughMoney"));
				return;
			}

			// The money request runs under a transparent UI lock. On success or conflict the
			// window closes, and a conflict also shows its message.
			TradeManager.VoyageController.Repair(voyageEvent.Id, false).WithLock(UIManager.LockType.Transparent)
				.Done(__ => Close())
				.Conflict(__ => Close())
				.Conflict(OnConflict)
				.AddTo(this);
		};
	}

	private void OnConflict(string msg)
	{
	    ConfirmWindow.GenerateOK(msg);
	}
}
