/// <summary>
/// Pairs a regular product with its discounted replacement and computes the discount as (before −
/// after) / before, truncated to a whole percentage. For example, prices 1000 and 750 give 0.25,
/// which becomes 25. A before price of zero gives 0. MaxDiscountPercentage scans Game.Opr.timeSales
/// and returns the largest percentage, or 0 when the list is empty.
/// </summary>
public class OprTimeSale
{
    public string beforeProductId;
    public string afterProductId;

    public static bool IsSaleAfterProduct(string afterProductId)
    {

        return Game.Opr.timeSales.Exists(p => p.afterProductId == afterProductId);
    }

    public static int MaxDiscountPercentage()
    {
        var max = 0;
        foreach (var t in Game.Opr.timeSales)
        {
            int discountPercentage = t.DiscountPercentage;

            if (max < discountPercentage)
            {
                max = discountPercentage;
            }
        }
        return max;
    }

    public int DiscountPercentage
    {
        get
        {
            return (int)(DiscountRate() * 100f);
        }
    }

    float DiscountRate()
    {
        var beforeInAppProduct = Model.MstInAppProduct.FindByProductID(beforeProductId);
        var afterInAppProduct = Model.MstInAppProduct.FindByProductID(afterProductId);
        if (beforeInAppProduct.Price == 0)
        {
            return 0;
        }
        return ((float)(beforeInAppProduct.Price - afterInAppProduct.Price) / (float)beforeInAppProduct.Price);
    }
}
