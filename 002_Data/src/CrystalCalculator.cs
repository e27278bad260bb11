/*
 * Turns times and game values into crystal costs. The time-based costs round seconds up to whole
 * minutes and take a rounded-up square root, halving the minutes first in the general case; other
 * costs come from fixed tables, proportional scaling, compatibility thresholds or the game config.
 */
using UnityEngine;

public class CrystalCalculator
{
    /// <summary>
    /// 短縮に必要なクリスタルを計算する
    /// 分=>クリスタル短縮時間
    /// 1=>1
    /// 4=>2
    /// 9=>3
    /// 16=>3
    /// 25=>4
    /// </summary>
    public static int ReduceTime(int seconds)
    {
        // Negative input costs nothing; zero seconds also gives 0 through the formula.
        if (seconds < 0) return 0;
        float minutes = (Mathf.Ceil(seconds / 60f));
        // Example: 3600 seconds is 60 minutes, half is 30, root about 5.48, rounded up to 6.
        return (int)Mathf.Ceil(Mathf.Sqrt(minutes / 2));
    }

    /// <summary>
    /// 商談の短縮に必要なクリスタルを計算する
    /// 分=>クリスタル短縮時間
    /// 1=>1
    /// 4=>2
    /// 9=>3
    /// 16=>4
    /// 25=>5
    /// </summary>
    public static int ReduceBusinessTime(int seconds)
    {
        if (seconds < 0) return 0;
        float minutes = (Mathf.Ceil(seconds / 60f));
        // Example: 600 seconds is 10 minutes, root about 3.16, so 4 crystals.
        return (int)Mathf.Ceil(Mathf.Sqrt(minutes));
    }

    /// <summary>
    /// 王族のお怒りの短縮に必要なクリスタルを計算する
    /// 分=>クリスタル短縮時間
    /// 1=>1
    /// 4=>2
    /// 9=>3
    /// 16=>4
    /// 25=>5
    /// </summary>
    public static int ReduceParadeNobleAngryTime(int seconds)
    {
        if (seconds < 0) return 0;
        float minutes = (Mathf.Ceil(seconds / 60f));
        return (int)Mathf.Ceil(Mathf.Sqrt(minutes));
    }

    public static int ProposalNpc(NpcAvatarModel.Relationship relationship)
    {
        switch (relationship)
        {
            case NpcAvatarModel.Relationship.dreamboat:
                return 150;
            case NpcAvatarModel.Relationship.weirdo:
                return 100;
            case NpcAvatarModel.Relationship.attractive:
                return 100;
            case NpcAvatarModel.Relationship.pleasing:
                return 30;
            case NpcAvatarModel.Relationship.unsavory:
                return 10;
            case NpcAvatarModel.Relationship.newComer:
                return 100;
            case NpcAvatarModel.Relationship.intelligent:
                return 80;
            case NpcAvatarModel.Relationship.vital:
                return 80;
            case NpcAvatarModel.Relationship.charming:
                return 80;
            default:
                // Relationships without a case cost 0.
                return 0;
        }
    }

    public static int BuildReduceTime(int remaining, int total, int multiplier)
    {
        // Cost scales with the remaining share: 30 of 120 with multiplier 10 gives 2.5, rounded up
        // to 3.
        return (int)Mathf.Ceil(remaining / (float)total * multiplier);
    }

    public static int ExploreReduceTime(int seconds, int memberAmount)
    {
        float reduceTime = ReduceTime(seconds);
        // Example: 3600 seconds gives a base of 6, and three members give 6 × 2.5 = 15. Counts
        // above five, and zero or negative counts, use the five-member factor.
        switch (memberAmount)
        {
            case 1: return (int)Mathf.Floor(reduceTime*1f);
            case 2: return (int)Mathf.Floor(reduceTime*1.8f);
            case 3: return (int)Mathf.Floor(reduceTime*2.5f);
            case 4: return (int)Mathf.Floor(reduceTime*3.1f);
            case 5: return (int)Mathf.Floor(reduceTime*3.6f);
            default: return (int)Mathf.Floor(reduceTime*3.6f);
        }
    }

    public static int ProposalRetry(int compatibility)
    {
        // Thresholds run from most negative upward and the first match wins: -35 costs 20, and 0
        // or more costs 0.
        if (compatibility < -40) return 30;
        if (compatibility < -30) return 20;
        if (compatibility < -20) return 15;
        if (compatibility < -10) return 10;
        if (compatibility < 0) return 5;
        return 0;
    }

    /// <summary>
    /// Read from the game config on every access.
    /// </summary>
    public static int AvatarClarify { get { return Game.Config.Price.avatarClarify; } }
    public static int RecoverVisitPoint { get { return Game.Config.Price.recoverVisitPoint; } }
    public static int KioskDestroy { get { return Game.Config.Price.kioskDestroy; } }
    public static int ProposalCancel { get { return Game.Config.Price.proposalCancel; } }
    public static int ManipulateTrait { get { return Game.Config.Price.manipulateTrait; } }

    public static int TradeCityCoinShop(int amount,int price)
    {
        // Example: price 50 gives floor(root 50) = 7, and amount 3 makes 21; a price of 0 still
        // counts as 1 per unit.
        var exchange = Mathf.FloorToInt(Mathf.Sqrt(price));
        exchange = Mathf.Max(exchange, 1);
        exchange = exchange * amount;
        return exchange;
    }

}
