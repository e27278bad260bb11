/*
 * Wraps a raw item master record and classifies items in two ways. Type checks compare the Type
 * string exactly against fixed type names. Keyword checks test the Keyword string for a prefix
 * against small word tables. The gender-only checks use the _m_ and _f_ keyword variants that the
 * stat checks also accept, so one item can be both a vitality item and usable only by males.
 */
using UnityEngine;

namespace Model
{
	public class MstItem : IIdentifiedModel
	{
		public const int CRYSTAL_ID = 10000;
		Data.MstItem data;

		public MstItem(Data.MstItem data)
		{
			this.data = data;
		}

		public int Id { get { return this.data.id; } }
		public string Type { get { return this.data.type; } }
		public string Name { get { return this.data.name; } }
		public string Keyword { get { return this.data.keyword; } }
		public string Description { get { return this.data.description; } }
		public string ImagePath { get { return this.data.imagePath; } }
		public ItemStoreType Stored { get { return this.data.stored; } }
		public int Crystal { get { return this.data.crystal; } }
		public int Power { get { return this.data.power; } }
		public int LimitValue { get { return data.limitValue; } }
		public bool TradeItem { get { return this.data.trade; } }

		/// <summary>
		/// Each table lists keyword prefixes, and a keyword matches a table when it starts with any
		/// entry; "vitality_up_3" matches vitalityWords.
		/// </summary>
		private static readonly string[] vitalityWords = {"vitality_up", "vitality_m_up", "vitality_f_up"};
		private static readonly string[] intelligenceWords = {"intelligence_up", "intelligence_m_up", "intelligence_f_up"};
		private static readonly string[] charmWords = {"charm_up", "charm_m_up", "charm_f_up"};
		private static readonly string[] personalityWords = {"personality_up", "personality_down"};
		private static readonly string[] farmingWords = {"farming_up"};
		private static readonly string[] fishingWords = {"fishing_up"};
		private static readonly string[] huntingWords = {"hunting_up"};
		private static readonly string[] miningWords = {"mining_up"};
		private static readonly string[] smithingWords = {"smithing_up"};
		private static readonly string[] cookingWords = {"cooking_up"};
		private static readonly string[] tailoringWords = {"tailoring_up"};
		private static readonly string[] talkingWords = {"talking_up"};
		private static readonly string[] voyagingWords = {"voyaging_up"};

		/// <summary>
		/// These gender tables repeat entries from the stat tables above, so a new gender-specific
		/// stat keyword has to go in both places.
		/// </summary>
		private static readonly string[] femaleWords = {"vitality_f_up", "intelligence_f_up", "charm_f_up"};
		private static readonly string[] maleWords = {"vitality_m_up", "intelligence_m_up", "charm_m_up"};
		
		public bool IsUsableOnlyFemale { get { return CheckKeyword(Keyword, femaleWords); } }
		public bool IsUsableOnlyMale { get { return CheckKeyword(Keyword, maleWords); } }
		/// <summary>
		/// Both the Evt:: and Mst:: costume pattern types count here, while IsEvtCostumePattern
		/// accepts only the Evt:: type.
		/// </summary>
		public bool IsCostumePattern { get { return Type == "Evt::CostumePattern" || Type == "Mst::CostumePattern"; } }
		public bool IsAbilityItem { get { return Type == "Mst::AbilityItem"; } }
		public bool IsSkillItem { get { return Type == "Mst::SkillItem"; } }
		/// <summary>
		/// Land items are grouped with expansion items.
		/// </summary>
		public bool IsExpansionItem { get { return Type == "Mst::ExpansionItem" || Type == "Mst::LandItem"; } }
		public bool IsToolItem { get { return Type == "Mst::ToolItem"; } }
		public bool IsEvtCostumePattern { get { return Type == "Evt::CostumePattern"; } }
		public bool IsRingItem { get { return Type == "Mst::RingItem"; } }
		
		public bool IsVitality() { return CheckKeyword(Keyword, vitalityWords); }
		public bool IsIntelligence() { return CheckKeyword(Keyword, intelligenceWords); }
		public bool IsCharm() { return CheckKeyword(Keyword, charmWords); }
		public bool IsPersonality() { return CheckKeyword(Keyword, personalityWords); }
		public bool IsFarming() { return CheckKeyword(Keyword, farmingWords); }
		public bool IsFishing() { return CheckKeyword(Keyword, fishingWords); }
		public bool IsHunting() { return CheckKeyword(Keyword, huntingWords); }
		public bool IsMining() { return CheckKeyword(Keyword, miningWords); }
		public bool IsSmithing() { return CheckKeyword(Keyword, smithingWords); }
		public bool IsCooking() { return CheckKeyword(Keyword, cookingWords); }
		public bool IsTailoring() { return CheckKeyword(Keyword, tailoringWords); }
		public bool IsTalking() { return CheckKeyword(Keyword, talkingWords); }
		public bool IsVoyaging() { return CheckKeyword(Keyword, voyagingWords); }

		private static bool CheckKeyword(string keyword, string[] startWords)
		{
			foreach (var w in startWords)
			{
				// This is a prefix test, not equality: any keyword that begins with one of the
				// words matches, and the first hit returns true.
				if (keyword.StartsWith(w)) return true;
			}
			return false;
		}

		public bool IsRouletteTicket()
		{
			// Unlike the other keyword checks, this one requires an exact match.
			return (Keyword == "roulette_ticket");
		}

		public static MstItem FindById(int id)
		{
			// The as cast yields null instead of throwing when the stored entry is not an MstItem.
			return Game.Mst.Items.FindById(id) as MstItem;
		}
	}
}
