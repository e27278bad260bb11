/*
 * Resolves the socket server address. A host object is chosen once, when the class is first used,
 * from AppConfig.Language. BaseUrl then asks it for Host, whose switch on
 * AppConfig.Environment.Current runs at every read, so environment overrides apply at once while
 * the language choice stays fixed.
 */
using System;
using UnityEngine;

public class SocketConfig {
    private static SocketConfigHost configHost;

    static SocketConfig() {
        if ( AppConfig.Language == Localizer.Language.TraditionalChinese ) {
            configHost = new SocketConfigHostChinese();
        } else {
            configHost = new SocketConfigHostJapanese();
        }
        Debug.Log ( "static SocketConfig language : " + AppConfig.Language );
    }

    /// <summary>
    /// Reads configHost.Host on each call, with no caching.
    /// </summary>
    public static string BaseUrl { get { return configHost.Host; } }
}

//日本用環境変数管理クラス
class SocketConfigHostJapanese : SocketConfigHost {
    /// <summary>
    /// Local and Development share the same plain-http address on port 8080.
    /// </summary>
    const string localURL = "http://dev-socket.jp-game.example:8080";
    const string developmentURL = "http://dev-socket.jp-game.example:8080";
    const string stagingURL = "https://stg-socket.jp-game.example";
    const string productionURL = "https://socket.jp-game.example";
    const string reviewURL = "https://review-socket.jp-game.example";

    public string Host {
        get {
            switch ( AppConfig.Environment.Current ) {
                case AppEnvironment.Option.Review: return reviewURL;
                case AppEnvironment.Option.Production: return productionURL;
                case AppEnvironment.Option.Staging: return stagingURL;
                case AppEnvironment.Option.Development: return developmentURL;
                case AppEnvironment.Option.Local: return localURL;
            }
            // Thrown only when Current matches none of the five options, such as a combined flag
            // value.
            throw new Exception ( "No Environment Dedfined!" );
        }
    }
}

//台湾用環境変数管理クラス
class SocketConfigHostChinese : SocketConfigHost {
    const string localURL = "http://dev-socket.jp-game.example:8080";
    /// <summary>
    /// Development uses plain http on port 8080, while staging and production use https.
    /// </summary>
    const string developmentURL = "http://dev-socket.tw-game.example:8080";
    const string stagingURL = "https://stg-socket.tw-game.example";
    const string productionURL = "https://socket.tw-game.example";
    const string reviewURL = "https://";

    /// <summary>
    /// Same switch as the Japanese host, over this region's constants.
    /// </summary>
    public string Host {
        get {
            switch ( AppConfig.Environment.Current ) {
                case AppEnvironment.Option.Review: return reviewURL;
                case AppEnvironment.Option.Production: return productionURL;
                case AppEnvironment.Option.Staging: return stagingURL;
                case AppEnvironment.Option.Development: return developmentURL;
                case AppEnvironment.Option.Local: return localURL;
            }
            throw new Exception ( "No Environment Dedfined!" );
        }
    }
}
