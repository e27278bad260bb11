using System;
using UnityEngine;

//シングルトンにて利用者端末の言語を切り替えるため変更
//設定値の取得及び変更はApiConfigを通して行う。(BaseUrl、SharedSecret)
//各地域ごとに対応するApiConfigHostクラスを作成し、変数の取得元を指定する。
public class ApiConfig {
    //言語判定用変数
    private static ApiConfigHost configHost;

    static ApiConfig() {
        if ( AppConfig.Language == Localizer.Language.TraditionalChinese ) {
            configHost = new ApiConfigHostChinese();
        } else {
            configHost = new ApiConfigHostJapanese();
        }
        Debug.Log ( "static ApiConfig language : " + AppConfig.Language );
    }

    static public string BaseUrl { get { return configHost.BaseUrl; } }
    static public string SharedSecret { get { return configHost.SharedSecret; } }
    static public string UserAgent {
        get {
            string os = SystemInfo.operatingSystem;
            return BundleInfo.Identifier + " (" + os + ")";
        }
    }
}


//日本用環境変数管理クラス
class ApiConfigHostJapanese : ApiConfigHost {
    const string localURL = "http://localhost:3000";
    const string developmentURL = "https://dev-api.jp-game.example";
    const string stagingURL = "https://stg-api.jp-game.example";
    const string productionURL = "https://api.jp-game.example";
    const string reviewURL = "https://review-api.jp-game.example";

    const string developmentSharedSecret = "YOUR_DEVELOPMENT_SHARED_SECRET";
    const string stagingSharedSecret = "YOUR_STAGING_SHARED_SECRET";
    const string productionSharedSecret = "YOUR_PRODUCTION_SHARED_SECRET";

    public string BaseUrl {
        get {
            switch ( AppConfig.Environment.Current ) {
                case AppEnvironment.Option.Review: return ApiConfigHostJapanese.reviewURL;
                case AppEnvironment.Option.Production: return ApiConfigHostJapanese.productionURL;
                case AppEnvironment.Option.Staging: return ApiConfigHostJapanese.stagingURL;
                case AppEnvironment.Option.Development: return ApiConfigHostJapanese.developmentURL;
                case AppEnvironment.Option.Local: return ApiConfigHostJapanese.localURL;
            }
            throw new Exception ( "No Environment Dedfined!" );
        }
    }
    public string SharedSecret {
        get {
            switch ( AppConfig.Environment.Current ) {
                case AppEnvironment.Option.Review: return ApiConfigHostJapanese.productionSharedSecret;
                case AppEnvironment.Option.Production: return ApiConfigHostJapanese.productionSharedSecret;
                case AppEnvironment.Option.Staging: return ApiConfigHostJapanese.stagingSharedSecret;
                case AppEnvironment.Option.Development: return ApiConfigHostJapanese.developmentSharedSecret;
                case AppEnvironment.Option.Local: return ApiConfigHostJapanese.developmentSharedSecret;
            }
            throw new Exception ( "No Environment Dedfined!" );
        }
    }

    public ApiConfigHostJapanese() {
    }
}

//台湾用環境変数管理クラス
class ApiConfigHostChinese : ApiConfigHost {
    const string localURL = "http://localhost:3000";
    const string developmentURL = "https://dev-api.tw-game.example";
    const string stagingURL = "https://stg-api.tw-game.example";
    const string productionURL = "https://api.tw-game.example";
    const string reviewURL = "https://";
#if UNITY_IOS
    const string developmentSharedSecret = "YOUR_DEVELOPMENT_SHARED_SECRET";
    const string stagingSharedSecret = "YOUR_IOS_STAGING_SHARED_SECRET";
    const string productionSharedSecret = "YOUR_IOS_PRODUCTION_SHARED_SECRET";
#else
    const string developmentSharedSecret = "YOUR_DEVELOPMENT_SHARED_SECRET";
    const string stagingSharedSecret = "YOUR_STAGING_SHARED_SECRET";
    const string productionSharedSecret = "YOUR_PRODUCTION_SHARED_SECRET";
#endif

    public string BaseUrl {
        get {
            switch ( AppConfig.Environment.Current ) {
                case AppEnvironment.Option.Review: return ApiConfigHostChinese.reviewURL;
                case AppEnvironment.Option.Production: return ApiConfigHostChinese.productionURL;
                case AppEnvironment.Option.Staging: return ApiConfigHostChinese.stagingURL;
                case AppEnvironment.Option.Development: return ApiConfigHostChinese.developmentURL;
                case AppEnvironment.Option.Local: return ApiConfigHostChinese.localURL;
            }
            throw new Exception ( "No Environment Dedfined!" );
        }
    }
    public string SharedSecret {
        get {
            switch ( AppConfig.Environment.Current ) {
                case AppEnvironment.Option.Review: return ApiConfigHostChinese.developmentSharedSecret;
                case AppEnvironment.Option.Production: return ApiConfigHostChinese.productionSharedSecret;
                case AppEnvironment.Option.Staging: return ApiConfigHostChinese.stagingSharedSecret;
                case AppEnvironment.Option.Development: return ApiConfigHostChinese.developmentSharedSecret;
                case AppEnvironment.Option.Local: return ApiConfigHostChinese.developmentSharedSecret;
            }
            throw new Exception ( "No Environment Dedfined!" );
        }
    }
}
