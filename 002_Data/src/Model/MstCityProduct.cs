/*
 * Models a product that a city offers for exchange. It combines its master row with the
 * TradeProduct it names and the friendship row that unlocks it. Both links are created on first
 * access and kept in fields. Unlock checks depend on that friendship row. The crystal price comes
 * from the item, costume or shop master, depending on category.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Model
{
    public class MstCityProduct : IIdentifiedModel
    {
        private Data.MstCityProduct data;
        private TradeProduct tradeProduct = null;
        private MstCityFriendshipActivation mstCityFriendShipActivation = null;

        public MstCityProduct(Data.MstCityProduct data)
        {
            this.data = data;
        }

        private TradeProduct TradeProduct
        {
            get
            {
                if (tradeProduct == null)
                {
                    // City products carry no sub-ID, so the TradeProduct is built with null for
                    // it.
                    tradeProduct = new TradeProduct(data.category, data.productId, null);
                }
                return tradeProduct;
            }
        }

        public int Id { get { return data.id; } }

        // local_price
        // ローカル通貨での価格
        public int LocalPrice { get { return data.localPrice; } }

        public static MstCityProduct FindBy(MstCityProduct.Category category, int? productId, TradeShipCityModel city)
        {
            // Matches category, product ID and the city's master ID. Returns the first hit, or
            // null when List.Find finds none.
            return Game.Mst.CityProducts.Find(r => r.data.category == category && r.data.productId == productId && r.data.mstCityId == city.MstCity.Id);
        }

        // mst_city_id
        // マスターデータの海上の町
        public int MstCityId { get { return data.mstCityId; } }
        /// <summary>
        /// Looked up in the master list on every read rather than stored.
        /// </summary>
        public MstCity MstCity { get { return Game.Mst.Cities.FindById(data.mstCityId); } }

        public MstItem MstItem { get { return TradeProduct.MstItem; } }
        public MstFacility MstFacility { get { return TradeProduct.MstFacility; } }
        public MstCostume MstCostume { get { return TradeProduct.MstCostume; } }
        public MstCostumeColor MstCostumeColor { get { return TradeProduct.MstCostumeColor; } }
        public MstItemRecipe MstItemRecipe { get { return TradeProduct.MstItemRecipe; } }
        public bool IsItem { get { return TradeProduct.IsItem; } }
        public bool IsCostume { get { return TradeProduct.IsCostume; } }
        public bool IsDecoration { get { return TradeProduct.IsDecoration; } }
        public String ImagePath { get { return TradeProduct.ImagePath; } }
        /// <summary>
        /// 上部に表示されているかどうか
        /// true:表示、false:非表示
        /// </summary>
        public bool IsTopDisplay { get { return data.topDisplay; } }
        /// <summary>
        /// 提督スキルの交渉術に必要なレベルの取得
        /// このレベル未満であれば交換できない
        /// </summary>
        public int RequireTalkingSkill { get { return data.requiredTalkingLevel; } }
        /// <summary>
        /// 商品のカテゴリの取得
        /// </summary>
        public MstCityProduct.Category ProductCategory { get { return data.category; } }
        /// <summary>
        /// 交換時の支払い方法を取得できる
        /// </summary>
        public MstCityProduct.Payment ProductPayment { get { return data.payment; } }

        /// <summary>
        /// キオスクで使用される商品かどうかを確かめる
        /// </summary>
        public bool IsKioskDisposable { get { return TradeProduct.IsKioskDisposable; } }

        /// <summary>
        /// 指定した商品が燃料かを調べる
        /// 燃料の場合はtrue
        /// </summary>
        public bool IsCoal { get { return IsItem && Game.Mst.TradeSetting.IsCoalItem(MstItem); } }
        /// <summary>
        /// 指定した商品が燃料であった場合は補給を行ったときに保有できる量を取得できる
        /// </summary>
        public int FuelPerUnit { get { return !IsItem ? 0 : Game.Mst.TradeSetting.FuelPerItem(MstItem); } }

        /// <summary>
        /// 解放に必要な好感度レベルを取得できる
        /// </summary>
        public int RequireFriendship
        {
            get
            {
                // Products with no unlock row report 0.
                if (MstCityFriendShipActivation == null) { return 0; }
                return MstCityFriendShipActivation.RequiredLevel;
            }
        }

        /// <summary>
        /// クリスタルによる購入時の価格を取得できる
        /// </summary>
        public int Crystal
        {
            get { return calcCrystalPrice(); }
        }

        /// <summary>
        /// 海上の町の好感度レベルが必要レベル以下の場合にtrue
        /// </summary>
        public bool IsUnknown(TradeShipCityModel city)
        {
            return IsUnknown(city.FriendshipLevel);
        }

        /// <summary>
        /// 海上の町の好感度レベルが必要レベルに達していれば交換できる
        /// true:解禁、false:未解禁
        /// </summary>
        public bool IsExchangable(TradeShipCityModel city)
        {
            return IsExchangable(city.FriendshipLevel);
        }

        /// <summary>
        /// 指定の交渉術のレベルが提督スキルの交渉術に対応しているかどうか
        /// </summary>
        public bool IsExchangableTalk(int talkingSkillLevel)
        {
            return RequireTalkingSkill <= talkingSkillLevel;
        }

        public bool IsUnknown(int currentLevel)
        {
            // With required level 3, current levels 1 to 3 count as unknown. Without an unlock row
            // the result is false.
            if (MstCityFriendShipActivation == null) { return false; }
            return MstCityFriendShipActivation.RequiredLevel >= currentLevel;
        }

        public bool IsExchangable(int currentLevel)
        {
            // True once the current level reaches the required level. With no unlock row it is
            // false, even though RequireFriendship then reports 0.
            if (MstCityFriendShipActivation == null) { return false; }
            return MstCityFriendShipActivation.RequiredLevel <= currentLevel;
        }

        public MstCityFriendshipActivation MstCityFriendShipActivation
        {
            get
            {
                // A null result is not kept, so a product with no unlock row repeats the search on
                // every read.
                if (mstCityFriendShipActivation == null)
                {
                    mstCityFriendShipActivation = MstCityFriendshipActivation.GetActivation(this);
                }
                return mstCityFriendShipActivation;
            }
        }

        public int GetMoneyRaisedValue(int money)
        {
            // Adds the city's raise for the given money to the local price.
            return LocalPrice + MstCity.GetMoneyRaisingValue(money);
        }

        public enum Category
        {
            Item = 0,
            Costume = 1,
            Animal = 2,
            Facility = 3,
            TreeFacility = 4,
            DecorationFacility = 5
        }

        public enum Payment
        {
            Nothing = 0,
            LocalPrice = 1,
            Crystal = 2,
            Money = 3
        }

        private int calcCrystalPrice()
        {
            // Items and costumes read Crystal from their own master. Decorations read the first
            // shop config's Crystal, which must have a value. A product in none of these three
            // categories throws.
            if (IsItem)
            {
                return Model.MstItem.FindById(MstItem.Id).Crystal;
            }
            else if (IsCostume)
            {
                return Model.MstCostume.FindByID(MstCostume.Id).Crystal;
            }
            else if (IsDecoration)
            {
                // 最初の設定を参照する
                var mstShop = MstShop.FindByID(MstFacility.Id);
                return mstShop.Configs.First().Crystal.Value;
            }
            else
            {
                // 例外、到達しないはず
                throw new Exception("invalid category");
            }
        }
    }
}
