/*
 * Rebuilds a grid that lists a roulette's prizes and limited shop items, titled for crystal or
 * ticket roulettes. Initialize must come first because it copies the arrays that UpdateView reads.
 * Row order comes from encoded GameObject names, which the grid sorts in descending order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ルーレット景品一覧ウィンドウ
/// </summary>
public class RoulettePrizeListWindow : WindowUI
{
	#region SerializeField

	[SerializeField]
	private Prefab rouletteItem;   // ルーレット景品
	[SerializeField]
	private Prefab shopItem;   // ショップ景品

	[SerializeField]
	private UIGrid grid;

	[SerializeField]
	private UILabel titleLabel;    // タイトル

    #endregion

	private OprRoulette oprRoulette;	// ルーレットマスタ
	private OprRoulettePrize[] prizes = null;   // ルーレット景品

    private List<Model.MstShop> limitedShopItems;
    #region publicMethod
    public void Initialize(OprRoulette oprRoulette)
    {
        this.oprRoulette = oprRoulette;
        prizes = oprRoulette.roulettePrizes;
        limitedShopItems = oprRoulette.LimitedMstShops;
        UpdateView();
    }
    #endregion
    #region privateMethod

	private void UpdateTitle()
	{
		string key = "RoulettePrizeListWindow.Title.Crystal";

		if (oprRoulette.rouletteType == OprRoulette.Type.Ticket)
		{
			key = "RoulettePrizeListWindow.Title.Ticket";
		}
		titleLabel.text = Localization.Get(key);
	}

    /// <summary>
    /// ビューの更新
    /// </summary>
    private void UpdateView()
    {
		UpdateTitle();

		// Clears previous entries so that calling Initialize again does not duplicate rows.
		Util.DeleteAllChildren(grid.transform);

		for (int i = 0; i < prizes.Length; i++)
        {
			RoulettePrizeListItem item = Util.InstantiateTo<RoulettePrizeListItem>(grid.gameObject, rouletteItem);
			// With 3 prizes, index 0 is named "1_0002_..." and index 2 "1_0000_...". The
			// descending sort shows them in array order, and the "1_" prefix keeps them above the
			// "0_" shop rows.
			item.gameObject.name = "1_" + (prizes.Length - 1 - i).ToString("D4" ) + "_" +  item.gameObject.name;
			switch (prizes[i].PrizeType)
            {
				case OprRoulettePrize.Type.Decoration:
					item.Initialize(prizes[i].MstShop, oprRoulette);
                    break;
				case OprRoulettePrize.Type.Item:
					item.Initialize(prizes[i].MstItem);
                    break;
                default:
                    continue;
            }
        }

        foreach (var limitedItem in limitedShopItems)
        {
			RoulettePrizeListItem item = Util.InstantiateTo<RoulettePrizeListItem>(grid.gameObject, shopItem);
			// Shop rows sort by DisplayOrder, highest first, below every roulette prize.
			item.gameObject.name = "0_" + limitedItem.DisplayOrder.ToString("D4" ) + "_" +  item.gameObject.name;
			item.Initialize(limitedItem, oprRoulette);
        }

		grid.onCustomSort = (a, b) => string.Compare(b.name,a.name);
		grid.repositionNow = true;
		grid.Reposition();
    }
    #endregion
}
