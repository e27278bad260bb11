/*
 * Shows one upgrade material's owned amount against the required amount. While the ship is home,
 * it also shows either a check mark or a button to buy the shortfall with crystals. Initialize
 * stores the item and the requirement, then subscribes to the voyage state so that
 * UpdateButtonContents reruns on each change and rebuilds the button area from scratch. Buying
 * calls UpgradeItemVend for the missing count. On success it charges the crystals through the
 * button's callback and switches to the check mark.
 */
using System;
using UnityEngine;
using UniRx;
 using UniPromise;

public class TradeShipEnhanceMaterialView : MonoBehaviour
{
	[SerializeField]
	private InventoryItem inventoryItem;

	[SerializeField]
	private GameObject check;
	[SerializeField]
	private GameObject buttomContentsPos;
	[SerializeField]
	private Prefab supplementButtonPrefab;

	private UseDiamondButton supplementButton;

	private ItemModel item;
	private int ingredientAmount;

	public void Initialize(ItemModel item, int ingredientAmount)
	{
		this.item = item;
		this.ingredientAmount = ingredientAmount;

		inventoryItem.Initialize(item);
		inventoryItem.SetColor(Color.white);

		// The emitted value is ignored and IsHome is read instead. AddTo ends the subscription
		// together with this component.
		TradeManager.ShipController.ReactiveIsVoyaging
			.Select(_ => Game.User.TradeShip.IsHome)
			.Subscribe(isHome => UpdateButtonContents(isHome))
			.AddTo(this);
	}

	/// <summary>
	/// ボタン内の表示を更新する
	/// </summary>
	private void UpdateButtonContents(bool isHome)
	{
		// ボタン表示のリセット
		Util.DeleteAllChildren(buttomContentsPos.transform);

		// The check is hidden first and comes back only when the ship is home and the amount is
		// enough, so a stale check never survives a state change.
		check.SetActive(false);
		var hasEnough = item.amount >= ingredientAmount;

		// 必要数値の計算
		if (!hasEnough)
		{
			// The label is colored red when short and green otherwise, for example "3/5" in red
			// when 3 are owned and 5 are needed.
			inventoryItem.SetAmountLabelText("[FF0000]" + item.amount.ToString() + "[-]/" + ingredientAmount.ToString());
		}
		else
		{
			inventoryItem.SetAmountLabelText("[00FF00]" + item.amount.ToString() + "[-]/" + ingredientAmount.ToString());
		}

		// 航海中の場合はボタンの生成を行わない
		if (!isHome)
		{
			return;
		}

		if (!hasEnough)
		{
			// The button covers only the shortfall: owning 3 of 5 creates a button for 2 items.
			GenerateSupplementButton(item.Mst, ingredientAmount - item.amount);
		}
		else
		{
			check.SetActive(true);
		}
	}

	private void GenerateSupplementButton(Model.MstItem mstItem, int needItemAmount)
	{
		// 足りていない必要数分のクリスタル計算
		supplementButton = Util.InstantiateTo<UseDiamondButton>(buttomContentsPos, supplementButtonPrefab);

		// The price is the per-item crystal cost times the shortfall, for example 10 × 2 = 20.
		var calcCrystal = mstItem.Crystal * needItemAmount;
		supplementButton.Initialize(calcCrystal, Localization.Format("TradeShipEnhanceMaterialView.UseDialogMessage", mstItem.Name, needItemAmount.ToString()));
		supplementButton.okOnClickListener = OnUseCrystal;
	}

	private void OnUseCrystal(int crystal, Action<int, Vector3> applyMethod)
	{
		// 足りていない部分の補充計算
		var vendItemIngredientAmount = ingredientAmount - item.amount;

		TradeManager.ShipController.UpgradeItemVend(item.Mst, vendItemIngredientAmount)
			.Done(
				_ =>
				{
					if (applyMethod != null) { applyMethod(crystal, Vector3.zero); }

					inventoryItem.SetAmountLabelText("[00FF00]" + item.amount.ToString() + "[-]/" + ingredientAmount.ToString());

					if (supplementButton != null)
					{
						supplementButton.gameObject.SetActive(false);
					}

					check.SetActive(true);
				})
				.AddTo(this);
	}
}
