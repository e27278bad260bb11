/*
 * Shows the rewards for cutting weeds and grants them when the close area is clicked. Initialize
 * stores the removed-weed count, spawns a butler avatar and builds the grid. The grid holds one
 * rank cell carrying the count, then one cell per distinct key from FarmRoot.Obstacle.WeedDrops,
 * with amounts summed in dropDictionary. On close, the count is added as rank points and each
 * dictionary entry is credited as crystal, money or items, with homing icons.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;

public class LayoutCutWeedsRewardWindow : WindowUI
{
    [SerializeField] GameObject NGUIAvatar;

    [SerializeField] UIGrid grid;   
    [SerializeField] UIScrollView scrollView;
    [SerializeField] Prefab itemPrefab;

    int removeWeedsAmount;
    Dictionary<Model.MstObstacleDrop, int> dropDictionary = new Dictionary<Model.MstObstacleDrop, int>();

    public void Initialize(int removeWeedsAmount)
    {
        this.removeWeedsAmount = removeWeedsAmount;
        LoadAvatarView();
        UpdateView();
    }

    void LoadAvatarView()
    {
        var avatar = AvatarManager.Avatars.GenerateNGUIControl(DummyAvatarModelFactory.Butler(), NGUIAvatar, null);
        avatar.ChangeAnimation(AnimationRequest.Idle());
    }

    void UpdateView()
    {
        // Old cells are cleared before the rebuild; afterwards the grid and scroll view are
        // repositioned.
        Util.DeleteAllChildren(grid.transform);
        GenerateItem();
        grid.repositionNow = true;
        grid.Reposition();
        scrollView.UpdatePosition();
    }

    void GenerateItem()
    {
        var weedDrops = FarmRoot.Obstacle.WeedDrops;
        foreach (var drop in weedDrops)
        {
            var amount = 0;
            // Each drop's amount is its crystal value, else its money value, else 1 for an item.
            // For example, two drops under the same key, each with Money 50, sum to 100.
            if (drop.Crystal != null) amount = (int)drop.Crystal;
            else if (drop.Money != null) amount = (int)drop.Money;
            else if (drop.MstItem != null) amount = 1;
            //既存の drop なら dictionary に足して、新しければadd
            if (dropDictionary.ContainsKey(drop)) dropDictionary[drop] += amount;
            else dropDictionary.Add(drop, amount);
        }

        int index = 0;

        // ランク増加用の枠はここで生成する
        var rankItemGO = Util.InstantiateTo<LayoutCutWeedsRewardItem>(grid.gameObject, itemPrefab);
        rankItemGO.Initialize(true, removeWeedsAmount);
        // Names carry a four-digit index, so the rank cell is 0000_DropItemIcon and the first drop
        // cell is 0001_DropItemIcon, following creation order.
        rankItemGO.name = index.ToString("D4") + "_DropItemIcon";
        index++;

        // drops の枠生成はここから
        var dropItemDictionaryKeyArray = new Model.MstObstacleDrop[dropDictionary.Keys.Count];
        dropDictionary.Keys.CopyTo(dropItemDictionaryKeyArray, 0);
        for (var i = 0; i < dropDictionary.Count; i++)
        {
            var dropItem = dropItemDictionaryKeyArray[i];
            var dropAmount = dropDictionary[dropItem];

            var itemGO = Util.InstantiateTo<LayoutCutWeedsRewardItem>(grid.gameObject, itemPrefab);
            itemGO.Initialize(false, dropAmount, dropItem);
            itemGO.name = index.ToString("D4") + "_DropItemIcon";
            index++;
        }
    }

    public void OnCloseAreaClicked()
    {
        // Granting happens after Close is called, using the amounts gathered at build time.
        Close();
        GainItems();
    }

    void GainItems()
    {
        var fromPosition = transform.localPosition;

        // add rank
        IngameController.Instance.AddRankPoint(removeWeedsAmount, fromPosition, IconLauncher.Type.Homing);

        // add drops
        var addedAmount = 0;
        var dropItemDictionaryKeyArray = new Model.MstObstacleDrop[dropDictionary.Keys.Count];
        dropDictionary.Keys.CopyTo(dropItemDictionaryKeyArray, 0);
        for (var i = 0; i < dropDictionary.Count; i++)
        {
            var dropItem = dropItemDictionaryKeyArray[i];
            var dropAmount = dropDictionary[dropItem];

            // Null keys get no reward.
            if (dropItem == null) continue;

            // drop各のリソースを増やされる
            if (dropItem.Crystal != null)
            {
                Game.User.Crystal += dropAmount;
                SingletonBehaviour<IconLauncher>.Instance.CreateHomingCrystalIcon(fromPosition, dropAmount);
            }

            if (dropItem.Money != null)
            {
                Game.User.Money += dropAmount;
                SingletonBehaviour<IconLauncher>.Instance.CreateHomingMoneyIcon(fromPosition, dropAmount);
            }

            // The item record is fetched from master data by id and granted with dropAmount as its
            // count.
            if (dropItem.MstItemId != null) {
                var item = Game.Mst.Items.FetchById(dropItem.MstItemId.Value);
                IngameController.Instance.ObtainItemWithHomingIcon(item, dropAmount, fromPosition);
            }

            addedAmount++;
        }
    }
}
