/*
 * Wraps visiting user records, resolving their rank from master data when built. Shoppers add a
 * cart request whose product, and for costume orders the costume and color, are looked up once at
 * construction. A cart is a costume order exactly when it carries a color id, which decides both
 * its shown name and whether GetProduct searches the held items.
 */
using UniRx;
using Model;

//お出かけイベント関連

public class VisitingUserModel : IIdentifiedModel
{
    Data.VisitingUser data;

    public VisitingUserModel(Data.VisitingUser data)
    {
        this.data = data;
        Rank = Game.Mst.Ranks.FetchById(data.mstRankId);
    }

    public int Id
    {
        get { return data.id; }
    }

    public int generationNumber
    {
        get { return data.generationNumber; }
    }

    public string Nickname
    {
        get { return data.nickname; }
    }

    public MstRank Rank { get; private set; }

    public AvatarModel Avatar
    {
        get { return data.avatar; }
    }
}

public class VisitingShopperModel : VisitingUserModel
{
    public VisitingShopperRequestModel Cart;

    //購入したか
    public bool Purchased { get; set; }

    public VisitingShopperModel(Data.VisitingShopper data)
        : base(data)
    {
        Cart = new VisitingShopperRequestModel(data.cart);
    }
}

public class VisitingShopperRequestModel
{
    Data.VisitingShopperRequest data;

    public VisitingShopperRequestModel(Data.VisitingShopperRequest data)
    {
        this.data = data;

        this.MstProduct = Game.Mst.Products.FetchById(data.mstProductId);
        if (data.mstCostumeColorId != null)
        {
            this.MstCostume = MstProduct.MstCostume;
            this.MstCostumeColor = Game.Mst.CostumeColors.FetchById(data.mstCostumeColorId.Value);
        }
    }

    public int Id { get { return data.id; } }

    public int Amount { get { return data.amount; } }

    public string ProductName
    {
        get { return IsCostumeType ? MstCostume.Name : Game.Mst.Items.FetchById(MstProduct.ProductId).Name; }
    }

    public MstProduct MstProduct { get; private set; }
    public MstCostume MstCostume { get; private set; }
    public MstCostumeColor MstCostumeColor { get; private set; }

    public bool IsCostumeType { get { return data.mstCostumeColorId != null; } }

    public int Price
    {
        // The total is the per-unit cart price times the amount; a price of 120 and an amount of 3
        // give 360.
        get { return MstProduct.ShoppingCartMoney * Amount; }
    }

    public ItemModel GetProduct(ItemCollection items)
    {
        // Costume orders are not looked up among held items, so null is returned for them.
        if (IsCostumeType) return null;
        return items.FindByMstID(MstProduct.ProductId);
    }
}
