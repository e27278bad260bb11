/*
 * Sends login, tutorial, level, rank and purchase events through the Facebook SDK. Initialize
 * either initializes the SDK and activates the app from the completion callback, or activates at
 * once when the SDK is already initialized. The event methods log fixed event names and add the
 * level or rank only for the listed targets.
 */
using System.Collections.Generic;
using System.Linq;

using Facebook.Unity;

public class FaceBookHelper
{
    /// <summary>Test(Develop)</summary>
    public static readonly string AppNameDevelop = "Develop";

    /// <summary>Release(Production)</summary>
    public static readonly string AppNameProduction = "Production";

    /// <summary>エンデバー到達判定を送信するレベル一覧</summary>
    private static readonly int[] ArrivalLevelTargets = { 5, 10, 20, 30, 40, 50 };

    /// <summary>称号到達判定を送信するランク一覧</summary>
    private static readonly int[] ArrivalRankTargets = { 6, 11, 16, 21, 26 };

    /// <summary>SDideを初期化する</summary>
    public static void Initialize()
    {
        if (FB.IsInitialized == false)
        {
            string appName = AppNameProduction;
            bool islogEvents = false;

            // The app id is read from the same index as the label equal to AppNameProduction, so
            // AppLabels and AppIds must stay aligned.
            int index = FacebookSettings.AppLabels.FindIndex(label => label == appName);
            string appId = FacebookSettings.AppIds[index];

            // ActivateApp runs in the init callback, so it is called only after initialization
            // finishes.
            FB.Init(appId, FacebookSettings.Cookie, islogEvents, true, false, true, null, null, () =>
            {
                FB.ActivateApp();
            });
        }
        else
        {
            FB.ActivateApp();
        }
    }

    /// <summary>ゲーム開始イベント送信</summary>
    public static void AppEventLogin()
    {
        FB.LogAppEvent("login");
    }

    /// <summary>チュートリアル完了イベント送信</summary>
    public static void AppEventTutorialComplete()
    {
        FB.LogAppEvent("tutorial_completion");
    }

    /// <summary>エンデバー到達イベント送信</summary>
    /// <param name="level">エンデバー到達レベル</param>
    public static void AppEventArrivalLevel(int level)
    {
        if (ArrivalLevelTargets.Any(r => r == level))
        {
            // Only listed values are sent: level 30 logs "arrival_level_30", and level 31 logs
            // nothing.
            FB.LogAppEvent("arrival_level_" + level);
        }
    }

    /// <summary>称号到達イベント送信</summary>
    public static void AppEventArrivalRank(int rank)
    {
        if (ArrivalRankTargets.Any(r => r == rank))
        {
            FB.LogAppEvent("arrival_rank_" + rank);
        }
    }

    /// <summary>課金成功時イベント送信</summary>
    /// <param name="productId">プロダクトID</param>
    /// <param name="price">価格</param>
    /// <param name="currency">通貨</param>
    public static void AppEventPurchase(string productId, double price, string currency)
    {
        // The price is narrowed from double to float for LogPurchase, and the product id goes in
        // as a parameter.
        FB.LogPurchase((float)price, currency, new Dictionary<string, object> { { "productId", productId } });
    }
}
