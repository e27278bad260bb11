/*
 * Confirms the expansion of an untapped land. It lists every item the expansion needs, scaled by
 * the land. On the button it either asks for a plain confirmation when the user holds enough of
 * each item, or opens a shortage dialog that lets crystals make up the gap. Both paths call the
 * owner's callback, award rank points, record one TapLand achievement and close the window, and
 * closing then fires CloseCallback. Initialize must supply the land before Start, since the list
 * and the check both use it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UniLinq;
using UniRx;

public class TappedLandWindow : WindowUI {
    [SerializeField] public Prefab extensionInventoryItemPrefab;
    [SerializeField] public UIGrid grid;
    private Model.MstUntappedLand mstUntappedLand;
    private ItemCollection inventory;
    private Action tappedCallback;
    /// <summary>
    /// The int is the crystal amount the shortage dialog computed; the inner action is the dialog's
    /// apply method, passed through unchanged.
    /// </summary>
    private Action<int, Action<int, Vector3>> tappedWithUseCrystalCallback;
    private Action closeCallback;

    public Action TappedCallback {
        get { return tappedCallback; }
        set { tappedCallback = value; }
    }

    public Action<int, Action<int, Vector3>> TappedWithUseCrystalCallback {
        get { return tappedWithUseCrystalCallback; }
        set { tappedWithUseCrystalCallback = value; }
    }

    public Action CloseCallback {
        get { return closeCallback; }
        set { closeCallback = value; }
    }

    public void Initialize(Model.MstUntappedLand mstUntappedLand) {
        this.mstUntappedLand = mstUntappedLand;
    }

    void Start() {
        // The inventory is read once, at Start, and is reused by the button check.
        inventory = Game.User.Items;
        UpdateView();
    }

    void UpdateView() {
        Game.Mst.UntappedLandSetting.RequiredItems.ForEach((ingredient) => {
            var item = inventory.FindByMstID(ingredient.MstItemId);
            var itemView = Util.InstantiateTo<ExtensionInventoryItem>(grid.gameObject, extensionInventoryItemPrefab);
            // Names each row by its item master ID padded to four digits, e.g. 7 becomes "0007",
            // so IDs below 10000 sort alphabetically in numeric order.
            itemView.gameObject.name = string.Format("{0:0000}", item.mstItemId);
            // The shown amount is the setting's base amount scaled for this land.
            itemView.Initialize(item, mstUntappedLand.ExpansionIngredientAmount(ingredient.Amount), null);
        });
        // Runs after all rows are added, so the layout includes every row.
        grid.Reposition();
    }

    public void OnTappedLandButton() {
        var itemRequireAmountList = new Dictionary<ItemModel, int>();
        Game.Mst.UntappedLandSetting.RequiredItems.ForEach((ingredient) => {
            var item = inventory.FindByMstID(ingredient.MstItemId);
            // Only items held below the need are collected, each mapped to the full needed amount
            // rather than the gap, e.g. holding 3 of 5 records 5.
            if (item.amount < mstUntappedLand.ExpansionIngredientAmount(ingredient.Amount)) {
                itemRequireAmountList.Add(item, mstUntappedLand.ExpansionIngredientAmount(ingredient.Amount));
            }
        });

        // Any shortage leads to the crystal dialog; no shortage leads to a plain yes/no
        // confirmation.
        if (itemRequireAmountList.Count > 0) {
            var dialog = ShortageItemDialog.Generate(
                Localization.Get("ShortageItemDialog.Notice"),
                Localization.Get("TappedLandWindow.ShortageItemDialog.OK"),
                Localization.Get("TappedLandWindow.ShortageItemDialog.Cancel"),
                itemRequireAmountList,
                string.Empty
             );

            dialog.onUseCrystal = (Action<int, Vector3> applyMethod) => {
                // The callback is optional; the rank point, achievement and close still follow
                // without it.
                if (tappedWithUseCrystalCallback != null) tappedWithUseCrystalCallback(dialog.NeedCrystalAmount, applyMethod);

                AddRankPoint(Vector3.zero);
                IngameController.Instance.Achieve(Model.MstAchievement.Categories.TapLand, 1);
                Close();
            };
        } else {
            var confirm = ConfirmWindow.GenerateYesNo(
                Localization.Get("TappedLandWindow.Tapped.Confirm"),
                null
            );
            confirm.onOK = (ConfirmWindow _) => {
                if (tappedCallback != null) tappedCallback();

                AddRankPoint(Vector3.zero);
                IngameController.Instance.Achieve(Model.MstAchievement.Categories.TapLand, 1);
                Close();
            };
        }
    }

    void UsingItem(Dictionary<ItemModel, int> usingItems) {
        foreach (var pair in usingItems) {
            pair.Key.DecreaseAmount(pair.Value);
        }
    }

    void AddRankPoint(Vector3 startPos) {
        // The point count is a fixed setting value, the same for every land.
        var point = Model.MstUntappedLandSetting.obtainRankPoint;
        IngameController.Instance.AddRankPoint(point, startPos, IconLauncher.Type.Homing);
    }

    /// <summary>
    /// Both success paths close through here, so CloseCallback fires after the base close
    /// completes.
    /// </summary>
    public override void Close(bool animation) {
        base.Close(animation);

        if (CloseCallback != null) CloseCallback();
    }
}
