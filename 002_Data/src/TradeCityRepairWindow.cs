/*
 * Shows the repair cost for a trade ship and runs the repair paid either in crystals or in the
 * ship's money. Initialize must run first, because both button handlers read the costs it stores.
 * Each handler opens a confirmation window, and only that window's callback sends the repair
 * request.
 */
using UnityEngine;
using UniRx;
using UniPromise;

public class TradeCityRepairWindow : WindowUI
{
	[SerializeField] UILabel subMessageLabel;
	[SerializeField] UILabel tradeShipMoneyLabel;
	[SerializeField] UILabel needMoenyLabel;
	[SerializeField] UILabel needCrystalLabel;

	int needMoney;
	int needCrystal;

	TradeShipModel tradeShip;

	/// <summary>
	/// Reads both costs from the trade settings for this ship and keeps them in fields, so the
	/// prices on the labels match the prices the handlers later charge.
	/// </summary>
	public void Initialize(TradeShipModel tradeShip)
	{
		this.tradeShip = tradeShip;

		needMoney = Game.Mst.TradeSetting.CityRepairMoneyCost(tradeShip);
		needCrystal = Game.Mst.TradeSetting.CityRepairCrystalCost(tradeShip);

		tradeShipMoneyLabel.text = tradeShip.CurrentMoney.ToString();
		needMoenyLabel.text = needMoney.ToString();
		needCrystalLabel.text = needCrystal.ToString();
		subMessageLabel.text = Localization.Format("TradeShip.VoyageRepair.SubMessage", Game.Mst.TradeSetting.CityRepairPercent);
	}

	public void OnCrystalButtonClicked()
	{
		var window = UseDiamondWindow.GenerateYesNo(Localization.Get("TradeShip.VoyageRepair.CrystalConfirm"), needCrystal, string.Empty);
		// On success, the `apply` callback the crystal window hands over gets the spent amount
		// before this window closes. On a conflict, the crystal window closes, then this window,
		// then the message is shown, in the order the handlers are registered.
		window.onUseCrystal = apply => {
			TradeManager.ShipController.CityRepair(withCrystal:true)
				.Done(_ => {
					apply(needCrystal, UnityEngine.Vector3.zero);
					Close();
				})
				.Conflict(_ => window.Close())
				.Conflict(_ => Close())
				.Conflict(OnConflict)
				.AddTo(this);
		};
	}

	public void OnMoneyButtonClicked()
	{
		var confirm = ConfirmWindow.GenerateYesNo(Localization.Format("TradeShip.VoyageRepair.MoneyConfirm", needMoney));
		confirm.onOK = _ => {
			// Checks the ship's money before any request. If it is short, a notice is shown and no
			// repair is sent.
			if (tradeShip.CurrentMoney < needMoney) {
				ConfirmWindow.GenerateOK(Localization.Get("TradeShip.VoyageRepair.NotEnoughMoney"));
				return;
			}

			TradeManager.ShipController.CityRepair(withCrystal: false)
				.WithLock(UIManager.LockType.Transparent)
				.Done(__ => Close())
				.Conflict(__ => Close())
				.Conflict(OnConflict)
				.AddTo(this);
		};
	}

	void OnConflict(string msg)
	{
		ConfirmWindow.GenerateOK(msg);
	}
}
