/*
 * A butler message popup that asks the server for gifts when it opens and lists them in a grid. On
 * close, it sends icons flying toward the inventory and adds the items to the user's items. Close
 * is ignored until the request has either returned items or ended in a conflict, which leaves an
 * empty gift list.
 */
using System.Collections.Generic;
using UnityEngine;
using UniPromise;
using UniRx;

public class ButlerGiftMessagePopup : ButlerMessagePopup
{
    [SerializeField]
    private UIGrid grid;
    [SerializeField]
    private Prefab giftItemIconPrefab;
    private ItemModel[] giftCropItemModels;

    public static ButlerGiftMessagePopup Generate(string message)
    {
        var popup = SingletonBehaviour<UIManager>.Instance.PresentUI<ButlerGiftMessagePopup>();
        popup.Initialize(message);
        return popup;
    }

    void Initialize(string message)
    {
        // Shows no supplementary text and plays the idle animation.
        Initialize(message, null, AnimationRequest.Idle());
        
        // 贈答品を受け取り
        Api.UserApi.ButlerAid()
        .WithLock()
        .Done(items =>
        {
            // 贈答品を表示
            giftCropItemModels = items;
            // Each gift appears as one icon labelled "+1", whatever its amount.
            foreach (var item in giftCropItemModels)
            {
                var tem = Util.InstantiateTo<InventoryItem>(grid.gameObject, giftItemIconPrefab);
                tem.Initialize(item);
                tem.SetAmountLabelText("+1");
            }
            grid.Reposition();
        })
        .Conflict(msg =>
        {
            var window = ConfirmWindow.GenerateOK(msg);
            window.onOK = _ =>
            {
                // Uses an empty array rather than null, so Close passes its guard and closes with
                // nothing to hand out.
                giftCropItemModels = new ItemModel[0];
                Close();
            };
        })
        .AddTo(this);
    }

    public override void Close(bool animation)
    {
        // Null means the request has not answered yet, so closing is refused.
        if (giftCropItemModels == null) return;

        // Locks the UI until HomingGiftItems unlocks it after the window disappears.
        SingletonBehaviour<UIManager>.Instance.Lock();
        // Replaces any OnDisappeared callback that was set earlier.
        OnDisappeared = HomingGiftItems;
        base.Close(animation);
    }

    void HomingGiftItems()
    {
        var infos = new List<IconLauncher.HomingProductIconInfo>();
        foreach (var item in giftCropItemModels)
        {
            // Every icon starts from the origin and carries the item's full amount.
            infos.Add(new IconLauncher.HomingProductIconInfo(Vector3.zero, item.Mst, item.amount));
        }

        // アイコン送信のプレゼント受取演出開始
        SingletonBehaviour
        <IconLauncher>
        .Instance
        .CreateHomingProductIcons(
            infos,
            0.2f
        );

        // 贈答品をUserモデルに登録
        foreach (var item in giftCropItemModels)
        {
            // Adds each gift's full amount to the user's items.
            Game.User.Items.ObtainItem(item.mstItemId, item.amount);
        }
        
        SingletonBehaviour<UIManager>.Instance.Unlock();
    }
}
