using System.Collections.Generic;
using UniLinq;

namespace Model
{
    /// <summary>
    /// Wraps a shop entry for a facility. Its configs are tiers that set the price and purchase
    /// limits by how many the player owns and their level.
    /// </summary>
    public class MstShop : IIdentifiedModel
    {
        Data.MstShop data;

        MstFacility mstFacility;

        public MstShop(Data.MstShop data)
        {
            this.data = data;
            // Configs keep the order of the data rows. CurrentShopConfig and AllowedAmount rely on
            // that order going up by amount and level.
            Configs = data.configs.Select(c =>
            {
                return new MstShopConfig(c);
            }).ToList();
        }

        public int Id {
            get {
                return data.id;
            }
        }

        /// <summary>
        /// 購入する対象のID
        /// </summary>
        /// <value>The purchasable identifier.</value>
        public int PurchasableId {
            get {
                return data.purchasableId;
            }
        }

        /// <summary>
        /// ショップのカテゴリ
        /// </summary>
        /// <value>The type.</value>
        public Categories Category {
            get {
                return data.category;
            }
        }

        /// <summary>
        /// シリーズID
        /// </summary>
        public int MstSeriesId {
            get {
                return data.mstSeriesId;
            }
        }

        /// <summary>
        /// 表示順
        /// </summary>
        /// <value>The display order.</value>
        public int DisplayOrder {
            get {
                return data.displayOrder;
            }
        }

        /// <summary>
        /// アイコン表示レベル
        /// </summary>
        /// <value>The icon display level.</value>
        public int? IconDisplayLevel {
            get {
                return data.iconDisplayLevel;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Model.MstShop"/> is gift.
        /// </summary>
        /// <value><c>true</c> if is gift; otherwise, <c>false</c>.</value>
        public bool IsGift {
            get {
                return data.isGift;
            }
        }

        /// <summary>
        /// 購入説明
        /// </summary>
        public string Description {
            get {
                return data.description;
            }
        }

        /// <summary>
        /// 画像パス
        /// </summary>
        /// <value>The image path.</value>
        public string ImagePath {
            get {
                return data.imagePath;
            }
        }

        /// <summary>
        /// 開始時刻
        /// </summary>
        /// <value>The start at.</value>
        public global::GameTime? StartAt {
            get {
                return data.startAt;
            }
        }

        /// <summary>
        /// 終了時刻
        /// </summary>
        /// <value>The end at.</value>
        public global::GameTime? EndAt {
            get {
                return data.endAt;
            }
        }

        /// <summary>
        /// 購入コンフィグのリスト
        /// </summary>
        public List<MstShopConfig> Configs { get; protected set; }

        /// <summary>
        /// 置ける建物かどうか
        /// </summary>
        /// <value>The playable.</value>
        public bool Playable {
            get {
                return data.playable;
            }
        }

        /// <summary>
        /// 街と建物を接続するかどうか（敷物ならfalse）
        /// </summary>
        /// <value>The connectable.</value>
        public bool Connectable {
            get {
                return data.connectable;
            }
        }

        /// <summary>
        /// 敷物のサブカテゴリ
        /// 敷物を細分化しレーティングを行うために使用する
        /// </summary>
        public SubCategories SubCategory {
            get {
                return data.subCategory;
            }
        }

        /// <summary>
        /// おすすめかどうか
        /// </summary>
        /// <value><c>true</c> if is recommendation; otherwise, <c>false</c>.</value>
        public bool IsRecommendation {
            get {
                return data.recommendation;
            }
        }

        /// <summary>
        /// 名称取得
        /// </summary>
        /// <value>The name.</value>
        public string Name {
            get {
                // Animal entries use the slot config's name. Both branches go through MstFacility,
                // so a missing facility throws here.
                return this.Category == Categories.Animal
                    ? this.MstFacility.SlotConfig.name
                    : this.MstFacility.Name;
            }
        }

        /// <summary>
        /// 所持数から現在の購入設定を取得する
        /// </summary>
        /// <returns>The shop config.</returns>
        /// <param name="havingAmount">現在の所持数</param>
        public MstShopConfig CurrentShopConfig(int havingAmount)
        {
            MstShopConfig tmpConfig = null;
            // Stops at the first tier whose AllowedAmount is above the owned count. If none is,
            // the last tier is used. If there are no configs, null is returned. With limits 1 and
            // 3, owning 2 picks the second tier.
            foreach (var config in Configs) {
                tmpConfig = config;
                if (havingAmount < config.AllowedAmount) {
                    break;
                }
            }
            return tmpConfig;
        }

        /// <summary>
        /// 施設のマスタ情報
        /// </summary>
        /// <value>The mst facility.</value>
        public MstFacility MstFacility {
            get {
            
                if (mstFacility == null) {
                    // PurchasableId is read as a facility id. A null result is looked up again on
                    // the next read.
                    mstFacility = Model.MstFacility.FindByID(this.PurchasableId);
                }
                return mstFacility;
            }
        }

        /// <summary>
        /// 装飾系かどうか判定する
        /// </summary>
        /// <returns><c>true</c>装飾系<c>false</c>それ以外</returns>
        public bool IsDecoration
        {
            get {
                return this.Category == Categories.Decoration;
            }
        }

        /// <summary>
        /// 購入期間が制限されているかどうか。
        /// </summary>
        /// <returns><c>true</c>if this instance is limited by time; otherwise, <c>false</c>.</returns>
        public bool IsLimitedByTime() {
            return this.StartAt != null || this.EndAt != null;
        }

        /// <summary>
        /// 現在時刻で購入できるかどうかの判定。期間制限が無ければ常に購入できる。
        /// </summary>
        public bool IsAvailable() {
            GameTime now = GameTime.Now;
            // The start is inclusive and the end is exclusive. A missing bound leaves that side
            // open.
            return ((StartAt == null || StartAt <= now) && (EndAt == null || now < EndAt));
        }
        
        /// <summary>
        /// 現在の所持数を元に、施設を買うために必要なお金を返す
        /// </summary>
        /// <returns>お金</returns>
        /// <param name="havingAmount">所持数。例えば1つ持っていると、２つ目を買うための額</param>
        public int Price(int havingAmount) {
            MstShopConfig shopConfig = CurrentShopConfig(havingAmount);
            if (shopConfig == null) {
                // No configs means a price of 0, and so does a tier with no money cost.
                return 0;
            }
            return shopConfig.Money ?? 0;
        }

        /// <summary>
        /// 現在の所持数を元に、施設を買うために必要なクリスタルを返す
        /// </summary>
        /// <returns>クリスタル</returns>
        /// <param name="havingAmount">所持数。例えば1つ持っていると、２つ目を買うための額</param>
        public int Crystal(int havingAmount) {
            MstShopConfig shopConfig = CurrentShopConfig(havingAmount);
            if (shopConfig == null) {
                return 0;
            }
            return shopConfig.Crystal ?? 0;
        }

        /// <summary>
        /// 現在のレベルに沿って購入を許可されている数を取得
        /// </summary>
        /// <returns>取得した制限数OR0</returns>
        /// <param name="userLevel">The level.</param>
        public int AllowedAmount(int userLevel) {
            MstShopConfig config = null;
            foreach(var item in Configs) {
                // Goes through tiers in order and keeps the last one whose required level is met.
                // It stops at the first tier that isn't met, so later tiers are skipped even if
                // their level is lower.
                if (userLevel < item.RequiredLevel) break;
                config = item;
            }
            if (config == null) return 0;
            return config.AllowedAmount;
        }

        /// <summary>
        /// 購入可能かどうか
        /// </summary>
        /// <returns><c>true</c>可能<c>false</c>不可</returns>
        /// <param name="userLevel">レベル</param>
        /// <param name="currentAmount">購入数</param>
        public bool CanPurchase(int userLevel, int currentAmount) {
            // Owning as many as the allowed amount blocks any more purchases. When no tier is
            // unlocked, nothing can be bought.
            return currentAmount < AllowedAmount(userLevel);
        }

        /// <summary>
        /// クリスタルのみ購入可能かどうか
        /// </summary>
        /// <returns><c>true</c>クリスタルのみ可能<c>false</c>お金も可能</returns>
        /// <param name="havingAmount">購入数</param>
        public bool IsCrystalOnly(int havingAmount) {
            MstShopConfig config = CurrentShopConfig(havingAmount);
            // Has no null check, so a shop with no configs throws here.
            return config.Money == null && config.Crystal != null;
        }

        /// <summary>
        /// Find the specified id in MstShops.
        /// </summary>
        /// <returns>MstShop.</returns>
        /// <param name="id">Identifier.</param>
        public static MstShop FindByID(int id) {
            return Game.Mst.Shops.FindById(id);
        }

        /// <summary>
        /// 全ての装飾を返す
        /// </summary>
        /// <returns>MstShop.CategoriesがDecorationのMstShopのリスト</returns>
        public static List<MstShop> CollectDecoration() {
            return Game.Mst.Shops.FindAll(s => s.IsDecoration);
        }

        /// <summary>
        /// 指定したカテゴリの購入可能な建物を探す
        /// </summary>
        /// <returns>該当するMstShopのリスト</returns>
        /// <param name="category">Category.</param>
        public static List<MstShop> FindAllAvailableByCategory(MstShop.Categories category) {
            return Game.Mst.Shops.FindAll(s => s.Category == category && s.IsAvailable());
        }

        /// <summary>
        /// 指定した施設を購入するショップを探す（動物は除く）
        /// </summary>
        /// <returns>A <see cref="T:Model.MstShop"/>.</returns>
        /// <param name="facilityId">Facility identifier.</param>
        public static MstShop FindByFacilityID(int facilityId) {
            // Animal entries are left out because their PurchasableId is not matched as a facility
            // here. The first match wins.
            return Game.Mst.Shops.Find(s => s.PurchasableId == facilityId && s.Category != MstShop.Categories.Animal);
        }
        
        /// <summary>
        /// 指定したレベルで購入設定が解放されるショップを全て探す
        /// </summary>
        /// <returns>MstShopのリスト</returns>
        /// <param name="requiredLevel">Required level.</param>
        public static List< MstShop > FindAllByRequiredLevel(int requiredLevel)
        {
            // Includes a shop if any of its tiers unlocks at exactly this level.
            return Game.Mst.Shops.FindAll(s => s.Configs.Exists(c => c.RequiredLevel == requiredLevel));
        }


        /// <summary>
        /// 装飾以外を返す
        /// </summary>
        /// <returns>MstShop.CategoriesがDecoration以外のMstShopのリスト</returns>
        public static List<MstShop> FindAllWIthoutDecoration() {
            return Game.Mst.Shops.FindAll(s => s.Category != MstShop.Categories.Decoration);
        }


        /// <summary>
        /// ショップのカテゴリ
        /// </summary>
        public enum Categories
        {
            // 非表示
            Invisible = 0,
            // 生産施設
            Farm = 1,
            // 加工施設
            Manufacturer = 2,
            // 動物（柵）
            Animal = 3,
            // 木
            Tree = 4,
            // 装飾
            Decoration = 5,
        }

        /// <summary>
        /// ショップのサブカテゴリ
        /// 敷物を便宜上サブカテゴリに分割して扱う
        /// </summary>
        public enum SubCategories
        {
            /// <summary>
            /// Default is used for entries that are not rugs or have no finer type.
            /// </summary>
            Default = 0,
            // 道
            Road = 1,
            // 柵
            Fence = 2,
            // 花
            Flower = 3,
            // トロフィー
            Trophy = 4,
        }
    }
}
