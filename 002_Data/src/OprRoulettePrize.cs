/// <summary>
/// Describes one roulette prize by its wheel position, holding either a decoration facility id or
/// an item id. PrizeType treats any prize without a decoration id as an item. ImagePath takes the
/// image from the master shop or item record found for that id. Amount is fixed at one per prize.
/// </summary>
public class OprRoulettePrize
{
    public enum Type
    {
        Decoration,
        Item
    }

    public const int Amount = 1;

    public int wheelIndex;
    public int? mstDecorationFacilityId; // 装飾アイテムの時のみ
    public int? mstItemId; // アイテムの時のみ

    public Model.MstShop MstShop { get { return Model.MstShop.FindByFacilityID(mstDecorationFacilityId.GetValueOrDefault()); } }
    public Model.MstItem MstItem { get { return Model.MstItem.FindById(mstItemId.GetValueOrDefault()); } }
    public Type PrizeType { get { return mstDecorationFacilityId == null ? Type.Item : Type.Decoration; } }
    public string ImagePath
    {
        get
        {
            switch (PrizeType)
            {
                case Type.Decoration:
                    return MstShop.ImagePath;
                case Type.Item:
                    return MstItem.ImagePath;
                default:
                    return string.Empty;
            }
        }
    }
}
