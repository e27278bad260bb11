/// <summary>
/// The asset server of one region; AssetConfig picks one by the app language.
/// </summary>
interface AssetConfigHost {
    string Host { get; }
}
