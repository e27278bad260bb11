/*
 * Resolves the asset server host for the current language and environment. The static constructor
 * picks a Japanese or Chinese host object once, from AppConfig.Language. Host then asks that
 * object on every read, so a change to AppConfig.Environment.Current takes effect at once while
 * the language choice stays fixed for the process.
 */
using System;
using UnityEngine;

using ZaldeTia.UnityDataPath;

public class AssetConfig
{
    /// <summary>
    /// Identical to Host: both resolve through the host object at each read.
    /// </summary>
    public static string BaseUrl        { get { return Host; } }

    /// <summary>
    /// Built from the internal cache path alone, so it does not change with language or
    /// environment.
    /// </summary>
    public static string LegacyCachePath { get { return DataPath.InternalCachePath + "/assetbundles"; } }

    private static AssetConfigHost configHost;

    static AssetConfig() {
        if ( AppConfig.Language == Localizer.Language.TraditionalChinese ) {
            configHost = new AssetConfigHostChinese();
        } else {
            configHost = new AssetConfigHostJapanese();
        }
        Debug.Log ( "static AssetConfig language : " + AppConfig.Language );
    }

    public static string Host { get { return configHost.Host; } }
}

//日本仕様環境変数管理用ホストクラス
class AssetConfigHostJapanese : AssetConfigHost {
    public string Host {
        get {
            switch ( AppConfig.Environment.Current ) {
                case AppEnvironment.Option.Review: return "https://review-asset.jp-game.example";
                case AppEnvironment.Option.Production: return "https://asset.jp-game.example";
                case AppEnvironment.Option.Staging: return "https://stg-asset.jp-game.example";
                case AppEnvironment.Option.Development: return "https://dev-asset.jp-game.example";
                // Local reuses the development asset host.
                case AppEnvironment.Option.Local: return "https://dev-asset.jp-game.example";
            }
            // Reached only when Current holds no single option, for example a cast value of 3.
            throw new Exception ( "No Environment Dedfined!" );
        }
    }
}

//台湾用環境変数管理ホストクラス
class AssetConfigHostChinese : AssetConfigHost {
    public string Host {
        get {
            switch ( AppConfig.Environment.Current ) {
                case AppEnvironment.Option.Review: return "https://";
                case AppEnvironment.Option.Production: return "https://asset.tw-game.example";
                case AppEnvironment.Option.Staging: return "http://stg-asset.tw-game.example";
                case AppEnvironment.Option.Development: return "https://dev-asset.tw-game.example";
                case AppEnvironment.Option.Local: return "https://dev-asset.tw-game.example";
            }
            throw new Exception ( "No Environment Dedfined!" );
        }
    }
}
