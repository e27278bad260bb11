/*
 * Holds the player's costumes as a list of CostumeItemModel entries, with amounts per color kept
 * inside each entry. FindByMstCostume creates and adds an empty entry when it finds no match, so
 * lookups and amount changes for an unheld costume succeed but grow the list. Capacity checks
 * count only non-default costumes against the costume cabin's capacity. Reload and ChangeCostume
 * change the list only after the server call succeeds.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using Data;
using Model;
using UniPromise;
using UniRx;

public class CostumeItemCollection : List<CostumeItemModel>
{
    public CostumeItemCollection()
    {
    }

    public CostumeItemCollection(List<CostumeItem> data)
    {
        this.AddRange(data.Select(d => new CostumeItemModel(d)));
    }

    public CostumeItemModel FindByMstCostume(Model.MstCostume mstCostume)
    {
        var model = Find(i => i.MstCostume == mstCostume);
        if (model == null)
        {
            model = new CostumeItemModel(mstCostume);
            Add(model);
        }
        return model;
    }

    public int AmountOfColor(Model.MstCostume costume, Model.MstCostumeColor costumeColor)
    {
        return FindByMstCostume(costume).AmountOfColor(costumeColor);
    }

    public int TotalAmount
    {
        get
        {
            return this.Where(c => !c.MstCostume.IsDefaultCostume).Sum(c => c.TotalAmount);
        }
    }

    public bool CanObtain(int amount = 1)
    {
        // With 48 held and capacity 50, CanObtain(2) is true and CanObtain(3) is false.
        return TotalAmount + amount <= Game.User.Facilities.CostumeCabin.Capacity;
    }

    public void IncreaseAmount(Model.MstCostume mstCostume, Model.MstCostumeColor mstColor, int amount)
    {
        var data = FindByMstCostume(mstCostume);
        data.IncreaseAmount(mstColor, amount);
    }

    public void DecreaseAmount(Model.MstCostume mstCostume, Model.MstCostumeColor mstColor, int amount)
    {
        var data = FindByMstCostume(mstCostume);
        data.DecreaseAmount(mstColor, amount);
    }

    /// <summary>
    /// Builds a new collection from each entry's Clone().
    /// </summary>
    public CostumeItemCollection Clone()
    {
        var clone = new CostumeItemCollection();
        foreach (var costumeItem in this) { clone.Add(costumeItem.Clone()); }
        return clone;
    }

    public Promise<Unit> Reload()
    {
        // The first handler clears the list and the second refills it from the response, in that
        // order.
        return Api.CostumeApi.Index()
            .Done((data) => { this.Clear(); })
            .Done((data) => { this.AddRange(data.Select(d => new CostumeItemModel(d))); })
            .AsUnit();
    }

    public Promise<Unit> ChangeCostume(AvatarModel avatar, Model.MstCostume mstCostume, Model.MstCostumeColor mstColor)
    {
        // After a successful change, the costume and color the avatar.costume handler reads go
        // back into the inventory, and the chosen costume and color are taken out.
        return Api.CostumeApi.ChangeCostume(avatar, mstCostume, mstColor)
            .Done((_) => { IncreaseAmount(avatar.costume.Mst, avatar.costume.Color, 1); })
            .Done((_) => { DecreaseAmount(mstCostume, mstColor, 1); });
    }

    /// <summary>
    /// Non-default costumes with any amount held, in a new collection that holds the same entry
    /// objects as this one.
    /// </summary>
    public CostumeItemCollection Avilable
    {
        get
        {
            var available = new CostumeItemCollection();
            available.AddRange(FindAll(c => c.TotalAmount > 0 && !c.MstCostume.IsDefaultCostume));
            return available;
        }
    }
}
