/*
 * Wraps one cargo container record on a trade ship and exposes its product through a TradeProduct
 * built from the record's category, product id and sub id. Facility, decoration and tree products
 * also get their shop master entry at construction, and ShopPrice reads that entry. LocalPrice
 * first looks for a price entry for this product in the current city. Without one, it derives a
 * price from the product's default money by category, using a square root that is floored at 1.
 */
using System;
using UnityEngine;
using Model;

/// <summary>
/// 交易船に搭載されているコンテナ (販売アイテム) のモデル
/// </summary>
public class TradeShipProductContainerModel : TradeShipContainerModel, IIdentifiedModel
{
    private const int ContentsAmount = 1; // 1種類のものしか入れられない

    /// <summary>
    /// Raw container record. Id, Locked, Data and the city price lookups read it directly, while
    /// product identity goes through tradeProduct.
    /// </summary>
    Data.TradeShipProductContainer data;

    /// <summary>
    /// Looked up only for facility, decoration and tree products and stays null for every other
    /// kind, which makes ShopPrice return 0.
    /// </summary>
    private Model.MstShop mstShop = null;
    private readonly TradeProduct tradeProduct;

    public TradeShipProductContainerModel( Data.TradeShipProductContainer data )
    {
        this.data = data;
        tradeProduct = new TradeProduct( data.category, data.productId, data.productSubId );
        if ( tradeProduct.IsFacility || tradeProduct.IsDecoration || tradeProduct.IsTree )
        {
            // Compares each shop's facility id with this product's facility id, so MstFacility
            // must resolve for these product kinds.
            mstShop = Game.Mst.Shops.Find( m => m.MstFacility.Id == this.MstFacility.Id );
        }
    }

    public int Id { get { return data.id; } }
    public bool Locked { get { return data.locked; } }

    public Model.MstItem MstItem { get { return tradeProduct.MstItem; } }
    public Model.MstFacility MstFacility { get { return tradeProduct.MstFacility; } }
    public Model.MstCostume MstCostume { get { return tradeProduct.MstCostume; } }
    public Model.MstCostumeColor MstCostumeColor { get { return tradeProduct.MstCostumeColor; } }

    public int ProductId { get { return tradeProduct.productId; } }
    public int? ProductSubId { get { return tradeProduct.productSubId; } }
    public Model.MstCityProduct.Category Category { get { return tradeProduct.category; } }

    public Data.TradeShipProductContainer Data { get { return data; } }
    public string ImagePath { get { return tradeProduct.ImagePath; } }

    public bool IsItem { get { return tradeProduct.IsItem; } }
    public bool IsFacility { get { return tradeProduct.IsFacility; } }
    public bool IsDecoration { get { return tradeProduct.IsDecoration; } }
    public bool IsTree { get { return tradeProduct.IsTree; } }
    public bool IsCostume { get { return tradeProduct.IsCostume; } }
    public bool IsKioskDisposable { get { return tradeProduct.IsKioskDisposable; } }

    /// <summary>
    /// Non-items return false before MstItem is read; an item is coal only when its master entry
    /// equals the trade setting's coal item.
    /// </summary>
    public bool IsCoal
    {
        get
        {
            if ( !IsItem )
                return false;

            if ( this.MstItem != Game.Mst.TradeSetting.CoalItem )
                return false;

            return true;
        }
    }

    /// <summary>
    /// Same check as IsCoal, but against the trade setting's refined coal item.
    /// </summary>
    public bool IsRefinedCoal
    {
        get
        {
            if ( !IsItem )
                return false;

            if ( this.MstItem != Game.Mst.TradeSetting.RefinedCoalItem )
                return false;

            return true;
        }
    }

    /// <summary>
    /// Unit price taken from the shop entry through Price(1). Products without a shop entry, such
    /// as items and costumes, report 0.
    /// </summary>
    public int ShopPrice
    {
        get
        {
            if ( this.mstShop == null )
                return 0;
            return this.mstShop.Price( 1 );
        }
    }

    /// <summary>
    /// Returns false when the current city has no entry for this category and product id; otherwise
    /// the entry decides from the city's friendship level.
    /// </summary>
    public bool IsUnknownPrice( TradeShipCityModel currentCity )
    {
        var productData = Model.MstCityProduct.FindBy( this.data.category, this.data.productId, currentCity );
        if ( productData == null )
            return false;

        return productData.IsUnknown( currentCity.FriendshipLevel );
    }

    /// <summary>
    /// A city-specific entry always wins. Only the Item, Costume and DecorationFacility categories
    /// are computed here, and any other category without a city entry throws.
    /// </summary>
    public int LocalPrice( TradeShipCityModel currentCity )
    {
        var productData = Model.MstCityProduct.FindBy( this.data.category, this.data.productId, currentCity );
        if ( productData != null )
            return productData.LocalPrice; // 商品価格が特別に決められているなら、それに従う

        // productId must be set here, because .Value throws InvalidOperationException when it is
        // null.
        var productId = this.data.productId.Value;
        switch ( this.data.category )
        {
        case MstCityProduct.Category.Item:
            return calcItemPrice(productId);

        case MstCityProduct.Category.Costume:
            return calcCostumePrice(productId);

        case MstCityProduct.Category.DecorationFacility:
            return calcDecorationFacilityPrice(productId);
        }
        throw new Exception( "invalid category" );
    }

    /// <summary>
    /// Both branches read the same kiosk default money; only the divisor differs, 16 for
    /// silo-stored items and 4 for the rest.
    /// </summary>
    private int calcItemPrice( int productId )
    {
        var mstItem = Model.MstItem.FindById( productId );
        if ( mstItem.Stored == ItemStoreType.InSilo )
        {
            var money = MstProduct.FindByMstItem( mstItem ).KioskDefaultMoney;
            return calcLocalPriceInSilo( money );
        }
        else
        {
            var money = MstProduct.FindByMstItem( mstItem ).KioskDefaultMoney;
            return calcLocalPriceManufactural( money );
        }
    }

    private int calcCostumePrice( int productId )
    {
        var mstCostume = Model.MstCostume.FindByID( productId );
        var money = MstProduct.FindByMstCostume( mstCostume ).KioskDefaultMoney;
        return calcLocalPriceManufactural( money );
    }

    /// <summary>
    /// Takes the money of the facility shop's CurrentShopConfig(0); it must be non-null, because
    /// calcLocalPriceDecorationFacility reads .Value.
    /// </summary>
    private int calcDecorationFacilityPrice( int productId )
    {
        var mstShop = MstShop.FindByFacilityID( productId );
        var shopConfig = mstShop.CurrentShopConfig( 0 );
        return calcLocalPriceDecorationFacility( shopConfig.Money );
    }

    /// <summary>
    /// Example: money 400 gives sqrt(400/16) = 5. Money 10 gives sqrt(0.625) ≈ 0.79, which
    /// truncates to 0 and is raised to 1.
    /// </summary>
    private int calcLocalPriceInSilo( int money )
    {
        return ceilLocalPrice( (int)Math.Sqrt( (float)money / 16d ) );
    }

    /// <summary>
    /// Example: money 400 gives sqrt(400/4) = 10.
    /// </summary>
    private int calcLocalPriceManufactural( int money )
    {
        return ceilLocalPrice( (int)Math.Sqrt( (float)money / 4d ) );
    }

    /// <summary>
    /// Example: money 800 gives sqrt(800/8) = 10.
    /// </summary>
    private int calcLocalPriceDecorationFacility( int? money )
    {
        return ceilLocalPrice( (int)Math.Sqrt( (float)money.Value / 8d ) );
    }

    /// <summary>
    /// Floors every derived price at 1, so truncating a small square root never yields 0.
    /// </summary>
    private int ceilLocalPrice( int localPrice )
    {
        if ( localPrice <= 0 )
            return 1;
        return localPrice;
    }
}
