/*
 * Builds a yes/no dialog that lists the order requests the player is short on and the crystal cost
 * to cover them. GenerateYesNo creates the window through the base ConfirmWindow generator with
 * localized texts. It then calls Initialize, which clears CrystalRequest and stores the shortage
 * map. It fills the grid with one product element per entry, adding each entry's shortage price
 * into needCrystalNum, and finally shows the notice label.
 */
using System;
using UnityEngine;
using Model;

using System.Collections.Generic;

public class ShortageOrderDialog : CrystalRequestConfirmWindow {

    [SerializeField] UIGrid grid;
    [SerializeField] Prefab elementPrefab;

    [SerializeField] UILabel noticeLabel;

    /// <summary>
    /// Sum of CalculateShortagePrice over every shortage entry. It is recomputed on each
    /// SetUpelements call and stays 0 for an empty map.
    /// </summary>
    int needCrystalNum;
    public int NeedCrystalAmount { get { return needCrystalNum; } }

    // コールバック
    public Action<Action<int, Vector3>> onUseCrystal;

    // <MstCityOrderRequest, shortageAmount>
    System.Collections.Generic.Dictionary<MstCityOrderRequest, int> shortageRequests;

    public static ShortageOrderDialog GenerateYesNo(System.Collections.Generic.Dictionary<MstCityOrderRequest, int> shortageRequests) {

        string message = Localization.Get("ShortageItemDialog.Notice");
        string subMessage = Localization.Get("ShortageItemDialog.Message");
        string ok = Localization.Get("TradeShip.CityOrder.Confirm.Crystal.Ok");
        string cancel = Localization.Get("TradeShip.CityOrder.Confirm.Crystal.Cancel");
        var dialog = ConfirmWindow.Generate<ShortageOrderDialog>(subMessage, ok, cancel);

        dialog.Initialize(message, shortageRequests);
        return dialog;
    }

    void Initialize(string noticeMessage, Dictionary<MstCityOrderRequest, int> shortageRequests) {

        // Clears the inherited CrystalRequest before the shortage data is set up.
        CrystalRequest = null;

        this.shortageRequests = shortageRequests;

        SetUpelements();
        SetupView(noticeMessage);
    }

    void SetUpelements() {
        //リストのリセット
        Util.DeleteAllChildren(grid.transform);
        // The total restarts at zero so it counts only the entries added in this pass.
        needCrystalNum = 0;

        foreach (var shortageRequest in shortageRequests) {
            CreateIngredientItems(shortageRequest.Key, shortageRequest.Value);
            needCrystalNum += shortageRequest.Key.CalculateShortagePrice(shortageRequest.Value);
        }
        grid.Reposition();
    }

    /// <summary>
    /// UI更新
    /// </summary>
    /// <param name="noticeMessage">注意メッセージ</param>
    void SetupView(string noticeMessage) {
        noticeLabel.text = noticeMessage;
        noticeLabel.gameObject.SetActive(true);
    }

    /// <summary>
    /// 素材をListに追加
    /// </summary>
    void CreateIngredientItems(MstCityOrderRequest request, int shortageAmount) {
        var productElement = elementPrefab.InstantiateTo<TradeShipCityOrderProductElement>(grid.transform);
        productElement.InitializeForShortage(request, shortageAmount);
    }
}
