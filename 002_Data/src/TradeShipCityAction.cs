/*
 * Sends city-related trade ship requests and mirrors each success into local models. A souvenir
 * purchase adds to the user's holdings, and activation flips the matching city. Enhancement
 * refreshes product containers, and fuel charging replaces the whole ship. The user and ship
 * models are captured once in the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Api;
using Data;
using Model;
using UniRx;
using UniPromise;

public class TradeShipCityAction
{
    private UserModel user;
    private TradeShipModel tradeShip;

    public TradeShipCityAction(UserModel user)
    {
        this.user = user;
        tradeShip = user.TradeShip;
    }

    public Promise<Unit> PurchaseSouvenir(int mstCitySouvenirId, int amount)
    {
        return TradeShipCityApi.PurchaseSouvenir(mstCitySouvenirId, amount).Done(_ =>
        {
            // Runs only after the server accepts the purchase, so local holdings change only on
            // success.
            AddUserItem(mstCitySouvenirId, amount);
        });
    }

    public Promise<TradeShipCityModel> Activate(int mstCityId)
    {
        // Looked up before the request, so the promise resolves to the very instance that was
        // activated.
        var city = tradeShip.Cities.Find(c => c.MstCity.Id == mstCityId);
        return TradeShipCityApi.Activate(mstCityId).Done(_ => { city.Activate(); })
           .Select(_ => city);
    }

    public Promise<TradeEnhanceResultModel> Enhance(int mstEnhanceProductId, int? mstEnhanceToolId, bool withCrystal,
        int amount)
    {
        return TradeShipCityApi.Enhance(mstEnhanceProductId, mstEnhanceToolId, withCrystal, amount)
           .Done(data => tradeShip.UpdateProductContainers(data.productContainers))
           .Select(data => new TradeEnhanceResultModel(data));
    }

    public Promise<Unit> ChargeFuel(Model.MstCityProduct cityProduct, int amount,
        List<TradeShipProductContainerModel> exchangeContainers, int money, int crystal)
    {
        // The API takes container ids rather than models, and money and crystal are only sent to
        // the server.
        var exchangeContainerIds = exchangeContainers.Select(c => c.Id).ToList();
        return TradeShipCityApi.ChargeFuel(cityProduct, amount, exchangeContainerIds, money, crystal)
           .Done(data => tradeShip.UpdateTradeShip(data)).AsUnit();
    }

    /// <summary>
    /// Costume pattern souvenirs add exactly one item whatever amount was bought, while decoration
    /// facility souvenirs add the full amount.
    /// </summary>
    private void AddUserItem(int mstCitySouvenirId, int amount)
    {
        var souvenir = Game.Mst.CitySouvenirs.FindById(mstCitySouvenirId);
        // Souvenirs in any other category add nothing locally.
        switch (souvenir.Category)
        {
            case MstCitySouvenirCategory.CostumePattern:
                user.Items.ObtainItem(souvenir.ProductId, 1);
                break;
            case MstCitySouvenirCategory.DecorationFacility:
                user.StoredFacilities.IncreaseAmount(souvenir.ProductId, amount);
                break;
        }
    }
}
