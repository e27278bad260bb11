/*
 * Builds the app's public web addresses: official site pages, store, community and reward links,
 * and the coupon and invitation pages on the API server. The static constructor chooses a Japanese
 * or Chinese host object once, from AppConfig.Language. The host's BaseUrl then switches on
 * AppConfig.Environment.Current at every read, and most policy and help addresses append a fixed
 * path to it.
 */
using System;
using UnityEngine;

public class OfficialSite {
    //シングルトンにより地域で切り替えるための変数
    private static OfficialSiteHost siteHost;

    static OfficialSite() {
        if ( AppConfig.Language == Localizer.Language.TraditionalChinese ) {
            siteHost = new OfficialSiteHostChinese ();
        } else {
            siteHost = new OfficialSiteHostJapanese ();
        }
        Debug.Log ( "static OfficialSite language : " + AppConfig.Language );
    }

    // OfficialSite.BaseUrlで呼ばれた時、siteHost.Baseurlを返すようにしておく
    private static string BaseUrl { get { return siteHost.BaseUrl; } }

    public static string WhatsNewURL { get { return siteHost.WhatsNewURL; } }
    public static string TermOfServiceURL { get { return siteHost.TermOfServiceURL; } }

    /// <summary>
    /// IsAndroid is fixed to true, so this always returns the host's Play Store address.
    /// </summary>
    public static string StoreURL { get { return AppConfig.IsAndroid ? siteHost.PlayStoreUrl : siteHost.AppStoreUrl; } }


    /// <summary>
    /// These pass straight through to the active host, with no environment check here.
    /// </summary>
    public static string LobiURL { get { return siteHost.LobiURL; } }
    public static string CARewardURL { get { return siteHost.CARewardURL; } }

    /// <summary>
    /// Each of these paths carries a /zh/ segment whichever host is active, and ends in an HTML
    /// page or, for ChangeModelURL, a #005 fragment.
    /// </summary>
    public static string ActOnSettlementPolicyURL { get { return BaseUrl+"/zh/info/fund/index.html"; } }
    public static string SpecifiedCommercialTransactionActPolicyURL { get { return BaseUrl+"/zh/info/tokusyoho/index.html"; } }
    public static string ContactURL { get { return BaseUrl+"/zh/info/question/application_index.html"; } }
    public static string HelpURL { get { return BaseUrl+"/zh/info/help/index.html"; } }
    
    public static string HelpLocationProposeURL { get { return BaseUrl+"/zh/info/help/location_propose/index.html"; } }
    
    public static string ChangeModelURL { get { return BaseUrl+"/zh/info/faq/index.html#005"; } }
    
    public static string PrivacyPolicyURL { get { return BaseUrl+"/zh/info/privacy/index.html"; } }
    public static string AcceptableUsePolicyURL { get { return BaseUrl+"/zh/info/policy/index.html"; } }
    /// <summary>
    /// These two use the API base instead of the site base, so they follow ApiConfig's host and
    /// environment choice.
    /// </summary>
    public static string SerialCodeURL { get { return ApiConfig.BaseUrl+"/coupon"; } }
    public static string InvitationURL { get { return ApiConfig.BaseUrl+"/invitation"; } }
}

// 日本責用の環境変数管理クラス
class OfficialSiteHostJapanese : OfficialSiteHost {
    /// <summary>
    /// Production, Review and Staging share one site, and Development and Local share a fixed IP
    /// address.
    /// </summary>
    public string BaseUrl {
        get {
            switch ( AppConfig.Environment.Current ) {
            case AppEnvironment.Option.Production: return "https://jp-game.example";
            case AppEnvironment.Option.Review: return "https://jp-game.example";
            case AppEnvironment.Option.Staging: return "https://jp-game.example";
            case AppEnvironment.Option.Development: return "https://203.0.113.10";
            case AppEnvironment.Option.Local: return "https://203.0.113.10";
            }
            // Reached only when Current is not one of the five single options.
            throw new Exception ( "No Environment Defined!" );
        }
    }

    /// <summary>
    /// Follows BaseUrl, so it changes with the environment; the Chinese version is one fixed page.
    /// </summary>
    public string WhatsNewURL {
        get { return BaseUrl + "/unei/index.html"; }
    }

    /// <summary>
    /// A fixed text file on the asset server, the same in every environment.
    /// </summary>
    public string TermOfServiceURL {
        get {
            return "http://asset.jp-game.example/policies/TermsOfService.txt";
        }
    }

    public string AppStoreUrl {
        get { return "https://itunes.apple.com/jp/app/idYOUR_APP_STORE_ID"; }
    }

    public string PlayStoreUrl{
        get{return "https://play.google.com/store/apps/details?id=com.example.jpgame";}
    }

    public string LobiURL {
        get { return "https://web.lobi.co/game/alrezo"; }
    }
    public string CARewardURL {
        get {
            // Only Production gets the first page; every other environment gets the second.
            if (AppConfig.Environment.Current == AppEnvironment.Option.Production) {
                return "https://car.mobadme.jp/spg/spnew/1361/7423/index.php";
            } else {
                return "https://car.mobadme.jp/spg/spnew/1361/7429/index.php";
            }
        }
    }
}

//中国責用の環境変数管理クラス
class OfficialSiteHostChinese : OfficialSiteHost {
    public string BaseUrl {
        get {
            switch ( AppConfig.Environment.Current ) {
            // Same grouping as the Japanese host: three public environments on one site, with
            // Development and Local on an IP address.
            case AppEnvironment.Option.Production: return "https://tw-game.example";
            case AppEnvironment.Option.Review: return "https://tw-game.example";
            case AppEnvironment.Option.Staging: return "https://tw-game.example";
            case AppEnvironment.Option.Development: return "https://203.0.113.20";
            case AppEnvironment.Option.Local: return "https://203.0.113.20";
		}
            throw new Exception ( "No Environment Defined!" );
        }
	}
    public string WhatsNewURL {
        get { return "https://www.facebook.com/ExampleGamePage"; }
    }

    public string TermOfServiceURL {
        get {
            return "http://asset.tw-game.example/policies/TermsOfService.txt";
        }
    }

    public string AppStoreUrl {
        get { return "https://itunes.apple.com/us/app/idYOUR_APP_STORE_ID?ls=1&mt=8"; }
    }

    public string PlayStoreUrl{
        get{return "https://play.google.com/store/apps/details?id=com.example.twgame";}
    }

    public string LobiURL {
        get {
            return "https://forum.gamer.com.tw/A.php?bsn=33353";
        }
    }
    public string CARewardURL {
        get {
            // Throws on every read, so OfficialSite.CARewardURL throws while this host is active.
            throw new Exception("CAReward not supported ! - 設定をiOSかAndroidにしてください");
        }
    }
}
