/*
 * Decides which supplemental tutorials should open when a player's level or rank goes up. Each
 * tutorial category is tied to a threshold in one of two static tables, one for level and one for
 * rank. FindAllLevelUpTutorial and FindAllRankUpTutorial return every category whose threshold
 * falls in the range (before, after], so a jump over several thresholds finds all of them at once.
 * The rank search also checks the university's required rank from game config. An instance only
 * carries one category, and Complete passes a category to SupplementalTutorialApi.
 */
using System.Collections.Generic;

public class SupplementalTutorialModel
{
	public enum Categories
	{
		MyHouseTap,
		GetAdoptive,
		AvatarInventoryOver,
		AvatarAgonied,
		ProposeNeighbor,
		AvatarMarry,
		InheritanceFamiliy,
		AvatarRetire,
		ActivateWorkshop,
		ActivateNursery,
		ActivateSchool,
		AvatarPregnancy,
		DNAReferenceTap,
		ChildAppearance,
		AvatarSkill,
		ActivateMine,
		ActivateHarbor,
		GetExclusionTool,
		ActivateKiosk,
		GotoNeighbor,
		ActivateUntappedLand,
		ActivateTree,
		TreeWithered,
		InventoryTap,
		AvatarRebel,
		OpenFriend,							// フレンドおでかけ（自動で完了させる、それうつのみ）
		MoveFacility,						// 施設移動
		WorkshopTap,						// 工房タップ
		Achievement,						// 実績
		ShoppingCartTap,					// 買い物かご
		NeighborTreeChopDown,				// ご近所さん切り株化
		BalloonTap,							// 吹き出しをタップ
		MaidAppeared,						// メイド隊出現
		FianceSelected,						// 許嫁が撮影見学に選ばれた
		ForceBirthAvatar,					// アバターが強制出産させられた
		Viscount,							// Aランク伯爵が開放された
		PrincessOrder,						// お姫様からのお願いの解禁
		PrincessOrderUseCrystal,			// お姫様からのお願いでダイヤ使用確認
		Business,							// 職務が解禁された
		SlotMachine,						// スロットマシンが初回抽選できるようになった
		BusinessFriendSupport,				// フレンドセレクト前
		University,							// 大学
		TicketRoulette,						// チケットルーレット
		BringFriend,						// お客様ネーム表示
		MyHouseBonusExpansion,				// 我が家拡張
		Parade,								// パレード
		ParadeCheer,						// パレードで応援が解禁された
		ParadeHonoraryCostume,				// パレードで王室御用達の服を着用されてしまった
		ParadeAngryNoble,					// パレードでブチ切れ貴族が発生した
		ParadePenalty,						// パレードでペナルティが発動した
		ParadeKingTrend,                    // パレード用トレンドイベントの解禁
		BusinessKingTrend,                  // 仕事＞トレンドから月の職務への推奨表示
		LuckyBag,                           // お楽しみ袋ガチャ選択
		CostumeDonation,                    // 衣装の寄付
		RouletteSale,                       // ルーレットが値上げ
		TradeCityOrder,						// TradeCityOrder
		TradeCityProductPlanting,			// TradeCityProductPlanting
		TradeCityProductUnopened,			// TradeCityProductUnopened
		TradeCoinTransaction,				// TradeCoinTransaction
		TradeEnhance,						// TradeEnhance
		TradeExchange,						// TradeExchange
		TradeImprove,						// TradeImprove
		TradeParty,							// TradeParty
		TradeRetire,						// TradeRetire
		TradeSouvenirShop,					// TradeSouvenirShop
		TradeDressCodeShortage,				// TradeDressCodeShortage
		TradeCanvasFacility,				// TradeCanvasFacility
		TradeEncountNextHappening,			// TradeEncountNextHappening
		Layouts,							// 編成
		FriendNursery,						// 伯爵がゆきちゃんに会いに行く案内
	};

	/// <summary>
	/// Public field behind the read-only Category property, so writes must go through this field.
	/// </summary>
	public Categories category;

	public Categories Category { get { return category; } }

	public static readonly int SHOW_NEIGHBOR_TREE_CHOP_DOWN_LEVEL = 12;
	/// <summary>
	/// Also used as the MaidAppeared threshold in the rank-up table, so changing it moves that
	/// tutorial too.
	/// </summary>
	public static readonly int SHOW_MAID_APPEARED_RANK = 13;

	// 演出でカメラを移す座標を用意
	public enum ActionCategory
	{
		ChaseCamera,
	}
	/// <summary>
	/// Categories whose presentation needs a camera action; a category missing from this table has
	/// no action.
	/// </summary>
	public static readonly Dictionary<Categories, ActionCategory> CATEGORY_ACTION_DIC = new Dictionary<Categories, ActionCategory>
	{
		{ Categories.MaidAppeared, ActionCategory.ChaseCamera },
		{ Categories.University, ActionCategory.ChaseCamera },
	};

	// タイミングでモーダルを開きたいケース

	static readonly Dictionary<Categories, int> SHOW_SUPPLEMENT_TUTORIAL_IN_LEVELUP = new Dictionary<Categories, int>
	{
		{ Categories.MoveFacility, 5 },
		{ Categories.ActivateMine, 12 },
		{ Categories.ActivateTree, 12 },
		{ Categories.AvatarSkill, 20 },
	};


	/// <summary>
	/// Rank thresholds, checked by FindAllRankUpTutorial with the same rule as the level table.
	/// </summary>
	static readonly Dictionary<Categories, int> SHOW_SUPPLEMENT_TUTORIAL_IN_RANKUP = new Dictionary<Categories, int>
	{
		{ Categories.ActivateWorkshop, 7 },
		{ Categories.ActivateSchool, 9 },
		{ Categories.ActivateUntappedLand, 11 },
		{ Categories.MaidAppeared, SHOW_MAID_APPEARED_RANK },
		{ Categories.Viscount, 26 },
	};



	/// <summary>
	/// Returns the level-up categories crossed by this change, in table enumeration order. For
	/// example, before 4 and after 12 gives MoveFacility (5), ActivateMine (12) and ActivateTree
	/// (12), but not AvatarSkill (20). If after is not above before, the list is empty.
	/// </summary>
	public static List<Categories> FindAllLevelUpTutorial(int beforeLevel, int afterLevel)
	{
		var result = new List<Categories>();
		foreach(var pair in SHOW_SUPPLEMENT_TUTORIAL_IN_LEVELUP)
		{
			// The strict lower bound keeps a threshold the player already had from showing again,
			// and the inclusive upper bound catches reaching it exactly.
			if (beforeLevel < pair.Value && pair.Value <= afterLevel)
			{
				result.Add(pair.Key);
			}
		}
		return result;
	}

	/// <summary>
	/// For example, before 10 and after 13 gives ActivateUntappedLand (11) and MaidAppeared (13),
	/// plus University if its configured rank is between 11 and 13.
	/// </summary>
	public static List<Categories> FindAllRankUpTutorial(int beforeRank, int afterRank)
	{
		var result = new List<Categories>();
		foreach (var pair in SHOW_SUPPLEMENT_TUTORIAL_IN_RANKUP)
		{
			if (beforeRank < pair.Value && pair.Value <= afterRank)
			{
				result.Add(pair.Key);
			}
		}

		// 学力テストの合格
		var unitversityRequiredRank = Game.Config.University.requiredRank;
		// The university rank comes from config and is not in the table, so it is tested
		// separately and added after the table matches.
		if (beforeRank < unitversityRequiredRank && unitversityRequiredRank <= afterRank)
		{
			result.Add(Categories.University);
		}

		return result;
	}

	public static void Complete(Categories category)
	{
		SupplementalTutorialApi.Complete(category);
	}
}
