/*
 * Represents a container being edited while cargo moves between ship and port. It adds flags for
 * whether the container was newly added and whether it was bought with money. Build creates a
 * fresh record from a category and ids, with no data id, and marks it as new.
 */
using UnityEngine;
using Model;

/// <summary>
/// 交易船の搭載から降ろすへの編集中の商品コンテナモデル
/// 保存前は交易所のコンテナと搭載した商品のコンテナが同時に存在するので、
/// それぞれでIDが重複しないようにするなどの理由からデータ上のIDは保持しない
/// </summary>
public class TradeShipStagingProductContainerModel : TradeShipProductContainerModel
{
    private bool isNew;
    private bool isBoughtMoney;

    /// <summary>
    /// Containers wrapped from existing records start as neither new nor bought with money.
    /// </summary>
    public TradeShipStagingProductContainerModel( Data.TradeShipProductContainer data ) : base( data )
    {
        this.isNew = false;
        this.isBoughtMoney = false;
    }

    public bool IsNew { get { return isNew; } }

    public bool IsBoughtMoney { get { return isBoughtMoney; } }

    public static TradeShipStagingProductContainerModel Build(
        MstCityProduct.Category category,
        int? productId,
        int? productSubId,
        bool isBoughtMoney )
    {
        var data = new Data.TradeShipProductContainer
        {
            category = category,
            productId = productId,
            productSubId = productSubId,
        };

        return new TradeShipStagingProductContainerModel( data )
        {
            isNew = true,
            isBoughtMoney = isBoughtMoney,
        };
    }
}
