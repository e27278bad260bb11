/// <summary>
/// The official site and store links of one region; OfficialSite picks one by the app language.
/// </summary>
interface OfficialSiteHost {
    string BaseUrl { get; }
    string WhatsNewURL { get; }
    string TermOfServiceURL { get; }
    string AppStoreUrl { get; }
    string PlayStoreUrl { get; }
    string LobiURL { get; }
    string CARewardURL { get; }
}
