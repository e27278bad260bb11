/*
 * Struct describing one shop entry: ids, categories, display fields, flags, an optional startAt to
 * endAt window and an array of MstShopConfig rows. Because this is a struct, copying it copies the
 * reference to configs, so every copy shares the same array.
 */
namespace Data
{
    using System;
    using Model;

    public struct MstShop
    {
        public int id;
        public int purchasableId;
        public Model.MstShop.Categories category;
        public int mstSeriesId;
        public int displayOrder;
        public Nullable<int> iconDisplayLevel;
        public bool isGift;
        public string description;
        public string imagePath;
        public Nullable<GameTime> startAt;
        public Nullable<GameTime> endAt;
        public MstShopConfig[] configs;
        public bool playable;
        public bool connectable;
        public Model.MstShop.SubCategories subCategory;
        public bool recommendation;
    }
}
