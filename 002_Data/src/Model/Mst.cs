/*
 * Turns the raw master data in Data.Mst into model objects, one list property per table plus a few
 * single settings objects. Each source list is wrapped element by element into its Mst-prefixed
 * model type. All work happens once in the constructor, and afterwards the object only exposes
 * what was built. Some model constructors take lists built earlier in the same constructor, so the
 * assignments run in an order where each referenced list already exists. Tutors are the one list
 * not taken from the data.
 */
using System.Collections.Generic;
using UniLinq;

namespace Model
{
	public class Mst
	{
		/// <summary>
		/// Revision string passed in by the caller and kept as given; nothing here reads or checks
		/// it.
		/// </summary>
		public string Revision;
		/// <summary>
		/// Builds every table in a fixed sequence. Each Select is followed by ToList, so every list
		/// is fully materialized before the next statement runs. Constructors that receive an
		/// earlier list therefore get the finished list rather than a lazy query. A null source
		/// list in data makes Select throw, which aborts the whole construction; an empty one
		/// yields an empty list.
		/// </summary>
		public Mst(Data.Mst data, string revision)
		{
			this.Revision = revision;
			Achievements = data.achievements.Select(d => new MstAchievement(d)).ToList();
			AvatarTraits = data.avatarTraits.Select(d => new MstAvatarTrait(d)).ToList();
			AvatarTraitColors = data.avatarTraitColors.Select(d => new MstAvatarTraitColor(d)).ToList();
			// Must stay ahead of Costumes, because each MstCostume receives the whole
			// CostumeColors list; moving this line after it would pass null.
			CostumeColors = data.costumeColors.Select(d => new MstCostumeColor(d)).ToList();
			Costumes = data.costumes.Select(d => new MstCostume(d, CostumeColors)).ToList();
			Facilities = data.facilities.Select(d => new MstFacility(d)).ToList();
			FacilityExpansions = data.facilityExpansions.Select(d => new MstFacilityExpansion(d)).ToList();
			FacilityDrops = data.facilityDrops.Select(d => new MstFacilityDrop(d)).ToList();
			FacilityConstructions = data.facilityConstructions.Select(d => new MstFacilityConstruction(d)).ToList();
			InAppProducts = data.inAppProducts.Select(d => new MstInAppProduct(d)).ToList();
			Items = data.items.Select(d => new MstItem(d)).ToList();
			// MstItemRecipe is resolved from the global namespace, not from Model, which is why it
			// carries the global:: prefix here and on its property.
			ItemRecipes = data.itemRecipes.Select(d => new global::MstItemRecipe(d)).ToList();
			Levels = data.levels.Select(d => new MstLevel(d)).ToList();
			LevelupActivations = data.levelupActivations.Select(d => new MstLevelupActivation(d)).ToList();
			LevelupRewards = data.levelupRewards.Select(d => new MstLevelupReward(d)).ToList();
			LoginBonusRewards = data.loginBonusRewards.Select(d => new MstLoginBonusReward(d)).ToList();
			Obstacles = data.obstacles.Select(d => new MstObstacle(d)).ToList();
			ObstacleDrops = data.obstacleDrops.Select(d => new MstObstacleDrop(d)).ToList();
			Products = data.products.Select(d => new MstProduct(d)).ToList();
			ProposalRejectMessages = data.proposalRejectMessages.Select(d => new MstProposalRejectMessage(d)).ToList();
			Ranks = data.ranks.Select(d => new MstRank(d)).ToList();
			RankupActivations = data.rankupActivations.Select(d => new MstRankupActivation(d)).ToList();
			RankupRewards = data.rankupRewards.Select(d => new MstRankupReward(d)).ToList();
			Shops = data.shops.Select(d => new MstShop(d)).ToList();
			SkillPoints = data.skillPoints.Select(d => new MstSkillPoint(d)).ToList();
			SkillCurriculums = data.skillCurriculums.Select(d => new MstSkillCurriculum(d)).ToList();
			// Tutors come from MstTutor.Generate rather than from data, so this list does not
			// depend on what the master data contains.
			Tutors = MstTutor.Generate();
			Universities = data.universities.Select(d => new MstUniversity(d)).ToList();
			UntappedLands = data.untappedLands.Select(d => new MstUntappedLand(d)).ToList();
			Cities = data.cities.Select(d => new MstCity(d)).ToList();
			// Cities is built one line above because every MstOceanRoute receives that list.
			OceanRoutes = data.oceanRoutes.Select(d => new MstOceanRoute(d, Cities)).ToList();
			CityProducts = data.cityProducts.Select(d => new MstCityProduct(d)).ToList();
			CitySouvenirs = data.citySouvenirs.Select(d => new MstCitySouvenir(d)).ToList();
			CityLevels = data.cityLevels.Select(d => new MstCityLevel(d)).ToList();
			CitySouvenirs = data.citySouvenirs.Select(d => new MstCitySouvenir(d)).ToList();
			// Runs after Cities, OceanRoutes, CityProducts and CitySouvenirs are all assigned,
			// since each activation receives those four lists; moving any of them below this line
			// would hand it null.
			CityFriendshipActivations = data.cityFriendshipActivations.Select(d => new MstCityFriendshipActivation(d, Cities, OceanRoutes, CityProducts, CitySouvenirs)).ToList();
			TradeShipGrades = data.tradeShipGrades.Select(d => new MstTradeShipGrade(d)).ToList();
			TradeShipUpgrades = data.tradeShipUpgrades.Select(d => new MstTradeShipUpgrade(d)).ToList();
			VoyageEventDetails = data.voyageEventDetails.Select(d => new MstVoyageEventDetail(d)).ToList();
			// Also receives Cities, which is already set by this point.
			CityOrderSheets = data.cityOrderSheets.Select(d => new MstCityOrderSheet(d, Cities)).ToList();
			EnhanceProducts = data.enhanceProducts.Select(d => new MstEnhanceProduct(d)).ToList();
			EnhanceTools = data.enhanceTools.Select(d => new MstEnhanceTool(d)).ToList();
			Pirates = data.pirates.Select(d => new MstPirate(d)).ToList();
			Series = data.series.Select(d => new MstSeries(d)).ToList();
			SocialMissions = data.socialMissions.Select(d => new MstSocialMission(d)).ToList();
			// The next four statements wrap a single object from data instead of a list, so each
			// of these properties holds one instance.
			Config = new GameConfig(data.config);
			PrincessOrderSetting = new MstPrincessOrderSetting(data.princessOrderSetting);
			ShoppingCart = new MstShoppingCart(data.shoppingCart);
			UntappedLandSetting = new MstUntappedLandSetting(data.untappedLandSetting);
			// Takes Items, assigned much earlier, so TradeSetting must stay below the Items line.
			TradeSetting = new MstTradeSetting(data.tradeSetting, Items);
			// Depends on no other list, so its position at the end carries no ordering rule.
			LayoutSettings = data.layoutSettings.Select(d => new MstLayoutSetting(d)).ToList();
		}

		/// <summary>
		/// Setters are protected, so outside code can read every list but only this class or a
		/// subclass can replace one. The list contents themselves remain modifiable through the
		/// getter.
		/// </summary>
		public List<MstAchievement> Achievements { get; protected set; }
		public List<MstAvatarTrait> AvatarTraits { get; protected set; }
		public List<MstAvatarTraitColor> AvatarTraitColors { get; protected set; }
		public List<MstCostume> Costumes { get; protected set; }
		public List<MstCostumeColor> CostumeColors { get; protected set; }
		public List<MstFacility> Facilities { get; protected set; }
		public List<MstFacilityExpansion> FacilityExpansions { get; protected set; }
		public List<MstFacilityDrop> FacilityDrops { get; protected set; }
		public List<MstFacilityConstruction> FacilityConstructions { get; protected set; }
		public List<MstInAppProduct> InAppProducts { get; protected set; }
		public List<MstItem> Items { get; protected set; }
		public List<global::MstItemRecipe> ItemRecipes { get; protected set; }
		public List<MstLevel> Levels { get; protected set; }
		public List<MstLevelupActivation> LevelupActivations { get; protected set; }
		public List<MstLevelupReward> LevelupRewards { get; protected set; }
		public List<MstLoginBonusReward> LoginBonusRewards { get; protected set; }
		public List<MstObstacle> Obstacles { get; protected set; }
		public List<MstObstacleDrop> ObstacleDrops { get; protected set; }
		public List<MstProduct> Products { get; protected set; }
		public List<MstProposalRejectMessage> ProposalRejectMessages { get; protected set; }
		public List<MstRank> Ranks { get; protected set; }
		public List<MstRankupActivation> RankupActivations { get; protected set; }
		public List<MstRankupReward> RankupRewards { get; protected set; }
		public List<MstShop> Shops { get; protected set; }
		public List<MstSkillCurriculum> SkillCurriculums { get; protected set; }
		public List<MstSkillPoint> SkillPoints { get; protected set; }
		public List<MstTutor> Tutors { get; protected set; }
		public List<MstUniversity> Universities { get; protected set; }
		public List<MstUntappedLand> UntappedLands { get; protected set; }
		public List<MstCity> Cities { get; protected set; }
		public List<MstOceanRoute> OceanRoutes { get; protected set; }
		public List<MstCityProduct> CityProducts { get; protected set; }
		public List<MstCityLevel> CityLevels { get; protected set; }
		public List<MstCityFriendshipActivation> CityFriendshipActivations { get; protected set; }
		public List<MstTradeShipGrade> TradeShipGrades { get; protected set; }
		public List<MstTradeShipUpgrade> TradeShipUpgrades { get; protected set; }
		public List<MstVoyageEventDetail> VoyageEventDetails { get; protected set; }
		public List<MstCityOrderSheet> CityOrderSheets { get; protected set; }
		public List<MstCitySouvenir> CitySouvenirs { get; protected set; }
		public List<MstEnhanceProduct> EnhanceProducts { get; protected set; }
		public List<MstEnhanceTool> EnhanceTools { get; protected set; }
		public List<MstPirate> Pirates { get; protected set; }
		public List<MstSeries> Series { get; protected set; }
		public List<MstSocialMission> SocialMissions { get; protected set; }
		public GameConfig Config { get; protected set; }
		public MstPrincessOrderSetting PrincessOrderSetting { get; protected set; }
		public MstShoppingCart ShoppingCart { get; protected set; }
		public MstUntappedLandSetting UntappedLandSetting { get; protected set; }
		public MstTradeSetting TradeSetting { get; protected set; }
		public List<MstLayoutSetting> LayoutSettings { get; protected set; } 
	}
}
