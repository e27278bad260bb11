/*
 * Plain data structs for the master tables, with public fields only and no behaviour or checks.
 * Mst gathers one array per table plus a few single setting values, and each row struct below
 * describes one entry of those arrays. Some rows nest child arrays, such as achievement grades,
 * recipe and expansion ingredients and pirate members, or a nested struct, such as a facility's
 * slot config. Many enum fields reuse enums declared on Model types, and nullable fields (int?,
 * GameTime?) let a value be absent instead of falling back to zero.
 */
namespace Data
{
    /// <summary>
    /// Root container for all master data; as in any struct, its array fields stay null until they
    /// are assigned.
    /// </summary>
    public struct Mst
    {
        public MstAchievement[] achievements;
        public MstAvatarTrait[] avatarTraits;
        public MstAvatarTraitColor[] avatarTraitColors;
        public MstCostume[] costumes;
        public MstCostumeColor[] costumeColors;
        public MstFacility[] facilities;
        public MstFacilityExpansion[] facilityExpansions;
        public MstFacilityDrop[] facilityDrops;
        public MstFacilityConstruction[] facilityConstructions;
        public MstInAppProduct[] inAppProducts;
        public MstItem[] items;
        public MstItemRecipe[] itemRecipes;
        public MstLevel[] levels;
        public MstLevelupActivation[] levelupActivations;
        public MstLevelupReward[] levelupRewards;
        public MstLoginBonusReward[] loginBonusRewards;
        public MstObstacle[] obstacles;
        public MstObstacleDrop[] obstacleDrops;
        public MstProduct[] products;
        public MstProposalRejectMessage[] proposalRejectMessages;
        public MstRank[] ranks;
        public MstRankupActivation[] rankupActivations;
        public MstRankupReward[] rankupRewards;
        public MstShop[] shops;
        public MstSeries[] series;
        public MstSkillCurriculum[] skillCurriculums;
        public MstSkillPoint[] skillPoints;
        public MstUniversity[] universities;
        public MstUntappedLand[] untappedLands;
        public MstCity[] cities;
        public MstOceanRoute[] oceanRoutes;
        public MstCityProduct[] cityProducts;
        public MstCityLevel[] cityLevels;
        public MstCityFriendshipActivation[] cityFriendshipActivations;
        public MstVoyageEventDetail[] voyageEventDetails;
        public MstCityOrderSheet[] cityOrderSheets;
        public MstCitySouvenir[] citySouvenirs;
        public MstEnhanceProduct[] enhanceProducts;
        public MstEnhanceTool[] enhanceTools;
        public MstPirate[] pirates;
        public MstSocialMission[] socialMissions;

        /// <summary>
        /// These are single setting values rather than tables; only tradeShipGrades and
        /// tradeShipUpgrades in this block are arrays.
        /// </summary>
        public GameConfig config;
        public MstPrincessOrderSetting princessOrderSetting;
        public MstShoppingCart shoppingCart;
        public MstUntappedLandSetting untappedLandSetting;
        public MstTradeSetting tradeSetting;
        public MstTradeShipGrade[] tradeShipGrades;
        public MstTradeShipUpgrade[] tradeShipUpgrades;

        /// <summary>
        /// Layout settings come as an array of MstLayoutSetting rows, each carrying only a crystal
        /// amount.
        /// </summary>
        public MstLayoutSetting[] layoutSettings;
    }

    /// <summary>
    /// Achievement row; targetMstId is nullable, so an achievement may have no target id at all,
    /// and grades holds its tiers.
    /// </summary>
    public struct MstAchievement
    {
        public int id;
        public string title;
        public string description;
        public Model.MstAchievement.Categories category;
        public int? targetMstId;
        public MstAchievementGrade[] grades;
        public int displayOrder;
    }

    /// <summary>
    /// One achievement tier: the required amount, the crystal and rank-point rewards, and an int
    /// number.
    /// </summary>
    public struct MstAchievementGrade
    {
        public int requiredAmount;
        public int rewardCrystal;
        public int rewardRankPoint;
        public int number;
    }

    /// <summary>
    /// Trait row with separate male and female image paths; visibleAt is nullable, so a trait may
    /// carry no time.
    /// </summary>
    public struct MstAvatarTrait
    {
        public int id;
        public Model.MstAvatarTrait.Categories category;
        public bool setHair;
        public string name;
        public string maleImagePath;
        public string femaleImagePath;
        public GameTime? visibleAt;
    }

    /// <summary>
    /// Colour entry for a trait category, with the colour stored as a single int in rgb next to an
    /// image path.
    /// </summary>
    public struct MstAvatarTraitColor
    {
        public int id;
        public Model.MstAvatarTrait.Categories category;
        public int rgb;
        public string imagePath;
    }

    /// <summary>
    /// City row; moneyRate is held as a string rather than a number, and party price and crystal
    /// costs are each split into a base and an additional amount.
    /// </summary>
    public struct MstCity
    {
        public int id;
        public string name;
        public string description;
        public string assetPath;
        public string moneyRate;
        public int skillDiscountBase;
        public int dressCode;
        public string keyword;
        public MstEnhanceCategory enhanceCategory;
        public int partyBasePrice;
        public int partyAdditionalPrice;
        public int partyBaseCrystal;
        public int partyAdditionalCrystal;
        public int partyRecommendedMaxAge;
        public int partyRecommendedMinAge;
        public string oceanRouteOpenDescription;
        public bool activation;
        public string cityMenuAssetPath;
        public bool canMoneyTrade;
    }

    /// <summary>
    /// Ties a city and a required level to an activation id, with activationType from
    /// Model.MstCityFriendshipActivation giving its kind.
    /// </summary>
    public struct MstCityFriendshipActivation
    {
        public int id;
        public int mstCityId;
        public int requiredLevel;
        public int activationId;
        public Model.MstCityFriendshipActivation.ActivationType activationType;
        public string assetPath;
    }

    /// <summary>
    /// One level of a city, with a rangeMin to rangeMax pair and a friendship discount base.
    /// </summary>
    public struct MstCityLevel
    {
        public int id;
        public int mstCityId;
        public int level;
        public int rangeMin;
        public int rangeMax;
        public int friendshipDiscountBase;
    }

    /// <summary>
    /// City product row; category and payment use enums from Model.MstCityProduct, and
    /// requiredTalkingLevel is a plain int.
    /// </summary>
    public struct MstCityProduct
    {
        public int id;
        public int mstCityId;
        public Model.MstCityProduct.Category category;
        public int productId;
        public int localPrice;
        public bool topDisplay;
        public int requiredTalkingLevel;
        public Model.MstCityProduct.Payment payment;
    }

    /// <summary>
    /// Costume row with a gender from AvatarModel.Gender, a rarity, a crystal price, a required
    /// rank level and an int array of colors.
    /// </summary>
    public struct MstCostume
    {
        public int id;
        public int costumePatternId;
        public AvatarModel.Gender gender;
        public int rarity;
        public string name;
        public string imagePath;
        public string display;
        public int[] colors;
        public int crystal;
        public int requiredRankLevel;
    }

    public struct MstCostumeColor
    {
        public int id;
        public string imagePath;
    }

    /// <summary>
    /// Facility row; sizeU and sizeV give its size along the U and V axes, and slotConfig is one
    /// nested MstFacilitySlotConfig, not an array.
    /// </summary>
    public struct MstFacility
    {
        public int id;
        public string name;
        public Model.FacilityCategory category;
        public int sizeU;
        public int sizeV;
        public bool movable;
        public bool rotatable;
        public string assetPath;
        public MstFacilitySlotConfig slotConfig;
        public bool preactivated;
        public Skill.Type manneriCheckSkillType;
        public int requiredRankLevel;
        public int requiredLevel;
    }

    /// <summary>
    /// Construction cost row; the intelligence and vitality multipliers are doubles and can hold
    /// fractions, while crystalMultiplier is an int.
    /// </summary>
    public struct MstFacilityConstruction
    {
        public int mstFacilityId;
        public int workLoad;
        public double intelligenceMultiplier;
        public double vitalityMultiplier;
        public int crystalMultiplier;
    }

    /// <summary>
    /// Every reward field here is nullable, so a drop row can hold any mix of item, money and
    /// crystal; requiredMstItemId is not nullable and always has a value.
    /// </summary>
    public struct MstFacilityDrop
    {
        public int id;
        public int? mstItemId;
        public int? money;
        public int? crystal;
        public int requiredMstItemId;
    }

    /// <summary>
    /// Expansion row: a required level, a size increase and an array of ingredients, each an item
    /// id with an amount.
    /// </summary>
    public struct MstFacilityExpansion
    {
        public int id;
        public int mstFacilityId;
        public int requiredLevel;
        public int sizeIncrease;
        public MstFacilityExpansionIngredient[] ingredients;
    }

    public struct MstFacilityExpansionIngredient
    {
        public int mstItemId;
        public int amount;
    }

    /// <summary>
    /// Slot settings of a facility, with an initial count and a max count.
    /// </summary>
    public struct MstFacilitySlotConfig
    {
        public int id;
        public int mstFacilityId;
        public string name;
        public int initial;
        public int max;
    }

    /// <summary>
    /// In-app product row; platform is a plain int, productId is a string, and separate adjust
    /// codes are kept for iOS and Android.
    /// </summary>
    public struct MstInAppProduct
    {
        public int id;
        public int platform;
        public string productId;
        public int amount;
        public int bonusAmount;
        public int price;
        public bool enabled;
        public string assetPath;
        public string iosAdjustCode;
        public string androidAdjustCode;
        public string foxSku;
        public Model.MstInAppProduct.Category category;
    }

    /// <summary>
    /// Item row; type is a string, while stored uses Model.ItemStoreType, and trade is a bool flag.
    /// </summary>
    public struct MstItem
    {
        public int id;
        public string type;
        public string name;
        public string keyword;
        public string description;
        public string imagePath;
        public Model.ItemStoreType stored;
        public int crystal;
        public int power;
        public int limitValue;
        public bool trade;
    }

    /// <summary>
    /// Recipe row; mstFacilityId is nullable, so a recipe need not name a facility, and ingredients
    /// holds item and amount pairs.
    /// </summary>
    public struct MstItemRecipe
    {
        public int id;
        public int productId;
        public string productType;
        public int? mstFacilityId;
        public int gainedExpPoint;
        public int gainedSkillPoint;
        public int producedAmount;
        public int requiredLevel;
        public int requiredDuration;
        public Skill.Type skillType;
        public int requiredSkillLevel;
        public MstItemRecipeIngredient[] ingredients;
    }

    public struct MstItemRecipeIngredient
    {
        public int mstItemId;
        public int amount;
    }

    /// <summary>
    /// Maps a level to its expPoint value.
    /// </summary>
    public struct MstLevel
    {
        public int level;
        public int expPoint;
    }

    /// <summary>
    /// amount is nullable, so a level-up activation row may carry no amount.
    /// </summary>
    public struct MstLevelupActivation
    {
        public int level;
        public string imagePath;
        public int? amount;
        public bool newIcon;
    }

    public struct MstLevelupReward
    {
        public int level;
        public int mstItemId;
        public int amount;
    }

    /// <summary>
    /// rewardId and rewardSubId are both nullable, so a reward can carry zero, one or two ids next
    /// to its category and amount.
    /// </summary>
    public struct MstLoginBonusReward
    {
        public int id;
        public int dayNumber;
        public Model.LoginBonusRewardCategory rewardCategory;
        public int? rewardId;
        public int? rewardSubId;
        public int amount;
    }

    /// <summary>
    /// Obstacle row with a fixed grid position (posU, posV), plus category and direction enums from
    /// Model.MstObstacle.
    /// </summary>
    public struct MstObstacle
    {
        public int id;
        public int mstItemId;
        public int posU;
        public int posV;
        public Model.MstObstacle.Categories category;
        public Model.MstObstacle.Directions direction;
    }

    /// <summary>
    /// Same nullable mix of item, money and crystal as a facility drop, but with no required item.
    /// </summary>
    public struct MstObstacleDrop
    {
        public int id;
        public int? mstItemId;
        public int? money;
        public int? crystal;
    }

    /// <summary>
    /// Route between two city ids, with a distance, a curve id, a reverse flag and talking and
    /// voyaging point rewards.
    /// </summary>
    public struct MstOceanRoute
    {
        public int id;
        public int fromMstCityId;
        public int toMstCityId;
        public int distance;
        public int mstOceanRouteCurveId;
        public bool reverse;
        public int rewardTalkingPoint;
        public int rewardVoyagingPoint;
    }

    public struct MstOrderItem
    {
        public int id;
        public int mstOrderId;
        public int mstItemId;
        public int amount;
    }

    /// <summary>
    /// Pirate row with ship durability and velocity and a nested array of MstPirateMember entries.
    /// </summary>
    public struct MstPirate
    {
        public int id;
        public int shipDurability;
        public int shipVelocity;
        public MstPirateMember[] pirateMembers;
    }

    /// <summary>
    /// Single settings object, not a table; rewardRankPointCoef is its only double, and every other
    /// field is an int.
    /// </summary>
    public struct MstPrincessOrderSetting
    {
        public int reduceEnjoyment;
        public int failSecond;
        public int recoverSecond;
        public int activateLimitCount;
        public int minEnjoyment;
        public int maxEnjoyment;
        public int addEnjoymentBase;
        public double rewardRankPointCoef;
    }

    /// <summary>
    /// Product row; kiosk money is given as min, max and default values, and kioskSellStyle takes
    /// Sellable, Disposable or Hidden.
    /// </summary>
    public struct MstProduct
    {
        public int id;
        public string productType;
        public int productId;
        public int kioskMinMoney;
        public int kioskMaxMoney;
        public int kioskDefaultMoney;
        public int shoppingCartMoney;
        public int balloonRankPoint;
        public int balloonPoint;
        public int balloonExpPoint;
        public int balloonMoney;
        public int balloonRequiredLevel;
        public bool shoppingCartFlg;
        public KioskSellStyle kioskSellStyle;
    }
}
