/*
 * Sends analytics events through the Adjust SDK, using one of two fixed settings chosen by the
 * current app environment. Initialize starts the SDK once with the matching app token and SDK
 * environment. Every event method then gets its token through GetEventToken, which uses the same
 * production-or-staging rule, so events and app token come from the same setting. Level and rank
 * events are sent only for keys in the chosen setting's dictionaries, and any other value is
 * ignored.
 */
using System.Collections.Generic;
using UnityEngine;

using com.adjust.sdk;

public class AdjustHelper
{
    /// <summary>
    /// Event tokens for one setting; the two dictionaries map a reached level or rank to its own
    /// event token, and only those keys produce an event.
    /// </summary>
    private class AdjustEventToken
    {
        public string login;
        public string tutorialComplete;
        public string purchase;
        public Dictionary<int, string> arrivalLevelTargets;
        public Dictionary<int, string> arrivalRankTargets;
    }

    /// <summary>
    /// Pairs the app token passed to AdjustConfig with the event tokens used once the SDK is
    /// running.
    /// </summary>
    private class AdjustSetting
    {
        public string applicationToken;
        public AdjustEventToken token;
    }

    /// <summary>
    /// Used in every environment other than production and staging, together with the Sandbox SDK
    /// environment.
    /// </summary>
    private static AdjustSetting testSetting = new AdjustSetting
    {
        applicationToken = "TEST_APP_TOKEN",
        token = new AdjustEventToken
        {
            login = "TEST_LOGIN_TOKEN",
            tutorialComplete = "TEST_TUTORIAL_TOKEN",
            purchase = "TEST_PURCHASE_TOKEN",
            arrivalLevelTargets = new Dictionary<int, string>()
            {
                { 5, "TEST_LEVEL5_TOKEN" },
                { 10, "TEST_LEVEL10_TOKEN" },
                { 20, "TEST_LEVEL20_TOKEN" },
                { 30, "TEST_LEVEL30_TOKEN" },
                { 40, "TEST_LEVEL40_TOKEN" },
                { 50, "TEST_LEVEL50_TOKEN" },
            },
            arrivalRankTargets = new Dictionary<int, string>()
            {
                { 6, "TEST_RANK6_TOKEN" },
                { 11, "TEST_RANK11_TOKEN" },
                { 16, "TEST_RANK16_TOKEN" },
                { 21, "TEST_RANK21_TOKEN" },
                { 26, "TEST_RANK26_TOKEN" },
            }
        }
    };
    /// <summary>
    /// Used when the environment is production or staging, together with the Production SDK
    /// environment.
    /// </summary>
    private static AdjustSetting releaseSetting = new AdjustSetting
    {
        applicationToken = "RELEASE_APP_TOKEN",
        token = new AdjustEventToken
        {
            login = "RELEASE_LOGIN_TOKEN",
            tutorialComplete = "RELEASE_TUTORIAL_TOKEN",
            purchase = "RELEASE_PURCHASE_TOKEN",
            arrivalLevelTargets = new Dictionary<int, string>()
            {
                { 5, "RELEASE_LEVEL5_TOKEN" },
                { 10, "RELEASE_LEVEL10_TOKEN" },
                { 20, "RELEASE_LEVEL20_TOKEN" },
                { 30, "RELEASE_LEVEL30_TOKEN" },
                { 40, "RELEASE_LEVEL40_TOKEN" },
                { 50, "RELEASE_LEVEL50_TOKEN" },
            },
            arrivalRankTargets = new Dictionary<int, string>()
            {
                { 6, "RELEASE_RANK6_TOKEN" },
                { 11, "RELEASE_RANK11_TOKEN" },
                { 16, "RELEASE_RANK16_TOKEN" },
                { 21, "RELEASE_RANK21_TOKEN" },
                { 26, "RELEASE_RANK26_TOKEN" },
            }
        }
    };

    /// <summary>
    /// True only when AppConfig.Environment.Current equals the Production option; it alone decides
    /// the log level and the third AdjustConfig argument.
    /// </summary>
    private static bool isProduction
    {
        get { return AppEnvironment.Option.Production == AppConfig.Environment.Current; }
    }

    private static bool isStaging
    {
        get { return AppEnvironment.Option.Staging == AppConfig.Environment.Current; }
    }

    /// <summary>イベント送信の初期化</summary>
    public static void Initialize()
    {
        // Returns early once the SDK reports itself enabled, so repeated calls don't start it a
        // second time.
        if (Adjust.isEnabled()) { return; }

        // Starts from the test values; the block below swaps in the environment and app token for
        // production and staging. The log level stays Debug for staging because it depends on
        // isProduction alone.
        AdjustEnvironment appEnv = AdjustEnvironment.Sandbox;
        string appToken = testSetting.applicationToken;
        bool showAppToken = isProduction;
        AdjustLogLevel logLevel = !isProduction ? AdjustLogLevel.Debug : AdjustLogLevel.Suppress;

        if (isProduction || isStaging)
        {
            appEnv = AdjustEnvironment.Production;
            appToken = releaseSetting.applicationToken;
        }

        var adjustConfig = new AdjustConfig(appToken, appEnv, showAppToken);
        adjustConfig.setLogLevel(logLevel);
        Adjust.start(adjustConfig);
    }

    /// <summary>ゲーム開始イベント送信</summary>
    public static void AppEventLogin()
    {
        Adjust.trackEvent(new AdjustEvent(GetEventToken().login));
    }

    /// <summary>チュートリアル完了イベント送信</summary>
    public static void AppEventTutorialComplete()
    {
        Adjust.trackEvent(new AdjustEvent(GetEventToken().tutorialComplete));
    }

    /// <summary>エンデバー到達イベント送信</summary>
    /// <param name="level">エンデバー到達レベル</param>
    public static void AppEventArrivalLevel(int level)
    {
        // TryGetValue leaves the event unsent for any level not in the dictionary: 15 sends
        // nothing, while 20 sends the token stored under key 20.
        string newToken;
        if 
        (
            GetEventToken().arrivalLevelTargets.TryGetValue(level, out newToken)
        )
        {
            Adjust.trackEvent(new AdjustEvent(newToken));
        }
    }

    /// <summary>称号到達イベント送信</summary>
    public static void AppEventArrivalRank(int rank)
    {
        string newToken;
        if (GetEventToken().arrivalRankTargets.TryGetValue(rank, out newToken))
        {
            Adjust.trackEvent(new AdjustEvent(newToken));
        }
    }

    /// <summary>課金成功時イベント送信</summary>
    /// <param name="transactionId">トランザクションID</param>
    /// <param name="price">価格</param>
    /// <param name="currency">通貨</param>
    public static void AppEventPurchase(string transactionId, double price, string currency)
    {
        // Revenue and transaction id are attached to the same event object before it is tracked.
        AdjustEvent adjustEvent = new AdjustEvent(GetEventToken().purchase);
        adjustEvent.setRevenue(price, currency);
        adjustEvent.setTransactionId(transactionId);
        Adjust.trackEvent(adjustEvent);
    }

    /// <summary>
    /// Must stay in step with the condition in Initialize, or events would carry tokens from a
    /// different setting than the app token.
    /// </summary>
    private static AdjustEventToken GetEventToken()
    {
        if (isProduction || isStaging)
        {
            return releaseSetting.token;
        }
        else
        {
            return testSetting.token;
        }
    }
}
