/*
 * Grants one roulette ticket with a presentation. It loads the sprite of the first master item
 * whose IsRouletteTicket is true, shows the ticket panel, and adds one ticket to the inventory
 * while the panel is open. After the panel closes it launches a homing item icon and waits until
 * the icon arrives.
 */
using System.Collections;
using UnityEngine;

public class SequenceLocationMatchingTicket : SequenceBase
{
    /// <summary>
    /// Panel depth that SetHomingEffect applies to the icon's facility panel.
    /// </summary>
    const int FacilityReapUIPanelDepth = 580;

    
    protected override IEnumerator Flow()
    {
        Sprite sprite = null;
        var mstItem = Game.Mst.Items.Find(item => item.IsRouletteTicket());
        SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(mstItem.ImagePath, s => { sprite = s; });
        // Polls each frame until the asset callback delivers a non-null sprite; the panel is not
        // shown before then.
        while (sprite == null) { yield return null; }

        yield return ShowTicketPanel(sprite, mstItem);
    }

    IEnumerator ShowTicketPanel(Sprite sprite, Model.MstItem mstItem)
    {
        bool finish = false;
        LocationAvatarSelectTicketPanel panel = SingletonBehaviour<UIManager>.Instance
                .PresentUI<LocationAvatarSelectTicketPanel>();
        panel.Initialize(sprite);
        panel.OnDisappeared = () => { finish = true; };

        // アニメ用にチケット渡しておき、パネルが閉じたら配送アニメを実行する
        Game.User.Items.ObtainItem(mstItem.Id, 1);

        while (!finish) { yield return null; }

        // 配送アニメ
        finish = false;
        HomingIcon icon = SingletonBehaviour<IconLauncher>.Instance
            .CreateHomingProductIcon(Vector3.zero, mstItem, 1);
        SetHomingEffect(icon);
        icon.onArrived = _ => { finish = true; };

        while (!finish) { yield return null; }
    }

    void SetHomingEffect(HomingIcon icon)
    {
        icon.FacilityPanel.depth = FacilityReapUIPanelDepth;
        // The icon panel starts its render queue at the next unused queue taken from BaseUI,
        // rather than using a shared one.
        icon.FacilityPanel.renderQueue = UIPanel.RenderQueue.StartAt;
        icon.FacilityPanel.startingRenderQueue = BaseUI.NextUnusedRenderQueue();
        Util.InstantiateTo(icon.gameObject, SharedPrefab.Find("UIEffFollow"));
    }
}
