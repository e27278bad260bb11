/*
 * Sends login, tutorial, level, rank and purchase events to Metaps through MetapsAnalyticsScript,
 * using static methods that need no instance. Initialize instantiates the production prefab it is
 * given.
 */
using System.Linq;
using UnityEngine;

public class MetapsHelper : MonoBehaviour
{
    /// <summary>エンデバー到達判定を送信するレベル一覧</summary>
    private static readonly int[] ArrivalLevelTargets = { 5, 10, 20, 30, 40, 50 };

    /// <summary>称号到達判定を送信するランク一覧</summary>
    private static readonly int[] ArrivalRankTargets = { 6, 11, 16, 21, 26 };

    /// <summary>SDideを初期化する</summary>
    /// <param name="developPrefab">デバック用アカウントのプレハブ</param>
    /// <param name="productionPrefab"> プロダクション用アカウントのプレハブ</param>
    public static void Initialize(Prefab developPrefab, Prefab productionPrefab)
    {
        productionPrefab.Instantiate();
    }

    /// <summary>ゲーム開始イベント送信</summary>
    public static void TrackEventLogin()
    {
        MetapsAnalyticsScript.TrackEvent("login", "login");
    }

    /// <summary>チュートリアル完了イベント送信</summary>
    public static void TrackEventTutorialComplete()
    {
        MetapsAnalyticsScript.TrackEvent("tutorial", "tutorial_completion");
    }

    /// <summary>エンデバー到達イベント送信</summary>
    /// <param name="level">エンデバー到達レベル</param>
    public static void TrackEventArrivalLevel(int level)
    {
        // Levels not in the list send nothing; level 10 sends ("arrival_level", "10").
        if (ArrivalLevelTargets.Any(r => r == level))
        {
            MetapsAnalyticsScript.TrackEvent("arrival_level", level.ToString());
        }
    }

    /// <summary>称号到達イベント送信</summary>
    /// <param name="rank">称号番号</param>
    public static void TrackEventArrivalRank(int rank)
    {
        // Rank 6 sends ("arrival_rank", "6"); rank 7 sends nothing.
        if (ArrivalRankTargets.Any(r => r == rank))
        {
            MetapsAnalyticsScript.TrackEvent("arrival_rank", rank.ToString());
        }
    }

    /// <summary>課金成功時イベント送信</summary>
    /// <param name="productId">プロダクトID</param>
    /// <param name="price">価格</param>
    /// <param name="currency">通貨</param>
    public static void TrackPurchase(string productId, double price, string currency)
    {
        // Passes the values through unchanged, keeping the price as a double, whereas the Facebook
        // helper narrows it to float.
        MetapsAnalyticsScript.TrackPurchase(productId, price, currency);
    }
}
