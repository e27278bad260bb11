/*
 * Models a souvenir that a city offers, either a costume pattern item or a decoration facility,
 * with a crystal amount. Its city, target record and image are looked up in the shared Game.Mst
 * lists on each read. The friendship row that unlocks it comes from
 * MstCityFriendshipActivation.GetActivation.
 */
namespace Model
{
    /// <summary>
    /// 海上の町のおみやげデータ
    /// </summary>
    public class MstCitySouvenir : IIdentifiedModel
    {
        private Data.MstCitySouvenir data;
        private MstCityFriendshipActivation mstCityFriendShipActivation = null;

        public MstCitySouvenir(Data.MstCitySouvenir data)
        {
            this.data = data;
        }

        public int Id { get { return data.id; } } // マスタデータのID
        public MstCitySouvenirCategory Category { get { return data.category; } } // おみやげのカテゴリ、衣装の柄か装飾施設か
        public int ProductId { get { return data.productId; } } // おみやげのID
        public int CrystalAmount { get { return data.crystalAmount; } } // クリスタルの量
        public bool TopDisplay { get { return data.topDisplay; } }

        public MstCity MstCity { get { return Game.Mst.Cities.FindById(data.mstCityId); } }
        public MstCityFriendshipActivation MstCityFriendShipActivation
        {
            get
            {
                // A null result is not kept, so a souvenir with no unlock row repeats the search
                // on every read.
                if (mstCityFriendShipActivation == null)
                {
                    mstCityFriendShipActivation = MstCityFriendshipActivation.GetActivation(this);
                }
                return mstCityFriendShipActivation;
            }
        }

        public bool IsCostumePattern { get { return data.category == MstCitySouvenirCategory.CostumePattern; } }
        public bool IsDecorationFacility { get { return data.category == MstCitySouvenirCategory.DecorationFacility; } }
        /// <summary>
        /// CostumePattern and DecorationFacility both look up the same productId, so callers use
        /// the one that matches Category.
        /// </summary>
        public MstItem CostumePattern { get { return Game.Mst.Items.FindById(data.productId); } }
        public MstFacility DecorationFacility { get { return Game.Mst.Facilities.FindById(data.productId); } }

        public string ImagePath 
        {
            get
            {
                // Decoration facilities take their image from the facility's shop entry. Every
                // other category, costume patterns included, takes it from the item master.
                if (IsDecorationFacility)
                {
                    return MstShop.FindByFacilityID(data.productId).ImagePath;
                }
                return MstItem.FindById(data.productId).ImagePath;
            }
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
        /// 指定の好感度レベルが必要レベルに達していれば交換できる
        /// true:解禁、false:未解禁
        /// </summary>
        public bool IsExchangable(int level)
        {
            // Looks up the unlock row on each call instead of using the cached property. A row
            // that needs level 2 unlocks at 2 and above.
            return MstCityFriendshipActivation.GetActivation(this).RequiredLevel <= level;
        }
    }
}
