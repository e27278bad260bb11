/*
 * Looks up the sprite set for a crop from a seed keyword string. Find turns the keyword into a
 * SeedType through GetSeedType, then returns the first entry in the inspector-set slotSprites list
 * with that type. An unrecognized keyword logs an error and is treated as Wheat. Each entry holds
 * four growth-phase sprites, which SpriteAtIndex reads by index 0 to 3.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlowFieldSlotResource : MonoBehaviour {
    public enum SeedType {
        Wheat,       // 小麦
        Corn,        // とうもろこし
        Soybean,     // 大豆
        SugarCane,   // さとうきび
        Carrot,      // にんじん
        Tomato,      // トマト
        Rice,        // 米
        Garlic,      // にんにく
        Potato,      // じゃがいも
        RedPepper,   // 唐辛子
        Strawberry,  // いちご
        Saffron,     // サフラン
        Cabbage,     // キャベツ
        Pumpkin,     // かぼちゃ
        Basil,       // バジル
        Coriander,   // コリアンダー
        Turmeric,    // ターメリック
        EggPlant,    // なす
    }

    [Serializable]
    public class PlowFieldSlotSprites {
        /// <summary>
        /// Phase is the number of indexes SpriteAtIndex maps to distinct sprites (0 through 3).
        /// </summary>
        public const int Phase = 4;

        public SeedType type;
        public Sprite seed;
        public Sprite growing;
        public Sprite green;
        public Sprite ripe;

        /// <returns>index が不正ならば seed を返す</returns>
        public Sprite SpriteAtIndex(int index) {
            switch (index) {
                case 0: return seed;
                case 1: return growing;
                case 2: return green;
                case 3: return ripe;
            }
            return seed;
        }
    }

    [SerializeField]
    private List<PlowFieldSlotSprites> slotSprites;

    public PlowFieldSlotSprites Find(string keyword) {
        var type = GetSeedType(keyword);
        // List.Find returns the first match, so a duplicated type shadows later entries. A type
        // with no entry yields null.
        return slotSprites.Find(s => s.type == type);
    }

    /// <summary>
    /// Keywords are matched exactly and case-sensitively: "sugar_cane" maps to SugarCane, but
    /// "SugarCane" or "sugarcane" take the fallback below.
    /// </summary>
    private SeedType GetSeedType(string keyword) {
        switch (keyword) {
            case "wheat": return SeedType.Wheat;
            case "corn": return SeedType.Corn;
            case "soybean": return SeedType.Soybean;
            case "sugar_cane": return SeedType.SugarCane;
            case "carrot": return SeedType.Carrot;
            case "tomato": return SeedType.Tomato;
            case "rice": return SeedType.Rice;
            case "garlic": return SeedType.Garlic;
            case "potato": return SeedType.Potato;
            case "red_pepper": return SeedType.RedPepper;
            case "strawberry": return SeedType.Strawberry;
            case "saffron": return SeedType.Saffron;
            case "cabbage": return SeedType.Cabbage;
            case "pumpkin": return SeedType.Pumpkin;
            case "basil": return SeedType.Basil;
            case "coriander": return SeedType.Coriander;
            case "turmeric": return SeedType.Turmeric;
            case "eggplant": return SeedType.EggPlant;
        }
        // The fallback makes Find return the Wheat entry for any unknown keyword instead of null.
        Debug.LogError(keyword + " has not been set");
        return SeedType.Wheat;
    }
}
