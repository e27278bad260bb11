/*
 * Edits the ship's avatar and product containers through the server and keeps the local
 * inventories in step with each move. Loading a product container takes one unit out of the user's
 * items, costumes or stored facilities, and unloading puts one unit back. AddUserItem and
 * RemoveUserItem map each container category to the matching store. Each request first updates the
 * ship's container lists from the response, and only then adjusts inventory. Buying and exchanging
 * also change the ship's money through SpendMoney, and selling passes a negated amount to it.
 * DeleteAvatarContainer only changes local state and sends no request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Api;
using Data;
using Model;
using UniRx;
using UniPromise;

public class TradeShipContainerAction
{
    private UserModel user;
    private TradeShipModel tradeShip;

    public TradeShipContainerAction(UserModel user)
    {
        this.user = user;
        this.tradeShip = user.TradeShip;
    }

    public Promise<Unit> EditAvatarContainers(List<TradeShipAvatarContainerModel> addContainers,
        List<TradeShipAvatarContainerModel> removeContainers)
    {
        // New containers are sent as their data, while removed ones are identified only by id.
        var addIds = addContainers.Select(c => c.Data).ToList();
        var removeIds = removeContainers.Select(c => c.Id).ToList();
        return TradeShipAvatarContainerApi.Edit(addIds, removeIds)
           .Done(data => tradeShip.UpdateAvatarContainers(data))
           .AsUnit();
    }


    public Promise<Unit> EditProductContainers(List<TradeShipStagingProductContainerModel> addContainers,
        List<TradeShipStagingProductContainerModel> removeContainers)
    {
        // Null lists become empty, so the id lists and the inventory loops below need no special
        // cases.
        if (addContainers == null) addContainers = new List<TradeShipStagingProductContainerModel>();
        if (removeContainers == null) removeContainers = new List<TradeShipStagingProductContainerModel>();
        var addIds = addContainers.Select(c => c.Data).ToList();
        var removeIds = removeContainers.Select(c => c.Id).ToList();
        return TradeShipProductContainerApi.Edit(addIds, removeIds)
           .Done(data => tradeShip.UpdateProductContainers(data))
           .Done(_ =>
            {
                // Each removed container returns one unit to the user. Each added container takes
                // one unit, except those bought with money, which are not drawn from held items.
                removeContainers.ForEach(m => AddUserItem(m));
                addContainers.ForEach(m =>
                {
                    if (!m.IsBoughtMoney)
                    {
                        RemoveUserItem(m);
                    }
                });
            })
           .AsUnit();
    }

    public Promise<Unit> RemoveContainers(List<TradeShipProductContainerModel> removeProducts,
        List<TradeShipAvatarContainerModel> removeAvatars)
    {
        var productRemoveIds = removeProducts.Select(c => c.Id).ToList();
        var avatarRemoveIds = removeAvatars.Select(c => c.Id).ToList();
        // Goes through the ship API, so the whole ship is replaced. Only product containers give
        // items back, and removed avatars return nothing here.
        return TradeShipApi.RemoveContainers(productRemoveIds, avatarRemoveIds)
           .Done(data => tradeShip.UpdateTradeShip(data))
           .Done(_ => { removeProducts.ForEach(m => AddUserItem(m)); })
           .AsUnit();
    }

    public Promise<Unit> DiscardContainers(List<TradeShipProductContainerModel> discardContainers)
    {
        var removeIds = discardContainers.Select(c => c.Id).ToList();
        // Discarded containers are not returned to the user's inventory; only the container list
        // changes.
        return TradeShipProductContainerApi.Discard(removeIds)
           .Done(data => tradeShip.UpdateProductContainers(data))
           .AsUnit();
    }

    public Promise<Unit> Lock(List<TradeShipProductContainerModel> lockContainers)
    {
        var lockIds = lockContainers.Select(c => c.Id).ToList();
        return TradeShipProductContainerApi.Lock(lockIds)
           .Done(data => tradeShip.UpdateProductContainers(data))
           .AsUnit();
    }

    public Promise<Unit> Exchange(Model.MstCityProduct cityProduct, int amount, List<TradeShipProductContainerModel> exchangeContainers,
        int money, int crystal, int? costumeColorId = null)
    {
        var exchangeIds = exchangeContainers.Select(c => c.Id).ToList();
        // The money argument is passed to SpendMoney after the containers update. The crystal
        // amount and the costume colour are only sent to the server.
        return TradeShipProductContainerApi.Exchange(cityProduct, amount, exchangeIds, money, crystal, costumeColorId)
           .Done(data => tradeShip.UpdateProductContainers(data))
           .Done(_ => tradeShip.SpendMoney(money))
           .AsUnit();
    }

    public void DeleteAvatarContainer(AvatarModel retireAvatar)
    {
        // Local only: the avatar's container is removed from the list. The remaining entries are
        // then passed through UpdateAvatarContainers as data, the same path a server response
        // takes.
        var targetContainer = tradeShip.AvatarContainers.Find(c => c.AvatarId == retireAvatar.id);
        tradeShip.AvatarContainers.Remove(targetContainer);
        tradeShip.UpdateAvatarContainers(tradeShip.AvatarContainers.Select(c => c.Data).ToList());
    }

    private void AddUserItem(TradeShipProductContainerModel container)
    {
        // Each container holds one unit. Items and costumes go back to their own stores, and all
        // three facility categories go to stored facilities. Animal or unknown categories throw,
        // which happens inside the caller's Done callback.
        switch (container.Category)
        {
            case Model.MstCityProduct.Category.Item:
                user.Items.ObtainItem(container.MstItem.Id, 1);
                break;
            case Model.MstCityProduct.Category.Costume:
                user.Costumes.IncreaseAmount(container.MstCostume, container.MstCostumeColor, 1);
                break;
            case Model.MstCityProduct.Category.Facility:
            case Model.MstCityProduct.Category.TreeFacility:
            case Model.MstCityProduct.Category.DecorationFacility:
                user.StoredFacilities.IncreaseAmount(container.MstFacility.Id, 1);
                break;
            case Model.MstCityProduct.Category.Animal:
                throw new NotImplementedException("Container/Edit  Removeで Animal が未実装");
            default:
                throw new Exception("remove containerのカテゴリが変:" + container.Category);
        }
    }

    private void RemoveUserItem(TradeShipProductContainerModel container)
    {
        // Mirrors AddUserItem, taking one unit out of the same store for each category and
        // throwing for the same categories.
        switch (container.Category)
        {
            case Model.MstCityProduct.Category.Item:
                user.Items.UseItem(container.MstItem.Id, 1);
                break;
            case Model.MstCityProduct.Category.Costume:
                user.Costumes.DecreaseAmount(container.MstCostume, container.MstCostumeColor, 1);
                break;
            case Model.MstCityProduct.Category.Facility:
            case Model.MstCityProduct.Category.TreeFacility:
            case Model.MstCityProduct.Category.DecorationFacility:
                user.StoredFacilities.DecreaseAmount(container.MstFacility.Id, 1);
                break;
            case Model.MstCityProduct.Category.Animal:
                throw new NotImplementedException("Container/Edit Add で Animal が未実装");
            default:
                throw new Exception("remove containerのカテゴリが変:" + container.Category);
        }
    }

    public Promise<Unit> Sell(List<TradeShipProductContainerModel> sellContainers, int money)
    {
        var sellIds = sellContainers.Select(c => c.Id).ToList();

        // The remaining containers are worked out here, but the ship's list only changes once
        // the server accepts the sale.
        var pContainers = tradeShip.ProductContainers;
        // Contains matches by reference, so the sold list must hold the same instances as
        // ProductContainers for them to be left out.
        var remainData = pContainers.Where(c => !sellContainers.Contains(c)).Select(r => r.Data).ToList();

        return TradeShipProductContainerApi.Sell(sellIds)
           .Done(_ => tradeShip.SpendMoney(-money))
           .Done(_ => tradeShip.UpdateProductContainers(remainData));
    }
    
    public Promise<Unit> Buy(int mstCityProductId, int amount, int price, int? mstCostumeColorId)
    {
        // Containers come from the response, and then the caller's price is passed to SpendMoney.
        // The crystal variant below changes no money locally.
        return TradeShipProductContainerApi.Buy(mstCityProductId, amount, mstCostumeColorId)
           .Done(data => tradeShip.UpdateProductContainers(data))
           .Done(_ => tradeShip.SpendMoney(price))
           .AsUnit();
    }
    
    public Promise<Unit> BuyWithCrystal(int mstCityProductId, int amount, int? mstCostumeColorId)
    {
        return TradeShipProductContainerApi.BuyWithCrystal(mstCityProductId, amount, mstCostumeColorId)
           .Done(data => tradeShip.UpdateProductContainers(data))
           .AsUnit();
    }

    public Promise<Unit> FuelBuy(int mstCityProductId, int amount, int price, int? mstCostumeColorId)
    {
       // Fuel purchases replace the whole ship from the response, unlike Buy, which only refreshes
       // product containers.
       return TradeShipProductContainerApi.FuelBuy(mstCityProductId, amount, mstCostumeColorId)
           .Done(data => tradeShip.UpdateTradeShip(data))
           .AsUnit();
       
    }
    
    public Promise<Unit> FuelBuyWithCrystal(int mstCityProductId, int amount, int? mstCostumeColorId)
    {
        return TradeShipProductContainerApi.FuelBuyWithCrystal(mstCityProductId, amount, mstCostumeColorId)
           .Done(data => tradeShip.UpdateTradeShip(data))
           .AsUnit();
    }
}
